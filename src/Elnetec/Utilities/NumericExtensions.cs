/*
 * Float and vector helpers: finite-value checks, per-component signs, a 2D cross-product side test
 * used for a convex-polygon containment check, and angle wrapping.
 */
using System;
using UnityEngine;

namespace Elnetec.Utilities
{
    public static class NumericExtensions
    {
        public static bool IsReal(this float f)
        {
            // False for NaN and for both infinities, so a vector or Ray passes only if every
            // component is finite.
            return !(float.IsNaN(f) || float.IsInfinity(f));
        }

        public static bool IsReal(this Vector2 v2)
        {
            return v2.x.IsReal() && v2.y.IsReal();
        }

        public static bool IsReal(this Vector3 v3)
        {
            return v3.x.IsReal() && v3.y.IsReal() && v3.z.IsReal();
        }

        public static bool IsReal(this Ray ray)
        {
            return ray.origin.IsReal() && ray.direction.IsReal();
        }

        public static Vector2 Sign(this Vector2 v2)
        {
            // Math.Sign maps a zero component to 0. For example, (-3, 0) gives (-1, 0).
            return new Vector2(Math.Sign(v2.x), Math.Sign(v2.y));
        }

        public static Vector3 Sign(this Vector3 v3)
        {
            return new Vector3(Math.Sign(v3.x), Math.Sign(v3.y), Math.Sign(v3.z));
        }

        public static float Dot(this Vector3 me, Vector3 other)
        {
            return Vector3.Dot(me, other);
        }

        public static bool ToTheLeftOf(this Vector2 v1, Vector2 v2)
        {
            // The z of the 2D cross product. It is true when v2 is counterclockwise of v1 (y up)
            // or collinear, e.g. (1,0) with (0,1) gives 1.
            return (v1.x * v2.y - v1.y * v2.x) >= 0;
        }

        public static bool InsideConvexPolygon(this Vector2 v, System.Collections.Generic.IList<Vector2> verts)
        {
            var firstValue = false;
            for (int i = 0; i < verts.Count; ++i)
            {
                // Tests the point against edge i to i+1. The modulo wraps the last vertex back to
                // the first.
                bool curValue = (v - verts[i]).ToTheLeftOf(verts[(i + 1) % verts.Count] - verts[i]);
                // The point is inside only if every edge gives the same side as the first, so
                // either winding works. Points on an edge count on the >= 0 side. An empty list
                // returns true.
                if (i == 0)
                {
                    firstValue = curValue;
                }
                else if (firstValue != curValue)
                {
                    return false;
                }
            }

            return true;
        }

        // Normalize the angle to (-180, 180] range.
        public static float NormalizeAngle(this float angle)
        {
            // C# % keeps the dividend's sign, so the +360 and second % bring it into [0, 360). For
            // example, -190 becomes -190, then 170, so the result is 170; 190 becomes -170; -180
            // becomes 180.
            var result = angle % 360.0f;
            result = (result + 360.0f) % 360.0f;

            if (result > 180.0f)
            {
                result = result - 360.0f;
            }

            return result;
        }
    }
}
