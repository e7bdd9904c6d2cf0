namespace Milelix.Rpg
{
    /// <summary>
    /// Seeded random sequence that Reset starts again from the beginning.
    /// </summary>
    public class DZRandom
    {
        private readonly RandomConfig _config;
        private System.Random _random;

        public DZRandom(RandomConfig config)
        {
            _config = config;
            Reset();
        }

        public float Value => (float)_random.NextDouble();

        /// <summary>
        /// max is excluded, as in UnityEngine.Random.Range(int, int).
        /// </summary>
        public int Range(int min, int max) => _random.Next(min, max);

        public void Reset()
        {
            _random = new System.Random(_config?.Seed ?? 0);
        }
    }
}
