// Stand-in for the game's singletons that the plug-in calls: StatsManager, PunManager, ChatManager,
// AudioManager, AudioScare and TruckSafetySpawnPoint. Each sets its instance in Awake.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class StatsManager : MonoBehaviour
{
    public static StatsManager instance = null!;

    public Dictionary<string, Item> itemDictionary = new Dictionary<string, Item>();

    public Dictionary<string, int> itemsPurchased = new Dictionary<string, int>();

    /// <summary>
    /// Upgrade name, then steam id, then how many the player has.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> playerUpgrades = new Dictionary<string, Dictionary<string, int>>();

    public int runCurrency;

    private void Awake()
    {
        instance = this;
    }

    public void ItemPurchase(string itemName)
    {
        itemsPurchased.TryGetValue(itemName, out var count);
        itemsPurchased[itemName] = count + 1;
    }
}

public class PunManager : MonoBehaviour
{
    public static PunManager instance = null!;

    private void Awake()
    {
        instance = this;
    }

    public void UpgradeMapPlayerCount(string steamID, int amount) => Upgrade("Map Player Count", steamID, amount);
    public void UpgradePlayerEnergy(string steamID, int amount) => Upgrade("Energy", steamID, amount);
    public void UpgradePlayerExtraJump(string steamID, int amount) => Upgrade("Extra Jump", steamID, amount);
    public void UpgradePlayerGrabRange(string steamID, int amount) => Upgrade("Grab Range", steamID, amount);
    public void UpgradePlayerGrabStrength(string steamID, int amount) => Upgrade("Grab Strength", steamID, amount);
    public void UpgradePlayerHealth(string steamID, int amount) => Upgrade("Health", steamID, amount);
    public void UpgradePlayerSprintSpeed(string steamID, int amount) => Upgrade("Sprint Speed", steamID, amount);
    public void UpgradePlayerTumbleLaunch(string steamID, int amount) => Upgrade("Tumble Launch", steamID, amount);

    private static void Upgrade(string upgrade, string steamID, int amount)
    {
        var upgrades = StatsManager.instance.playerUpgrades;
        if (!upgrades.TryGetValue(upgrade, out var players))
        {
            upgrades[upgrade] = players = new Dictionary<string, int>();
        }
        players.TryGetValue(steamID, out var count);
        players[steamID] = count + amount;
        Console.WriteLine($"[Game] {upgrade} upgrade for {steamID}: now {count + amount}");
    }
}

public class ChatManager : MonoBehaviour
{
    public enum PossessChatID
    {
        Gun,
        EnemyTumbler
    }

    public enum VoicelineType
    {
        Talk
    }

    public static ChatManager instance = null!;

    public PlayerAvatar? playerAvatar;

    private readonly List<string> schedule = new List<string>();
    private bool scheduling;

    private void Awake()
    {
        instance = this;
    }

    public void PossessChatScheduleStart()
    {
        scheduling = true;
        schedule.Clear();
    }

    /// <summary>
    /// The local player is made to say the message: at once, or at the end of a schedule.
    /// </summary>
    public void PossessChat(PossessChatID possessChatID, string message, float typingSpeed, Color possessColor, float messageDelay = 0f, bool sendInChat = false, VoicelineType voicelineType = VoicelineType.Talk)
    {
        var line = $"[Chat] {playerAvatar?.name ?? "Player"}: {message}";
        if (scheduling)
        {
            schedule.Add(line);
        }
        else
        {
            Console.WriteLine(line);
        }
    }

    public void PossessChatScheduleEnd()
    {
        scheduling = false;
        schedule.ForEach(Console.WriteLine);
        schedule.Clear();
    }
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance = null!;

    public AudioMixerGroup? SoundMasterGroup;

    private void Awake()
    {
        instance = this;
    }
}

public class AudioScare : MonoBehaviour
{
    public static AudioScare instance = null!;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySoft()
    {
        Console.WriteLine("[Audio] A soft scare sound plays.");
    }
}

public class TruckSafetySpawnPoint : MonoBehaviour
{
    public static TruckSafetySpawnPoint instance = null!;

    private void Awake()
    {
        instance = this;
    }
}
