using System.Collections.Generic;
using Verse;

namespace EnhancedGravshipLaunch;

public sealed class GravshipLaunchRolePreset : IExposable
{
    public string roleId;
    public List<string> pawnIds = new List<string>();

    public void ExposeData()
    {
        Scribe_Values.Look(ref roleId, "roleId");
        Scribe_Collections.Look(ref pawnIds, "pawnIds", LookMode.Value);
        if (pawnIds == null)
        {
            pawnIds = new List<string>();
        }
    }
}
