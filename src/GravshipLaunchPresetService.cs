/*
 * Moves preset data in and out of a live gravship launch dialog. It uses Harmony field references
 * to read and write the dialog's private checkbox fields and its ritual role assignments. Capture
 * turns the dialog state into a preset with pawns identified by unique load ID. Apply clears the
 * assignments that are not forced, restores the checkboxes and assignments from a preset, and
 * counts what could not be restored. It then asks the participant drawer to refresh, so the dialog
 * shows the new assignments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;

namespace EnhancedGravshipLaunch;

public static class GravshipLaunchPresetService
{
    /// <summary>
    /// These field refs are resolved once, when the class is first used, and give read and write
    /// access by reference to private fields of the dialog and its base classes.
    /// </summary>
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> ForceVisitorsToLeaveRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("forceVisitorsToLeave");
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> BoardColonyAnimalsRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("boardColonyAnimals");
    private static readonly AccessTools.FieldRef<Dialog_BeginGravshipLaunch, bool> BoardColonyMechsRef =
        AccessTools.FieldRefAccess<Dialog_BeginGravshipLaunch, bool>("boardColonyMechs");
    private static readonly AccessTools.FieldRef<Dialog_BeginRitual, RitualRoleAssignments> AssignmentsRef =
        AccessTools.FieldRefAccess<Dialog_BeginRitual, RitualRoleAssignments>("assignments");
    private static readonly AccessTools.FieldRef<Dialog_BeginLordJob, IPawnRoleSelectionWidget> ParticipantsDrawerRef =
        AccessTools.FieldRefAccess<Dialog_BeginLordJob, IPawnRoleSelectionWidget>("participantsDrawer");

    /// <summary>
    /// Null when the current game has no preset manager component; GetSuggestedPresetName checks
    /// for this.
    /// </summary>
    public static GravshipLaunchPresetManager Manager => Current.Game.GetComponent<GravshipLaunchPresetManager>();

    public static string GetSuggestedPresetName()
    {
        string defaultName = "EGL_DefaultPresetName".Translate().Resolve();
        if (Manager == null || Manager.Presets.Count == 0)
        {
            return defaultName;
        }

        // Counting starts one past the number of presets. With two presets, the first try is the
        // default name plus " 3", then " 4" and so on, until GetPreset finds no case-insensitive
        // match.
        int number = Manager.Presets.Count + 1;
        string candidateName = defaultName + " " + number;
        while (Manager.GetPreset(candidateName) != null)
        {
            number++;
            candidateName = defaultName + " " + number;
        }

        return candidateName;
    }

    public static GravshipLaunchPreset Capture(Dialog_BeginGravshipLaunch dialog, string presetName)
    {
        RitualRoleAssignments assignments = AssignmentsRef(dialog);
        GravshipLaunchPreset gravshipLaunchPreset = new GravshipLaunchPreset
        {
            name = presetName.Trim(),
            forceVisitorsToLeave = ForceVisitorsToLeaveRef(dialog),
            boardColonyAnimals = BoardColonyAnimalsRef(dialog),
            boardColonyMechs = BoardColonyMechsRef(dialog)
        };

        foreach (RitualRole role in assignments.AllRolesForReading)
        {
            // Pawns whose load ID is null or empty are dropped.
            List<string> pawnIds = (from pawn in assignments.AssignedPawns(role)
                select GetPawnId(pawn) into id
                where !id.NullOrEmpty()
                select id).ToList();
            // Roles with no pawns are not stored, so a preset lists only the roles that were
            // filled.
            if (pawnIds.Count == 0)
            {
                continue;
            }

            gravshipLaunchPreset.rolePresets.Add(new GravshipLaunchRolePreset
            {
                roleId = role.id,
                pawnIds = pawnIds
            });
        }

        gravshipLaunchPreset.spectatorPawnIds = (from pawn in assignments.SpectatorsForReading
            select GetPawnId(pawn) into id
            where !id.NullOrEmpty()
            select id).ToList();

        return gravshipLaunchPreset;
    }

    public static GravshipLaunchPresetApplyResult Apply(Dialog_BeginGravshipLaunch dialog, GravshipLaunchPreset preset)
    {
        RitualRoleAssignments assignments = AssignmentsRef(dialog);
        // Maps load ID to candidate pawn, keeping the first pawn when IDs repeat so ToDictionary
        // cannot fail on a duplicate key. Only pawns that can join this launch can be matched.
        Dictionary<string, Pawn> candidatesById = (from pawn in assignments.AllCandidatePawns
            where pawn != null
            group pawn by GetPawnId(pawn) into grouping
            where !grouping.Key.NullOrEmpty()
            select grouping).ToDictionary(grouping => grouping.Key, grouping => grouping.First());
        // Forced pawns stay where they are. Looping over a copy lets RemoveParticipant change the
        // live collection without breaking the loop.
        foreach (Pawn participant in assignments.Participants.ToList())
        {
            if (!assignments.Forced(participant))
            {
                assignments.RemoveParticipant(participant);
            }
        }

        foreach (Pawn spectator in assignments.SpectatorsForReading.ToList())
        {
            if (!assignments.Forced(spectator))
            {
                assignments.RemoveParticipant(spectator);
            }
        }

        // Writing through the refs updates the dialog's real fields, so the checkboxes show the
        // preset's values on the next draw.
        ForceVisitorsToLeaveRef(dialog) = preset.forceVisitorsToLeave;
        BoardColonyAnimalsRef(dialog) = preset.boardColonyAnimals;
        BoardColonyMechsRef(dialog) = preset.boardColonyMechs;
        // Counts every saved pawn ID that could not be placed as saved.
        int missingCount = 0;
        foreach (GravshipLaunchRolePreset rolePreset in preset.rolePresets)
        {
            // A role whose ID no longer exists is skipped, and its pawns are not added to the
            // count.
            RitualRole role = assignments.GetRole(rolePreset.roleId);
            if (role == null)
            {
                continue;
            }

            foreach (string pawnId in rolePreset.pawnIds)
            {
                if (!candidatesById.TryGetValue(pawnId, out var pawn))
                {
                    missingCount++;
                    continue;
                }

                // A forced pawn cannot be moved. It counts as missing only when it is forced into
                // a different role; if it is already in the saved role, nothing is counted.
                if (assignments.Forced(pawn))
                {
                    if (assignments.ForcedRole(pawn)?.id != role.id)
                    {
                        missingCount++;
                    }

                    continue;
                }

                if (!assignments.TryAssign(pawn, role, out _))
                {
                    missingCount++;
                }
            }
        }

        // The rules match the role loop, except that a forced pawn is skipped without adding to
        // the count. Example: a saved spectator no longer among the candidates and one whose
        // TryAssignSpectate fails give a count of 2.
        foreach (string spectatorPawnId in preset.spectatorPawnIds)
        {
            if (!candidatesById.TryGetValue(spectatorPawnId, out var spectatorPawn))
            {
                missingCount++;
                continue;
            }

            if (assignments.Forced(spectatorPawn))
            {
                continue;
            }

            if (!assignments.TryAssignSpectate(spectatorPawn))
            {
                missingCount++;
            }
        }

        NotifyAssignmentsChanged(dialog);

        return new GravshipLaunchPresetApplyResult(missingCount);
    }

    /// <summary>
    /// Finds Notify_AssignmentsChanged on the drawer's runtime type by reflection. The
    /// null-conditional calls skip the call when there is no drawer or no such method.
    /// </summary>
    private static void NotifyAssignmentsChanged(Dialog_BeginGravshipLaunch dialog)
    {
        IPawnRoleSelectionWidget obj = ParticipantsDrawerRef(dialog);
        AccessTools.Method(obj?.GetType(), "Notify_AssignmentsChanged")?.Invoke(obj, Array.Empty<object>());
    }

    private static string GetPawnId(Pawn pawn)
    {
        return pawn?.GetUniqueLoadID();
    }
}
