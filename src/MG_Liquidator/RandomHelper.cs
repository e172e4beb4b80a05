using System;
using System.Collections.Generic;

namespace MG_Liquidator
{
    /// <summary>
    /// One shared random source for the mod. Every upper bound is exclusive, as in System.Random.
    /// </summary>
    public static class RandomHelper
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// Draws 0 to 99, the scale percent chances are compared on.
        /// </summary>
        public static int Next() => random.Next(100);

        public static int Next(int max) => random.Next(max);

        public static int Next(int min, int max) => random.Next(min, max);

        public static T RandomElement<T>(T[] items) => items[random.Next(items.Length)];

        public static T RandomElement<T>(IList<T> items) => items[random.Next(items.Count)];

        /// <summary>
        /// A fresh seed for a component that keeps its own Random.
        /// </summary>
        public static int RandomSeed() => random.Next();
    }
}
