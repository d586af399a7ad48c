/*
 * Stands in for the game: the gravship launch dialog and its base classes, the ritual role
 * assignments and the participant drawer. The game's own DoRightColumn draws the launch checkboxes
 * and the role selection. The drawer shows the assignments as they were at its last
 * Notify_AssignmentsChanged, and takes the player's drag and drop as input: { "assign", NAME, ROLE },
 * { "spectate", NAME } or { "remove", NAME }.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld;

/// <summary>
/// Imitates the game's gravship launch dialog, its ritual base classes, the role assignments and
/// the participant drawer, all drawing as text lines. The dialog draws its checkboxes, the mechs
/// one only with Biotech, then the role list through the drawer. The drawer takes a pending assign,
/// spectate or remove input for a candidate who is not forced and applies it to the assignments it
/// shares with the dialog. It reports a failed assign as a message, then rebuilds its lines.
/// </summary>
public static class MessageTypeDefOf
{
    /// <summary>
    /// In the game these fields are filled from the loaded message type defs; here each is a new
    /// def that carries only its defName.
    /// </summary>
    public static readonly MessageTypeDef RejectInput = new MessageTypeDef { defName = "RejectInput" };
    public static readonly MessageTypeDef PositiveEvent = new MessageTypeDef { defName = "PositiveEvent" };
    public static readonly MessageTypeDef NeutralEvent = new MessageTypeDef { defName = "NeutralEvent" };
}

public class RitualRole
{
    public string id;
    public int maxPawns = 1;
}

/// <summary>
/// The candidates, the roles and the forced pawns, each in its role or, with a null role, as a
/// forced spectator. A forced pawn cannot be moved.
/// </summary>
public class RitualRoleAssignments
{
    private readonly List<Pawn> candidates;
    private readonly List<RitualRole> roles;
    private readonly Dictionary<Pawn, RitualRole> forced;
    private readonly Dictionary<Pawn, RitualRole> assigned = new Dictionary<Pawn, RitualRole>();
    private readonly List<Pawn> spectators = new List<Pawn>();

    public RitualRoleAssignments(List<Pawn> candidates, List<RitualRole> roles, Dictionary<Pawn, RitualRole> forced)
    {
        this.candidates = candidates;
        this.roles = roles;
        this.forced = forced;
        foreach (KeyValuePair<Pawn, RitualRole> pair in forced)
        {
            if (pair.Value == null)
            {
                spectators.Add(pair.Key);
            }
            else
            {
                assigned[pair.Key] = pair.Value;
            }
        }
    }

    public List<RitualRole> AllRolesForReading => roles;

    public List<Pawn> AllCandidatePawns => candidates;

    public List<Pawn> SpectatorsForReading => spectators;

    public IEnumerable<Pawn> Participants => candidates.Where(assigned.ContainsKey);

    public IEnumerable<Pawn> AssignedPawns(RitualRole role) =>
        candidates.Where(pawn => assigned.TryGetValue(pawn, out RitualRole assignedRole) && assignedRole == role);

    public bool Forced(Pawn pawn) => forced.ContainsKey(pawn);

    public RitualRole ForcedRole(Pawn pawn) => forced.TryGetValue(pawn, out RitualRole role) ? role : null;

    public RitualRole GetRole(string id) => roles.FirstOrDefault(role => role.id == id);

    public void RemoveParticipant(Pawn pawn)
    {
        assigned.Remove(pawn);
        spectators.Remove(pawn);
    }

    /// <summary>
    /// Fails for a forced pawn, an unknown role or a full one; otherwise moves the pawn out of any
    /// other role or the spectators into this role.
    /// </summary>
    public bool TryAssign(Pawn pawn, RitualRole role, out string reason)
    {
        reason = Forced(pawn) ? pawn.Label + " is forced"
            : role == null ? "No such role"
            : AssignedPawns(role).Count(other => other != pawn) >= role.maxPawns ? role.id + " is full"
            : null;
        if (reason != null)
        {
            return false;
        }

        RemoveParticipant(pawn);
        assigned[pawn] = role;
        return true;
    }

    public bool TryAssignSpectate(Pawn pawn)
    {
        if (Forced(pawn))
        {
            return false;
        }

        RemoveParticipant(pawn);
        spectators.Add(pawn);
        return true;
    }
}

public interface IPawnRoleSelectionWidget
{
    void DrawPawnList(Rect rect);
}

public class PawnRitualRoleSelectionWidget : IPawnRoleSelectionWidget
{
    private readonly RitualRoleAssignments assignments;
    private List<string> shown;

    public PawnRitualRoleSelectionWidget(RitualRoleAssignments assignments)
    {
        this.assignments = assignments;
        Notify_AssignmentsChanged();
    }

    /// <summary>
    /// Rebuilds the lines the drawer shows: each role with its pawns, the spectators and the rest.
    /// </summary>
    public void Notify_AssignmentsChanged()
    {
        shown = assignments.AllRolesForReading.Select(role => role.id + ": " + Names(assignments.AssignedPawns(role))).ToList();
        shown.Add("Spectators: " + Names(assignments.SpectatorsForReading));
        shown.Add("Not assigned: " + Names(assignments.AllCandidatePawns.Except(assignments.Participants).Except(assignments.SpectatorsForReading)));
    }

    public void DrawPawnList(Rect rect)
    {
        string[] input = WindowStack.Pending;
        Pawn pawn = assignments.AllCandidatePawns.FirstOrDefault(candidate => candidate.Label == input?.ElementAtOrDefault(1));
        if (pawn != null && !assignments.Forced(pawn) && input[0] is "assign" or "spectate" or "remove")
        {
            WindowStack.Pending = null;
            if (input[0] == "spectate")
            {
                assignments.TryAssignSpectate(pawn);
            }
            else if (input[0] == "remove")
            {
                assignments.RemoveParticipant(pawn);
            }
            else if (!assignments.TryAssign(pawn, assignments.GetRole(input.ElementAtOrDefault(2)), out string reason))
            {
                Messages.Message(reason, MessageTypeDefOf.RejectInput, historical: false);
            }

            Notify_AssignmentsChanged();
        }

        foreach (string line in shown)
        {
            Widgets.Label(rect, line);
        }
    }

    private string Names(IEnumerable<Pawn> pawns) =>
        string.Join(", ", pawns.Select(pawn => assignments.Forced(pawn) ? pawn.Label + " (forced)" : pawn.Label));
}

public abstract class Dialog_BeginLordJob : Window
{
    private readonly IPawnRoleSelectionWidget participantsDrawer;

    protected Dialog_BeginLordJob(IPawnRoleSelectionWidget participantsDrawer)
    {
        this.participantsDrawer = participantsDrawer;
    }

    protected void DrawParticipants(Rect rect) => participantsDrawer.DrawPawnList(rect);

    private void DrawQualityFactors(Rect rect) => Widgets.Label(rect, "Quality factors: none");
}

public abstract class Dialog_BeginRitual : Dialog_BeginLordJob
{
    private readonly RitualRoleAssignments assignments;
    private readonly TargetInfo target;

    protected Dialog_BeginRitual(TargetInfo target, RitualRoleAssignments assignments)
        : base(new PawnRitualRoleSelectionWidget(assignments))
    {
        this.target = target;
        this.assignments = assignments;
    }

    public void DrawTargetLocation(Rect rect) => Widgets.Label(rect, "Target: " + target.Thing.Label);

    public void DoRoleSelection(ref RectDivider layout) => DrawParticipants(layout.NewRow(200f).Rect);
}

public class Dialog_BeginGravshipLaunch : Dialog_BeginRitual
{
    private bool forceVisitorsToLeave = true;
    private bool boardColonyAnimals = true;
    private bool boardColonyMechs = true;

    public Dialog_BeginGravshipLaunch(TargetInfo target, RitualRoleAssignments assignments) : base(target, assignments)
    {
    }

    public override Vector2 InitialSize => new Vector2(845f, 740f);

    public override void DoWindowContents(Rect inRect)
    {
        RectDivider layout = new RectDivider(inRect);
        DoRightColumn(ref layout);
    }

    private void DoRightColumn(ref RectDivider layout)
    {
        Widgets.CheckboxLabeled(layout.NewRow(28f).Rect, "GravshipForceVisitorsToLeaveLabel".Translate(), ref forceVisitorsToLeave);
        Widgets.CheckboxLabeled(layout.NewRow(28f).Rect, "GravshipBoardColonyAnimalsLabel".Translate(), ref boardColonyAnimals);
        if (ModsConfig.BiotechActive)
        {
            Widgets.CheckboxLabeled(layout.NewRow(28f).Rect, "GravshipBoardColonyMechsLabel".Translate(), ref boardColonyMechs);
        }

        DoRoleSelection(ref layout);
    }
}
