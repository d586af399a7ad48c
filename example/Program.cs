/*
 * The start: does the game's part and no more. It loads the mod from the current folder (the
 * project root), starts a game and opens the gravship launch dialog for a target thing, with the
 * colonists named on the command line as candidates and the roles pilot and copilot. NAME=ROLE
 * forces a pawn into that role (any other ROLE makes it a forced spectator); --biotech turns
 * Biotech on. It draws a frame, then reads one command a line until the end of input and draws a
 * frame after each: click LABEL, type TEXT, assign NAME ROLE, spectate NAME, remove NAME (the
 * player's drag and drop in the role list), save FILE (the game) and load FILE (a saved game,
 * reopening the dialog on it).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnhancedGravshipLaunch;
using RimWorld;
using Verse;

namespace Example;

public static class Program
{
    public static void Main(string[] args)
    {
        new EnhancedGravshipLaunchMod(new ModContentPack(Directory.GetCurrentDirectory()));
        new Game();
        OpenDialog(args);
        Console.Write(Find.WindowStack.Frame());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string[] command = line.Split(new[] { ' ' }, line.StartsWith("assign ") ? 3 : 2);
            if (command[0] == "save")
            {
                Current.Game.Save(command[1]);
            }
            else if (command[0] == "load")
            {
                Game.Load(command[1]);
                OpenDialog(args);
            }

            Console.Write(Find.WindowStack.Frame(command[0] is "save" or "load" ? new string[0] : command));
        }
    }

    /// <summary>
    /// Opens the launch dialog on a new window stack, with the candidates, roles and Biotech setting
    /// that the arguments give.
    /// </summary>
    public static Dialog_BeginGravshipLaunch OpenDialog(params string[] args)
    {
        ModsConfig.BiotechActive = args.Contains("--biotech");
        List<RitualRole> roles = new List<RitualRole> { new RitualRole { id = "pilot" }, new RitualRole { id = "copilot" } };
        List<Pawn> pawns = new List<Pawn>();
        Dictionary<Pawn, RitualRole> forced = new Dictionary<Pawn, RitualRole>();
        foreach (string[] parts in args.Where(arg => arg != "--biotech").Select(arg => arg.Split('=')))
        {
            Pawn pawn = new Pawn(parts[0]);
            pawns.Add(pawn);
            if (parts.Length > 1)
            {
                forced[pawn] = roles.FirstOrDefault(role => role.id == parts[1]);
            }
        }

        Dialog_BeginGravshipLaunch dialog = new Dialog_BeginGravshipLaunch(new TargetInfo(new Thing("Gravship")), new RitualRoleAssignments(pawns, roles, forced));
        Find.WindowStack = new WindowStack();
        Find.WindowStack.Add(dialog);
        return dialog;
    }
}
