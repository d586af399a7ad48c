/*
 * A modal naming window that saves the gravship launch dialog's current settings and crew
 * assignments as a preset. It opens with a suggested unused name and pauses the game while open.
 * Saving trims the name, rejects a blank one with a message and leaves the window open. Otherwise
 * it captures the dialog's state, stores it in the game's preset manager and closes.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace EnhancedGravshipLaunch;

public sealed class Dialog_SaveGravshipLaunchPreset : Window
{
    private readonly Dialog_BeginGravshipLaunch dialog;
    private string presetName;

    public Dialog_SaveGravshipLaunchPreset(Dialog_BeginGravshipLaunch dialog)
    {
        this.dialog = dialog;
        // Starts from a name that does not clash with any saved preset, so pressing Save straight
        // away never overwrites one.
        presetName = GravshipLaunchPresetService.GetSuggestedPresetName();
        closeOnClickedOutside = true;
        absorbInputAroundWindow = true;
        forcePause = true;
        doCloseX = true;
    }

    public override Vector2 InitialSize => new Vector2(520f, 190f);

    public override void DoWindowContents(Rect inRect)
    {
        Text.Font = GameFont.Small;
        Rect rect = inRect.ContractedBy(6f);
        Rect titleRect = new Rect(rect.x, rect.y, rect.width, Text.LineHeight);
        Widgets.Label(titleRect, "EGL_SavePresetWindowTitle".Translate());

        Rect nameLabelRect = new Rect(rect.x, titleRect.yMax + 18f, rect.width, Text.LineHeight);
        Widgets.Label(nameLabelRect, "EGL_PresetNameLabel".Translate());

        Rect nameFieldRect = new Rect(rect.x, nameLabelRect.yMax + 8f, rect.width, 32f);
        presetName = Widgets.TextField(nameFieldRect, presetName);

        // Both buttons are anchored to the bottom edge of the padded area, so the window height
        // sets their position, not the label rows above.
        Rect cancelRect = new Rect(rect.x, rect.yMax - 40f, 160f, 40f);
        Rect saveRect = new Rect(rect.xMax - 160f, rect.yMax - 40f, 160f, 40f);

        if (Widgets.ButtonText(cancelRect, "CancelButton".Translate()))
        {
            Close();
        }

        if (Widgets.ButtonText(saveRect, "EGL_SavePreset".Translate()))
        {
            Save();
        }
    }

    private void Save()
    {
        // Trimming first means a name of only spaces counts as empty and is rejected before
        // anything is captured.
        string text = presetName.Trim();
        if (text.NullOrEmpty())
        {
            Messages.Message("EGL_PresetNameRequired".Translate(), MessageTypeDefOf.RejectInput, historical: false);
            return;
        }

        // Capture reads the dialog's fields when Save is pressed, so the preset reflects what is
        // on screen at that moment.
        GravshipLaunchPreset preset = GravshipLaunchPresetService.Capture(dialog, text);
        GravshipLaunchPresetService.Manager.SavePreset(preset);
        Messages.Message("EGL_PresetSaved".Translate(text), MessageTypeDefOf.PositiveEvent, historical: false);
        Close();
    }
}
