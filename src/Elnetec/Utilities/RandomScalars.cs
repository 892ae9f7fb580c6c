/*
 * Serializable ranges that each draw a random value from Unity's shared random generator.
 */
using System;
using UnityEngine;

namespace Elnetec.Utilities
{
    [Serializable]
    public struct RandomFloat
    {
        public float Min;
        public float Max;

        public RandomFloat(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Random()
        {
            return UnityEngine.Random.Range(Min, Max);
        }
    }

    [Serializable]
    public struct RandomInt
    {
        public int Min;
        public int Max;

        public RandomInt(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Random()
        {
            // The int overload of Range excludes its max, so the +1 makes Max reachable: Min 1,
            // Max 6 gives 1 to 6.
            return UnityEngine.Random.Range(Min, Max + 1);
        }
    }
}
