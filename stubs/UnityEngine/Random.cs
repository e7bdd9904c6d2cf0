// Plain stand-in for the Unity engine, written from what the game calls.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>Starts the sequence again from a seed (tests use it to replay a game).</summary>
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value => (float)(_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>min..max-1: the maximum is excluded. Gives min when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
