// Plain stand-in for the Unity engine, written from what the game calls.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>0..1, both ends included.</summary>
        public static float value => (float)(System.Random.Shared.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>min..max-1: the maximum is excluded. Gives min when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? System.Random.Shared.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
