/*
 * The game's part for the tests: loads the mod once for the process, as the game does, starts a
 * new game and opens the launch dialog through the example program, and collects the messages.
 */
using System;
using System.IO;
using EnhancedGravshipLaunch;
using Example;
using RimWorld;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

public static class Host
{
    private static readonly StringWriter Output = new StringWriter();

    static Host()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "About", "About.xml")))
        {
            root = Directory.GetParent(root).FullName;
        }

        new EnhancedGravshipLaunchMod(new ModContentPack(root));
        Console.SetOut(Output);
    }

    public static GravshipLaunchPresetManager Manager => Current.Game.GetComponent<GravshipLaunchPresetManager>();

    /// <summary>
    /// Starts a new game and opens the launch dialog with the example program's arguments.
    /// </summary>
    public static Dialog_BeginGravshipLaunch Start(params string[] args)
    {
        new Game();
        return Program.OpenDialog(args);
    }

    public static string Frame(params string[] input) => Find.WindowStack.Frame(input);

    /// <summary>
    /// Returns the messages sent since the last call.
    /// </summary>
    public static string Messages()
    {
        string text = Output.ToString();
        Output.GetStringBuilder().Clear();
        return text;
    }

    public static void SavePreset(string name)
    {
        Frame("click", "Save preset");
        Frame("type", name);
        Frame("click", "Save preset");
    }
}
