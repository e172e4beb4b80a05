// Stand-in for ScriptHookVDotNet 3 (GTA.Math): Vector2 and Vector3 with the operations src and the
// other stand-ins use.
using System;

namespace GTA.Math
{
    /// <summary>
    /// Plain float vectors: equality compares components exactly, Normalized gives Zero for a
    /// zero-length vector, and Around keeps Z while drawing its angle from World.Random.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

        internal Vector3 Normalized { get { float l = Length(); return l == 0f ? Zero : this / l; } }

        public float DistanceTo(Vector3 other) => (this - other).Length();

        /// <summary>A point at the given distance in a direction picked from the shared random source.</summary>
        public Vector3 Around(float distance)
        {
            double a = World.Random.NextDouble() * 2 * System.Math.PI;
            return this + new Vector3((float)System.Math.Cos(a) * distance, (float)System.Math.Sin(a) * distance, 0f);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.X * f, a.Y * f, a.Z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.X / f, a.Y / f, a.Z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        public static explicit operator Vector2(Vector3 v) => new Vector2(v.X, v.Y);

        public bool Equals(Vector3 o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);
        public override string ToString() => $"X:{X:0.##} Y:{Y:0.##} Z:{Z:0.##}";
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).Length();

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
    }
}
