/*
 * Stands in for the game: the Verse UI members the mod calls. Drawing is text: while a window
 * draws, each widget adds a line, and a frame gives every open window in stack order under its
 * type's name. Input is one pending action, given to the topmost window only: a click names a
 * button, checkbox or menu option by its shown label, and typed text replaces the text field's
 * value. Messages print when sent. Translate reads the keyed strings of each loaded mod.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace Verse;

public class ModContentPack
{
    public ModContentPack(string rootDir)
    {
        RootDir = rootDir;
    }

    public string RootDir { get; }
}

public abstract class Mod
{
    internal static readonly List<Mod> Loaded = new List<Mod>();

    protected Mod(ModContentPack content)
    {
        Loaded.Add(this);
        Translator.LoadKeyed(content.RootDir);
    }
}

public static class ModsConfig
{
    public static bool BiotechActive { get; set; }
}

public static class Translator
{
    // The game's own keys that the mod's files translate; each loaded mod's keyed files add theirs.
    private static readonly Dictionary<string, string> Keyed = new Dictionary<string, string>
    {
        ["CancelButton"] = "Cancel",
        ["GravshipForceVisitorsToLeaveLabel"] = "Force visitors to leave",
        ["GravshipForceVisitorsToLeaveTooltip"] = "Visitors and guests leave the map before the launch.",
        ["GravshipBoardColonyAnimalsLabel"] = "Board colony animals",
        ["GravshipBoardColonyAnimalsTooltip"] = "The colony's animals board the gravship.",
        ["GravshipBoardColonyMechsLabel"] = "Board colony mechs",
        ["GravshipBoardColonyMechsTooltip"] = "The colony's mechs board the gravship."
    };

    internal static void LoadKeyed(string rootDir)
    {
        string folder = Path.Combine(rootDir, "Languages", "English", "Keyed");
        foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0])
        {
            foreach (XElement element in XElement.Load(file).Elements())
            {
                Keyed[element.Name.LocalName] = element.Value;
            }
        }
    }

    public static TaggedString Translate(this string key, params object[] args)
    {
        string text = Keyed.TryGetValue(key, out string found) ? found : key;
        for (int i = 0; i < args.Length; i++)
        {
            text = text.Replace("{" + i + "}", Convert.ToString(args[i]));
        }

        return new TaggedString(text);
    }
}

public readonly struct TaggedString
{
    private readonly string text;

    public TaggedString(string text)
    {
        this.text = text;
    }

    public string Resolve() => text;

    public static implicit operator string(TaggedString taggedString) => taggedString.text;
}

public static class GenText
{
    public static bool NullOrEmpty(this string text) => string.IsNullOrEmpty(text);
}

public static class GenUI
{
    public static Rect ContractedBy(this Rect rect, float margin) =>
        new Rect(rect.x + margin, rect.y + margin, rect.width - 2f * margin, rect.height - 2f * margin);
}

public enum GameFont
{
    Small
}

public static class Text
{
    public static GameFont Font { get; set; }

    public static float LineHeight => 22f;
}

public enum VerticalJustification
{
    Top,
    Bottom
}

public struct RectDivider
{
    private Rect rect;

    public RectDivider(Rect rect)
    {
        this.rect = rect;
    }

    public Rect Rect => rect;

    /// <summary>
    /// Takes a row from the top or the bottom of the remaining space, with the margin after it.
    /// </summary>
    public RectDivider NewRow(float height, VerticalJustification justification = VerticalJustification.Top, float? marginOverride = null)
    {
        float used = height + (marginOverride ?? 0f);
        Rect row = new Rect(rect.x, justification == VerticalJustification.Top ? rect.y : rect.yMax - height, rect.width, height);
        if (justification == VerticalJustification.Top)
        {
            rect.y += used;
        }

        rect.height -= used;
        return new RectDivider(row);
    }

    public RectDivider NewCol(float width)
    {
        Rect col = new Rect(rect.x, rect.y, width, rect.height);
        rect.x += width;
        rect.width -= width;
        return new RectDivider(col);
    }

    public static implicit operator Rect(RectDivider divider) => divider.rect;
}

public abstract class Window
{
    public bool closeOnClickedOutside;
    public bool absorbInputAroundWindow;
    public bool forcePause;
    public bool doCloseX;

    public virtual Vector2 InitialSize => new Vector2(500f, 500f);

    public abstract void DoWindowContents(Rect inRect);

    public void Close() => Find.WindowStack.Remove(this);
}

public class WindowStack
{
    private static StringBuilder drawn;
    private readonly List<Window> windows = new List<Window>();

    // The one pending action, such as { "click", LABEL } or { "type", TEXT }, until a widget takes it.
    internal static string[] Pending { get; set; }

    public void Add(Window window) => windows.Add(window);

    internal void Remove(Window window) => windows.Remove(window);

    /// <summary>
    /// Gives the input, if any, to the topmost window, then draws every open window in stack order
    /// and returns what they drew. Input that nothing took is named in the first line.
    /// </summary>
    public string Frame(params string[] input)
    {
        StringBuilder frame = new StringBuilder();
        if (input.Length > 0 && windows.Count > 0)
        {
            Pending = input;
            Draw(windows[windows.Count - 1]);
            if (Pending != null)
            {
                frame.AppendLine("(nothing took: " + string.Join(" ", input) + ")");
            }

            Pending = null;
        }

        foreach (Window window in windows.ToList())
        {
            frame.Append(Draw(window));
        }

        return frame.ToString();
    }

    private static string Draw(Window window)
    {
        drawn = new StringBuilder(window.GetType().Name + Environment.NewLine);
        window.DoWindowContents(new Rect(0f, 0f, window.InitialSize.x, window.InitialSize.y));
        return drawn.ToString();
    }

    internal static void Line(string text) => drawn.AppendLine("  " + text);

    internal static bool Clicked(string label)
    {
        bool clicked = Pending?[0] == "click" && Pending.ElementAtOrDefault(1) == label;
        if (clicked)
        {
            Pending = null;
        }

        return clicked;
    }
}

public static class Find
{
    public static WindowStack WindowStack { get; set; } = new WindowStack();
}

public static class Widgets
{
    public static void Label(Rect rect, string label) => WindowStack.Line(label);

    public static string TextField(Rect rect, string text)
    {
        if (WindowStack.Pending?[0] == "type")
        {
            text = WindowStack.Pending.ElementAtOrDefault(1) ?? "";
            WindowStack.Pending = null;
        }

        WindowStack.Line("> " + text);
        return text;
    }

    public static bool ButtonText(Rect rect, string label)
    {
        WindowStack.Line("[" + label + "]");
        return WindowStack.Clicked(label);
    }

    public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn)
    {
        if (WindowStack.Clicked(label))
        {
            checkOn = !checkOn;
        }

        WindowStack.Line((checkOn ? "[x] " : "[ ] ") + label);
    }
}

public static class TooltipHandler
{
    public static void TipRegion(Rect rect, string text) => WindowStack.Line("    " + text);
}

public class MessageTypeDef
{
    public string defName;
}

public static class Messages
{
    public static void Message(string text, MessageTypeDef def, bool historical = true) =>
        Console.WriteLine("Message (" + def.defName + "): " + text);
}

public class FloatMenuOption
{
    internal readonly string label;
    internal readonly Action action;

    public FloatMenuOption(string label, Action action)
    {
        this.label = label;
        this.action = action;
    }
}

/// <summary>
/// Draws its options as buttons; choosing one runs its action and closes the menu.
/// </summary>
public class FloatMenu : Window
{
    private readonly List<FloatMenuOption> options;

    public FloatMenu(List<FloatMenuOption> options)
    {
        this.options = options;
    }

    public override void DoWindowContents(Rect inRect)
    {
        foreach (FloatMenuOption option in options)
        {
            if (Widgets.ButtonText(inRect, option.label))
            {
                option.action();
                Close();
            }
        }
    }
}

public struct TargetInfo
{
    public TargetInfo(Thing thing)
    {
        Thing = thing;
    }

    public Thing Thing { get; }
}

public class Thing
{
    public readonly string Label;

    public Thing(string label)
    {
        Label = label;
    }
}

public class Pawn : Thing
{
    public Pawn(string name) : base(name)
    {
    }

    // Made from the name, so the same names give the same IDs in another game.
    public string GetUniqueLoadID() => "Thing_" + Label;
}
