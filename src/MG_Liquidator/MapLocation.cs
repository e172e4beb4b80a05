/*
 * Produces random map points whose Y range depends on the target area, split at 473, with Z left
 * at zero, and looks up a point's street name from X and Y.
 */
using System;
using GTA;
using GTA.Math;
using GTA.UI;

namespace MG_Liquidator
{
    public static class MapLocation
    {
        public static Vector3 GetRandomPosition(TargetArea area)
        {
            Vector3 p = new Vector3(0f, 0f, 0f);
            int r = RandomHelper.Next(-1305, 1100);
            int s;
            if (area.Equals(TargetArea.Anywhere))
            {
                s = RandomHelper.Next(-2251, 7000);
            }
            else if (area.Equals(TargetArea.North))
            {
                s = RandomHelper.Next(473, 7000);
            }
            else
            {
                // Every area other than Anywhere and North falls here and gets the band below 473.
                s = RandomHelper.Next(-2251, 473);
            }
            p.X = r;
            p.Y = s;
            return p;
        }
        public static string GetStreetName(Vector3 position)
        {
            // The height is dropped, so only X and Y are used in the lookup.
            return World.GetStreetName(new Vector2(position.X, position.Y));
        }
    }
}
