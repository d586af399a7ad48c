/*
 * A saveable snapshot of one launch preset: three launch checkboxes, the pawns assigned to each
 * role, and the spectators. Pawns are kept as unique load ID strings, not object references, so a
 * preset still loads when those pawns no longer exist.
 */
using System.Collections.Generic;
using Verse;

namespace EnhancedGravshipLaunch;

public sealed class GravshipLaunchPreset : IExposable
{
    public string name;
    public bool forceVisitorsToLeave = true;
    public bool boardColonyAnimals = true;
    public bool boardColonyMechs = true;
    public List<GravshipLaunchRolePreset> rolePresets = new List<GravshipLaunchRolePreset>();
    public List<string> spectatorPawnIds = new List<string>();

    /// <summary>
    /// One method handles both saving and loading. After loading, any null list is replaced with an
    /// empty one, so readers never need a null check.
    /// </summary>
    public void ExposeData()
    {
        Scribe_Values.Look(ref name, "name");
        // With a default of true, a saved file that lacks this key loads the setting as true, the
        // same as a new preset.
        Scribe_Values.Look(ref forceVisitorsToLeave, "forceVisitorsToLeave", defaultValue: true);
        Scribe_Values.Look(ref boardColonyAnimals, "boardColonyAnimals", defaultValue: true);
        Scribe_Values.Look(ref boardColonyMechs, "boardColonyMechs", defaultValue: true);
        // Deep mode runs each role preset's own ExposeData.
        Scribe_Collections.Look(ref rolePresets, "rolePresets", LookMode.Deep);
        Scribe_Collections.Look(ref spectatorPawnIds, "spectatorPawnIds", LookMode.Value);

        if (rolePresets == null)
        {
            rolePresets = new List<GravshipLaunchRolePreset>();
        }

        if (spectatorPawnIds == null)
        {
            spectatorPawnIds = new List<string>();
        }
    }
}
