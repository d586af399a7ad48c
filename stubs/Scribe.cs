/*
 * Stands in for the game: games and saving. A new game holds one instance of every GameComponent
 * subclass of the loaded mods, made through its (Game) constructor, and is saved to and loaded
 * from an XML file, each component's ExposeData run through Scribe. Loading gives a missing value
 * its default and a missing list null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Verse;

public interface IExposable
{
    void ExposeData();
}

public enum LookMode
{
    Value,
    Deep
}

public static class Scribe
{
    internal static bool loading;
    internal static XElement node;

    internal static void Run(Action expose, XElement element)
    {
        XElement parent = node;
        node = element;
        try
        {
            expose();
        }
        finally
        {
            node = parent;
        }
    }

    internal static T Parse<T>(string text) => (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
}

public static class Scribe_Values
{
    public static void Look<T>(ref T value, string label, T defaultValue = default)
    {
        if (!Scribe.loading)
        {
            if (value != null)
            {
                Scribe.node.Add(new XElement(label, value));
            }

            return;
        }

        XElement element = Scribe.node.Element(label);
        value = element == null ? defaultValue : Scribe.Parse<T>(element.Value);
    }
}

public static class Scribe_Collections
{
    public static void Look<T>(ref List<T> list, string label, LookMode lookMode)
    {
        if (Scribe.loading)
        {
            list = Scribe.node.Element(label)?.Elements("li").Select(li => lookMode == LookMode.Deep ? LoadDeep<T>(li) : Scribe.Parse<T>(li.Value)).ToList();
            return;
        }

        if (list == null)
        {
            return;
        }

        XElement element = new XElement(label);
        Scribe.node.Add(element);
        foreach (T item in list)
        {
            XElement li = new XElement("li", lookMode == LookMode.Value ? (object)item : null);
            element.Add(li);
            if (lookMode == LookMode.Deep)
            {
                Scribe.Run(((IExposable)item).ExposeData, li);
            }
        }
    }

    private static T LoadDeep<T>(XElement li)
    {
        T item = Activator.CreateInstance<T>();
        Scribe.Run(((IExposable)item).ExposeData, li);
        return item;
    }
}

public abstract class GameComponent
{
    public virtual void ExposeData()
    {
    }
}

public static class Current
{
    public static Game Game { get; set; }
}

public class Game
{
    private readonly List<GameComponent> components;

    /// <summary>
    /// Creates the loaded mods' game components and becomes the current game.
    /// </summary>
    public Game()
    {
        components = Mod.Loaded.Select(mod => mod.GetType().Assembly).Distinct()
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.IsSubclassOf(typeof(GameComponent)) && !type.IsAbstract)
            .Select(type => (GameComponent)Activator.CreateInstance(type, this))
            .ToList();
        Current.Game = this;
    }

    public T GetComponent<T>() where T : GameComponent => components.OfType<T>().FirstOrDefault();

    public void Save(string file)
    {
        XElement root = new XElement("savegame");
        ExposeComponents(root);
        root.Save(file);
    }

    /// <summary>
    /// Starts a new game and loads its components from the file, as the current game.
    /// </summary>
    public static Game Load(string file)
    {
        XElement root = XElement.Load(file);
        Game game = new Game();
        Scribe.loading = true;
        try
        {
            game.ExposeComponents(root);
        }
        finally
        {
            Scribe.loading = false;
        }

        return game;
    }

    private void ExposeComponents(XElement root)
    {
        foreach (GameComponent component in components)
        {
            string name = component.GetType().Name;
            if (root.Element(name) == null)
            {
                root.Add(new XElement(name));
            }

            Scribe.Run(component.ExposeData, root.Element(name));
        }
    }
}
