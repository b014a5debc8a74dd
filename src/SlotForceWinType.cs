namespace REPOGambling
{
    /// <summary>
    /// Which win ForceSlotWinChance forces.
    /// </summary>
    public enum SlotForceWinType
    {
        Any,
        Any7,
        TwoMatch,
        TwoMatchStrawberry,
        Jackpot,
        Cherry,
        Berry,
        Spade,
        Clove
    }
}
