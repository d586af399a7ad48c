/*
 * One test a job: the launch dialog opened on the stand-in's window stack, clicked and typed
 * through its input, and read from what a frame draws and the messages sent.
 */
using System.IO;
using System.Linq;
using EnhancedGravshipLaunch;
using Example;
using Verse;
using Xunit;

namespace Tests;

/// <summary>
/// Each test starts a new game and dialog through Host, drives it with one input per frame, and
/// checks the drawn text, the messages Host collected and the presets in the game's manager.
/// Host.Messages is called before the step under test to clear earlier output, so each message
/// check sees only that step's messages.
/// </summary>
public class JobTests
{
    [Fact]
    public void ModLoadReplacesTheRightColumn()
    {
        Host.Start("Ann", "--biotech");
        string frame = Host.Frame();

        foreach (string label in new[] { "Force visitors to leave", "Board colony animals", "Board colony mechs" })
        {
            // Single, not Contains: each checkbox must be drawn on exactly one line, and checked,
            // since all three start true.
            Assert.Single(frame.Split('\n'), line => line.Trim() == "[x] " + label);
        }

        Assert.Contains("The colony's mechs board the gravship.", frame);
        // The two preset buttons come right before the target line and the role list, and pilot is
        // empty because Ann was named without a role. Removing carriage returns lets the newlines
        // match on any platform.
        Assert.Contains("[Save preset]\n  [Load preset]\n  Target: Gravship\n  pilot: \n", frame.Replace("\r", ""));
        Assert.Contains("Quality factors: none", frame);
    }

    [Fact]
    public void CheckboxClickFlipsTheDialogField()
    {
        var dialog = Host.Start("Ann");

        // The click flips the default true to false, and Capture reads that value from the dialog.
        Assert.Contains("[ ] Board colony animals", Host.Frame("click", "Board colony animals"));
        Assert.False(GravshipLaunchPresetService.Capture(dialog, "x").boardColonyAnimals);
    }

    [Fact]
    public void SavePresetStoresTheDialogUnderTheTrimmedNameAndCancelSavesNothing()
    {
        Host.Start("Ann", "Bob");
        Host.Frame("assign", "Ann", "pilot");
        Host.Frame("spectate", "Bob");
        Host.Frame("click", "Force visitors to leave");
        Host.Messages();

        Assert.Contains("> Launch preset\n", Host.Frame("click", "Save preset").Replace("\r", ""));
        Host.Frame("type", " Crew A ");
        // A second click on the same label, now in the naming window, saves; the window's type
        // name missing from the frame shows it closed.
        Assert.DoesNotContain(nameof(Dialog_SaveGravshipLaunchPreset), Host.Frame("click", "Save preset"));

        Assert.Contains("(PositiveEvent): Saved launch preset Crew A.", Host.Messages());
        GravshipLaunchPreset preset = Host.Manager.Presets.Single();
        // The typed " Crew A " is stored trimmed.
        Assert.Equal("Crew A", preset.name);
        Assert.False(preset.forceVisitorsToLeave);
        // Pawns are kept by load ID, "Thing_" followed by the label.
        Assert.Equal(new[] { "Thing_Ann" }, preset.rolePresets.Single(role => role.roleId == "pilot").pawnIds);
        Assert.Equal(new[] { "Thing_Bob" }, preset.spectatorPawnIds);

        // With one preset saved the suggestion becomes Launch preset 2; Cancel then closes the
        // window, and the count stays at one.
        Assert.Contains("> Launch preset 2", Host.Frame("click", "Save preset"));
        Assert.DoesNotContain(nameof(Dialog_SaveGravshipLaunchPreset), Host.Frame("click", "Cancel"));
        Assert.Single(Host.Manager.Presets);
    }

    [Fact]
    public void BlankNameIsRejectedAndTheWindowStaysOpen()
    {
        Host.Start("Ann");
        Host.Messages();

        Host.SavePreset("   ");

        Assert.Contains("(RejectInput): Enter a name for the preset.", Host.Messages());
        // After the rejection the naming window is still drawn.
        Assert.Contains(nameof(Dialog_SaveGravshipLaunchPreset), Host.Frame());
        Assert.Empty(Host.Manager.Presets);
    }

    [Fact]
    public void LoadPresetRestoresTheDialogAndLeavesForcedPawns()
    {
        Host.Start("Ann", "Bob=pilot", "Cal");
        Host.Frame("assign", "Cal", "copilot");
        Host.SavePreset("crew b");
        Host.Frame("spectate", "Cal");
        Host.Frame("spectate", "Ann");
        Host.Frame("click", "Board colony animals");
        Host.SavePreset("Crew A");
        Host.Messages();

        string menu = Host.Frame("click", "Load preset");
        // The menu lists presets by name regardless of case, so Crew A comes before crew b.
        Assert.True(menu.IndexOf("[Crew A]") < menu.IndexOf("[crew b]"));
        string frame = Host.Frame("click", "crew b").Replace("\r", "");

        Assert.Contains("(PositiveEvent): Loaded launch preset crew b.", Host.Messages());
        Assert.Contains("[x] Board colony animals", frame);
        // Loading crew b puts Cal back as copilot, checks the animals box again, undoes both
        // spectates and leaves the forced Bob as pilot.
        Assert.Contains("pilot: Bob (forced)\n  copilot: Cal\n  Spectators: \n  Not assigned: Ann\n", frame);
        Assert.DoesNotContain("FloatMenu", frame);
    }

    [Fact]
    public void LoadWithNoPresetsShowsTheRejectionAndNoMenu()
    {
        Host.Start("Ann");
        Host.Messages();

        Assert.DoesNotContain("FloatMenu", Host.Frame("click", "Load preset"));
        Assert.Contains("(RejectInput): There are no saved launch presets.", Host.Messages());
    }

    [Fact]
    public void PresetsAreKeptWithTheSavedGame()
    {
        string file = Path.GetTempFileName();
        Host.Start("Ann", "Bob", "Cal");
        Host.Frame("assign", "Ann", "pilot");
        Host.Frame("assign", "Bob", "copilot");
        Host.Frame("spectate", "Cal");
        Host.SavePreset("Full");
        Current.Game.Save(file);

        Game.Load(file);
        Program.OpenDialog("Ann");
        Host.Frame("click", "Load preset");
        Host.Messages();
        string frame = Host.Frame("click", "Full");

        // The reloaded dialog has only Ann as a candidate, so Bob and Cal from the preset count as
        // not placed, while Ann, matched by her load ID, becomes pilot.
        Assert.Contains("(NeutralEvent): Loaded launch preset Full in part: 2 pawns could not be placed as saved.", Host.Messages());
        Assert.Contains("pilot: Ann", frame);
    }
}
