using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using HarmonyLib;
using REPOGambling.Example;
using UnityEngine;
using Xunit;

// The stand-ins keep one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace REPOGambling.Tests
{
    /// <summary>
    /// Starts the example's shop in a new world, with the given settings file as input.
    /// </summary>
    internal static class TestShop
    {
        public const string Guid = "ObvaLia.REPOGambling";

        public static string ConfigFile => Path.Combine(Paths.ConfigPath, Guid + ".cfg");

        public static Shop Start(string config = "", int currency = 50, string level = "Service Station", bool multiplayer = false, int seed = 1)
        {
            Host.Reset();
            new Harmony(Guid).UnpatchAll(Guid);
            EnvironmentPlacementPatch.ResetSpinCount();
            Paths.ConfigPath = Directory.CreateTempSubdirectory("repogambling-").FullName;
            File.WriteAllText(ConfigFile, config);
            return Shop.Start(new ShopOptions { Currency = currency, Level = level, Multiplayer = multiplayer, Seed = seed });
        }

        public static GameObject SlotMachine => Shop.Machine("Slot Machine")!;

        public static GameObject WheelMachine => Shop.Machine("Wheel Machine")!;

        public static int Currency => SemiFunc.StatGetRunCurrency();

        public static int Upgrades(PlayerAvatar player)
        {
            return StatsManager.instance.playerUpgrades.Values.Sum(players => players.GetValueOrDefault(player.steamID));
        }
    }
}
