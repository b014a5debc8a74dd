// Stand-in for the game's SemiFunc: small helpers over the run's state.
using Photon.Pun;

public static class SemiFunc
{
    /// <summary>
    /// The host's setting: whether the game runs in multiplayer.
    /// </summary>
    public static bool Multiplayer { get; set; }

    public static bool IsMultiplayer()
    {
        return Multiplayer;
    }

    public static bool IsMasterClientOrSingleplayer()
    {
        return !Multiplayer || PhotonNetwork.IsMasterClient;
    }

    public static int StatGetRunCurrency()
    {
        return StatsManager.instance != null ? StatsManager.instance.runCurrency : 0;
    }

    public static void StatSetRunCurrency(int value)
    {
        StatsManager.instance.runCurrency = value;
    }

    public static string PlayerGetSteamID(PlayerAvatar player)
    {
        return player.steamID;
    }
}
