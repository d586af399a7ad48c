/*
 * The rules the jobs rest on: preset names, the suggested name, Apply's count of pawns not
 * restored, the Biotech-only checkbox and loading an older save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnhancedGravshipLaunch;
using Verse;
using Xunit;

namespace Tests;

public class RuleTests
{
    [Fact]
    public void ManagerReplacesFindsAndSortsNamesRegardlessOfCase()
    {
        Host.Start();
        GravshipLaunchPresetManager manager = Host.Manager;

        foreach (string name in new[] { "crew", "beta", "Crew", "Alpha" })
        {
            manager.SavePreset(new GravshipLaunchPreset { name = name });
        }

        Assert.Equal(new[] { "Alpha", "beta", "Crew" }, manager.Presets.Select(preset => preset.name));
        Assert.Equal("Crew", manager.GetPreset("CREW").name);
        Assert.Null(manager.GetPreset("gamma"));
    }

    [Fact]
    public void SuggestedNameSkipsNamesTakenInAnyCase()
    {
        Host.Start();
        Assert.Equal("Launch preset", GravshipLaunchPresetService.GetSuggestedPresetName());

        Host.Manager.SavePreset(new GravshipLaunchPreset { name = "Launch preset" });
        Host.Manager.SavePreset(new GravshipLaunchPreset { name = "LAUNCH PRESET 3" });

        Assert.Equal("Launch preset 4", GravshipLaunchPresetService.GetSuggestedPresetName());
    }

    [Fact]
    public void ApplyCountsEachPawnNotPlacedAsSaved()
    {
        var dialog = Host.Start("Ann", "Bob=pilot", "Cal", "Dee=spectator");
        GravshipLaunchPreset preset = new GravshipLaunchPreset
        {
            rolePresets = new List<GravshipLaunchRolePreset>
            {
                // Bob is forced into this role: not counted. Ann finds it full: counted.
                new GravshipLaunchRolePreset { roleId = "pilot", pawnIds = { "Thing_Bob", "Thing_Ann" } },
                // Bob is forced into another role and Ghost is missing: both counted.
                new GravshipLaunchRolePreset { roleId = "copilot", pawnIds = { "Thing_Bob", "Thing_Ghost", "Thing_Cal" } },
                // An unknown role is skipped without counting.
                new GravshipLaunchRolePreset { roleId = "gunner", pawnIds = { "Thing_Ghost" } }
            },
            // Dee is a forced spectator: skipped without counting.
            spectatorPawnIds = { "Thing_Dee", "Thing_Ann" }
        };

        Assert.Equal(3, GravshipLaunchPresetService.Apply(dialog, preset).MissingPawnCount);
        Assert.Contains("copilot: Cal\n  Spectators: Dee (forced), Ann\n", Host.Frame().Replace("\r", ""));
    }

    [Fact]
    public void MechsCheckboxNeedsBiotech()
    {
        Host.Start("Ann");
        string frame = Host.Frame();

        Assert.Contains("[x] Board colony animals", frame);
        Assert.DoesNotContain("Board colony mechs", frame);
    }

    [Fact]
    public void PresetWithoutCheckboxKeysAndListsLoadsTrueAndEmpty()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<savegame><GravshipLaunchPresetManager><enhancedGravshipLaunchPresets>"
            + "<li><name>Old</name><boardColonyAnimals>false</boardColonyAnimals></li>"
            + "</enhancedGravshipLaunchPresets></GravshipLaunchPresetManager></savegame>");

        Host.Start();
        Game.Load(file);
        GravshipLaunchPreset preset = Host.Manager.GetPreset("Old");

        Assert.True(preset.forceVisitorsToLeave && preset.boardColonyMechs);
        Assert.False(preset.boardColonyAnimals);
        Assert.Empty(preset.rolePresets);
        Assert.Empty(preset.spectatorPawnIds);
    }
}
