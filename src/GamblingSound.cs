namespace REPOGambling
{
    /// <summary>
    /// The machines' sounds. "RPC_PlaySound" sends one as an int.
    /// </summary>
    public enum GamblingSound
    {
        Spin,
        SpinLoop,
        WheelLoop,
        Win,
        Loss,
        Jackpot,
        Click,
        Death,
        Cheater
    }
}
