/*
 * A game component that holds the named presets and saves them with the game. Names are unique
 * regardless of case, and the list is kept sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace EnhancedGravshipLaunch;

public sealed class GravshipLaunchPresetManager : GameComponent
{
    private List<GravshipLaunchPreset> presets = new List<GravshipLaunchPreset>();

    public GravshipLaunchPresetManager(Game game)
    {
    }

    public IReadOnlyList<GravshipLaunchPreset> Presets => presets;

    public override void ExposeData()
    {
        Scribe_Collections.Look(ref presets, "enhancedGravshipLaunchPresets", LookMode.Deep);
        if (presets == null)
        {
            presets = new List<GravshipLaunchPreset>();
        }
    }

    /// <summary>
    /// Matches names regardless of case and returns null when no preset matches.
    /// </summary>
    public GravshipLaunchPreset GetPreset(string name)
    {
        return presets.FirstOrDefault(preset => string.Equals(preset.name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Any preset whose name differs only in case is replaced. For example, saving "Crew" while
    /// "crew" exists leaves one entry, "Crew". The list is then re-sorted.
    /// </summary>
    public void SavePreset(GravshipLaunchPreset preset)
    {
        presets.RemoveAll(existing => string.Equals(existing.name, preset.name, StringComparison.OrdinalIgnoreCase));
        presets.Add(preset);
        presets.Sort((left, right) => string.Compare(left.name, right.name, StringComparison.OrdinalIgnoreCase));
    }
}
