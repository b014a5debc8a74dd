namespace REPOGambling
{
    /// <summary>
    /// One segment of the prize wheel: the prize's name, the wheel angle it stops at and its chance
    /// weight.
    /// </summary>
    public class PrizeEntry
    {
        public string name;
        public float angle;
        public float weight;

        public PrizeEntry(string name, float angle, float weight)
        {
            this.name = name;
            this.angle = angle;
            this.weight = weight;
        }
    }
}
