/*
 * Creates a Harmony instance when the mod loads and applies every patch class in this assembly.
 */
using HarmonyLib;
using Verse;

namespace EnhancedGravshipLaunch;

public sealed class EnhancedGravshipLaunchMod : Mod
{
    public const string HarmonyId = "examplemodder.gravshiplaunchpresets";

    public EnhancedGravshipLaunchMod(ModContentPack content) : base(content)
    {
        Harmony harmony = new Harmony(HarmonyId);
        harmony.PatchAll();
    }
}
