namespace Milelix.Rpg
{
    /// <summary>
    /// Settings of a repeatable random sequence: the same seed gives the same sequence.
    /// </summary>
    [System.Serializable]
    public class RandomConfig
    {
        public int Seed;
    }
}
