/*
 * A Harmony prefix that replaces the launch dialog's right-column drawing. It redraws the launch
 * checkboxes and adds a row with Save preset and Load preset buttons. It then draws the target
 * location, role selection and quality factors, and returns false so the game's own method does
 * not run. Load lists the stored presets in a float menu; choosing one applies it and reports how
 * many pawns could not be reassigned.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace EnhancedGravshipLaunch.Patches;

[HarmonyPatch(typeof(Dialog_BeginGravshipLaunch), "DoRightColumn")]
public static class Dialog_BeginGravshipLaunch_DoRightColumn_Patch
{
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> ForceVisitorsToLeaveRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("forceVisitorsToLeave");
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> BoardColonyAnimalsRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("boardColonyAnimals");
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> BoardColonyMechsRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("boardColonyMechs");
    private static readonly AccessTools.FieldRef<Dialog_BeginRitual, TargetInfo> TargetRef =
        AccessTools.FieldRefAccess<Dialog_BeginRitual, TargetInfo>("target");
    private static readonly MethodInfo DrawQualityFactorsMethod =
        AccessTools.Method(typeof(Dialog_BeginLordJob), "DrawQualityFactors");

    /// <summary>
    /// The layout is passed by ref, so each NewRow and NewCol takes space from the caller's divider
    /// in order. Reordering the calls changes where each section sits.
    /// </summary>
    public static bool Prefix(Dialog_BeginGravshipLaunch __instance, ref RectDivider layout)
    {
        const float checkboxHeight = 28f;
        const float qualityColumnWidth = 402f;

        // Each checkbox row is 28 high: three rows when Biotech is active (84), otherwise two
        // (56), because the mech checkbox is drawn only with Biotech.
        float topSectionHeight = ModsConfig.BiotechActive ? 84f : 56f;
        Rect topSection = layout.NewRow(topSectionHeight, VerticalJustification.Top).Rect;
        Rect checkboxRect = new Rect(topSection.x, topSection.y, qualityColumnWidth, checkboxHeight);
        // The private fields are copied into locals so CheckboxLabeled can toggle them by ref.
        // They are written back after drawing.
        bool forceVisitorsToLeave = ForceVisitorsToLeaveRef.Invoke(__instance);
        bool boardColonyAnimals = BoardColonyAnimalsRef.Invoke(__instance);
        bool boardColonyMechs = BoardColonyMechsRef.Invoke(__instance);
        Widgets.CheckboxLabeled(checkboxRect, "GravshipForceVisitorsToLeaveLabel".Translate(), ref forceVisitorsToLeave);
        TooltipHandler.TipRegion(checkboxRect, "GravshipForceVisitorsToLeaveTooltip".Translate());
        checkboxRect.y += checkboxHeight;
        Widgets.CheckboxLabeled(checkboxRect, "GravshipBoardColonyAnimalsLabel".Translate(), ref boardColonyAnimals);
        TooltipHandler.TipRegion(checkboxRect, "GravshipBoardColonyAnimalsTooltip".Translate());
        if (ModsConfig.BiotechActive)
        {
            checkboxRect.y += checkboxHeight;
            Widgets.CheckboxLabeled(checkboxRect, "GravshipBoardColonyMechsLabel".Translate(), ref boardColonyMechs);
            TooltipHandler.TipRegion(checkboxRect, "GravshipBoardColonyMechsTooltip".Translate());
        }

        ForceVisitorsToLeaveRef.Invoke(__instance) = forceVisitorsToLeave;
        BoardColonyAnimalsRef.Invoke(__instance) = boardColonyAnimals;
        BoardColonyMechsRef.Invoke(__instance) = boardColonyMechs;

        // The preset button row sits 6 below the checkboxes and holds two 196-wide buttons with a
        // 10 gap between them, 402 in total, the same as the quality column.
        Rect presetButtons = layout.NewRow(28f, VerticalJustification.Top, 6f).Rect;

        const float buttonWidth = 196f;
        const float buttonSpacing = 10f;

        Rect savePresetRect = new Rect(presetButtons.x, presetButtons.y, buttonWidth, 28f);
        Rect loadPresetRect = new Rect(savePresetRect.xMax + buttonSpacing, presetButtons.y, buttonWidth, 28f);

        if (Widgets.ButtonText(savePresetRect, "EGL_SavePreset".Translate()))
        {
            Find.WindowStack.Add(new Dialog_SaveGravshipLaunchPreset(__instance));
        }

        if (Widgets.ButtonText(loadPresetRect, "EGL_LoadPreset".Translate()))
        {
            OpenLoadMenu(__instance);
        }

        // An empty 17-high row used as vertical spacing before the target and role sections.
        layout.NewRow(17f, VerticalJustification.Top);
        if (TargetRef.Invoke(__instance).Thing != null)
        {
            // The target location row is taken from the bottom of the remaining space, so it sits
            // below the role selection.
            Rect targetLocation = layout.NewRow(32f, VerticalJustification.Bottom, 28f).Rect;
            ((Dialog_BeginRitual)__instance).DrawTargetLocation(targetLocation);
        }

        ((Dialog_BeginRitual)__instance).DoRoleSelection(ref layout);
        // DrawQualityFactors is called by reflection and gets a 402-wide column split off the
        // remaining layout.
        DrawQualityFactorsMethod.Invoke(__instance, new object[] { (Rect)layout.NewCol(qualityColumnWidth) });

        // Returning false skips the game's own DoRightColumn, which would otherwise draw the
        // checkboxes a second time.
        return false;
    }

    /// <summary>
    /// Shows a rejection message instead of an empty menu when the manager is missing or has no
    /// presets.
    /// </summary>
    private static void OpenLoadMenu(Dialog_BeginGravshipLaunch dialog)
    {
        var presets = GravshipLaunchPresetService.Manager?.Presets;
        if (presets == null || presets.Count == 0)
        {
            Messages.Message("EGL_NoPresets".Translate(), MessageTypeDefOf.RejectInput, historical: false);
            return;
        }

        // Options are sorted by name regardless of case. Each option captures its preset and
        // applies it only when chosen, picking the partial-load message when any pawn could not be
        // placed.
        var options = presets
            .OrderBy(preset => preset.name, StringComparer.OrdinalIgnoreCase)
            .Select(preset => new FloatMenuOption(preset.name, () =>
            {
                var result = GravshipLaunchPresetService.Apply(dialog, preset);
                if (result.MissingPawnCount > 0)
                {
                    Messages.Message("EGL_PresetLoadedPartial".Translate(preset.name, result.MissingPawnCount), MessageTypeDefOf.NeutralEvent, historical: false);
                }
                else
                {
                    Messages.Message("EGL_PresetLoaded".Translate(preset.name), MessageTypeDefOf.PositiveEvent, historical: false);
                }
            }))
            .ToList();

        Find.WindowStack.Add(new FloatMenu(options));
    }
}
