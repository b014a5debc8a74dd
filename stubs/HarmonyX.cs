// Stand-in for the one member of HarmonyX (the mod loader's fork of Harmony) that the plug-in calls
// and the served Lib.Harmony lacks: UnpatchSelf, which removes every patch of this Harmony id.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
