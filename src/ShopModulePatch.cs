using HarmonyLib;
using System.Linq;
using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// Harmony prefix on LevelGenerator.Generate. Before the shop is generated, it puts the loaded
    /// gambling modules into the shop's dead-end modules with chance RoomSpawnChance.
    /// </summary>
    [HarmonyPatch(typeof(LevelGenerator), "Generate")]
    public class ShopModulePatch
    {
        [HarmonyPrefix]
        private static void GamblingRoomPlacement()
        {
            var level = LevelGenerator.Instance.Level;
            // The same check as SlotMachinePlacement: only the shop gets the room.
            if (level == null || level.NarrativeName != "Service Station")
            {
                return;
            }
            var modules = REPOGambling.Instance.roomModulePrefab.Where(module => module != null).ToList();
            // Taken out first, so generating the shop again never adds them twice.
            level.ModulesDeadEnd1.RemoveAll(modules.Contains);
            if (Random.value < REPOGambling.Instance.roomSpawnChance.Value)
            {
                level.ModulesDeadEnd1.AddRange(modules);
                Debug.Log("[REPOGambling] Gambling room added to the shop.");
            }
        }
    }
}
