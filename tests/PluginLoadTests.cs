/*
 * Starts the plugin with a config that holds out-of-range and messy values, then checks the
 * written config file, the corrected settings, the prefabs registered in Photon's prefab pool and
 * the sound clips. A second test checks that loading an absent asset gives null and records the
 * error instead of throwing.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace REPOGambling.Tests
{
    public class PluginLoadTests
    {
        [Fact]
        public void LoadingWritesEverySettingRegistersTheModulesAndMendsTheSettings()
        {
            // ForceSlotWinChance 1.5 and CustomMaxSlotBet 99 are expected to be replaced by 0.07
            // and 50, and the death lines carry padding and a blank entry.
            var shop = TestShop.Start("[Customization]\nForceSlotWinChance = 1.5\nCustomDeathLines =  Bye, ,Oops \nCustomMaxSlotBet = 99\n");
            var plugin = shop.Plugin;

            var file = File.ReadAllText(TestShop.ConfigFile);
            var keys = new[]
            {
                "Upgrade1", "Mystery1", "Jackpot1", "Lose1", "Bankruptcy", "Upgrade2", "Mystery2", "Jackpot2", "Lose2", "Death",
                "CustomDeathLines", "CustomWheelPrice", "CustomMaxSlotBet", "TwoMatchMultiplier", "CherryMatchMultiplier",
                "BerryMatchMultiplier", "SpadeMatchMultiplier", "CloveMatchMultiplier", "Any7Multiplier", "JackpotMultiplier",
                "JackpotWheelMultiplier", "ForceSlotWinChance", "ForceSlotLossChance", "ForceSlotWinType", "ForcePrize",
                "ForceSlotResult", "RoomSpawnChance"
            };
            // Each key must begin a line in the form "key = ", so a key that appears only inside
            // another value or a comment does not count.
            Assert.All(keys, key => Assert.Contains("\n" + key + " = ", file));
            // The corrected value must also be written back to the file, not only held in memory.
            Assert.Contains("ForceSlotWinChance = 0.07", file);
            Assert.Equal(0.07f, plugin.slotForceWinChance.Value);
            Assert.Equal(50, plugin.maxSlotCost.Value);
            // Blank entries are expected to be dropped and the padding trimmed, with the custom
            // lines placed after any others, so only the last two are compared.
            Assert.Equal(new[] { "Bye", "Oops" }, plugin.deathLines.TakeLast(2));

            var pool = PhotonNetwork.PrefabPool.ResourceCache;
            foreach (var module in new[] { "Gambling Room", "Solo Slot", "Solo Wheel" })
            {
                // Each room module is found by its name suffix and must be the very object that is
                // registered under its resource path.
                Assert.Same(pool["Level/Shop/Modules/Module - Shop - DE - " + module], plugin.roomModulePrefab.First(m => m.name.EndsWith(module)));
            }
            Assert.Same(plugin.slotMachinePrefab, pool["slot Machine"]);
            Assert.Same(plugin.wheelMachinePrefab, pool["Wheel Machine"]);
            // Every GamblingSound value must resolve to a clip.
            Assert.All(System.Enum.GetValues<GamblingSound>(), sound => Assert.NotNull(plugin.GetClip(sound)));
        }

        [Fact]
        public void AMissingAssetIsLoggedNotThrown()
        {
            var plugin = TestShop.Start().Plugin;

            Assert.Null(plugin.Load<AudioClip>("Absent.wav"));
            // The failure is expected to appear in the plugin's error text as a
            // NullReferenceException.
            Assert.Contains("NullReferenceException", plugin.error);
        }
    }
}
