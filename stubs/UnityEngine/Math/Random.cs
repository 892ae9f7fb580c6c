// Stand-in for the engine's Random (not the real engine): random numbers, backed by System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static global::System.Random generator = new global::System.Random();

        public static float value => (float)(generator.Next() / (double)(int.MaxValue - 1));

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive >= maxExclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }
    }
}
