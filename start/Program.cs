/*
 * Reads its settings from environment variables, builds the host, then passes each line of
 * standard input to Host.Command until input ends or a quit is requested. Host resets EngineHost
 * and builds the scene, then drives the game only through EngineHost: simulated touches and keys,
 * reflection calls on active components, and fixed 1/30 s frames. Most commands that act on the
 * game then run half a second of frames (15) so it can react before the next line is read. Show
 * and ActiveComponents read the live scene, so what they find depends on what earlier frames
 * activated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene as the engine's player would load it, then runs frames of 1/30 s
/// and reads typed commands from standard input, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // GAME_SEED is parsed with the invariant culture, so it must be a plain integer; with no
        // GAME_VIDEO_LIST_URL the scene gets null.
        var host = new Host(Host.Setting("GAME_SAVE_FILE", "game.save"),
                            int.Parse(Host.Setting("GAME_SEED", "1"), CultureInfo.InvariantCulture),
                            Host.Setting("GAME_OFFLINE", "0") == "1",
                            Host.Setting("GAME_VIDEO_LIST_URL", null));
        string line;
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            host.Command(line);
        }
        return 0;
    }
}

/// <summary>
/// The host loop: the scene, the frames and the typed commands of the README.
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 30f;

    public static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        // An empty variable counts as unset and also gives the fallback.
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    public Host(string saveFile, int seed, bool offline, string videoListUrl)
    {
        // The engine is reset before the scene is built, and one frame then runs so the built
        // objects get a first frame before any command arrives.
        EngineHost.Reset(saveFile, seed, offline);
        GameScene.Build(videoListUrl);
        Frames(1);
    }

    public void Frames(int count)
    {
        // Checked before every frame, so no frame runs after a quit, even in the middle of a wait.
        for (int i = 0; i < count && !EngineHost.quitRequested; ++i)
        {
            EngineHost.RunFrame(FrameTime);
        }
    }

    public void Wait(float seconds)
    {
        // For example, 0.5 s / (1/30 s) = 15 frames, while 0.01 s rounds to 0 frames and runs
        // none.
        Frames(Mathf.RoundToInt(seconds / FrameTime));
    }

    public void Command(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are ignored.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        // The split makes at most two parts, so "call Foo.Bar some text" gives "call" and "Foo.Bar
        // some text", and an argument with spaces reaches Call whole.
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "call":
                Call(rest);
                Wait(0.5f);
                break;
            case "key":
                // The key name is matched ignoring case; the key is set, one frame runs with it,
                // then the usual half second.
                EngineHost.SetInput(null, new[] { (KeyCode)Enum.Parse(typeof(KeyCode), rest, true) });
                Frames(1);
                Wait(0.5f);
                break;
            case "touch":
                // Expects "x y" in screen pixels with a dot as the decimal mark.
                string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                Wait(0.5f);
                break;
            case "swipe":
                Swipe(rest);
                Wait(0.5f);
                break;
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "show":
                foreach (string shown in Show(rest))
                {
                    Console.WriteLine(shown);
                }
                break;
            case "app-pause":
            case "app-resume":
                // One case serves both words; "app-pause" gives true and "app-resume" gives false.
                EngineHost.ApplicationPause(words[0] == "app-pause");
                Frames(1);
                break;
            case "quit":
                EngineHost.quitRequested = true;
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// What a button or an animation event does: calls the public method on the n-th (from 1)
    /// active instance of the component.
    /// </summary>
    public void Call(string target)
    {
        // The target has the form "Component[#n].Method [argument]": "Button#2.Press 3" gives
        // component Button, index 2, method Press and argument "3".
        string[] parts = target.Split(new[] { ' ' }, 2);
        string argument = parts.Length > 1 ? parts[1].Trim() : null;
        int dot = parts[0].LastIndexOf('.');
        string componentName = parts[0].Substring(0, dot);
        string methodName = parts[0].Substring(dot + 1);
        int index = 1;
        int hash = componentName.IndexOf('#');
        if (hash >= 0)
        {
            index = int.Parse(componentName.Substring(hash + 1), CultureInfo.InvariantCulture);
            componentName = componentName.Substring(0, hash);
        }
        // Matched on the short type name in ActiveComponents order, so #n counts active instances
        // in that order; only the GameObject's activity is checked, not whether a Behaviour is
        // enabled.
        var found = ActiveComponents().Where(c => c.GetType().Name == componentName).ToList();
        if (found.Count < index)
        {
            Console.WriteLine("call: no active " + componentName + (index > 1 ? " #" + index : ""));
            return;
        }
        Component component = found[index - 1];
        // With no argument only parameterless methods qualify, with one only single-parameter
        // ones; among overloads the first that reflection returns is used.
        var methods = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1)).ToList();
        if (methods.Count == 0)
        {
            Console.WriteLine("call: " + componentName + " has no public " + methodName + (argument == null ? "()" : "(arg)"));
            return;
        }
        MethodInfo method = methods[0];
        object[] values = null;
        if (argument != null)
        {
            Type type = method.GetParameters()[0].ParameterType;
            // Enum arguments parse ignoring case; others go through Convert.ChangeType, so "3"
            // becomes the int 3 for an int parameter and a string parameter gets the text
            // unchanged.
            values = new[] { type.IsEnum ? Enum.Parse(type, argument, true) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
        }
        try
        {
            // An exception thrown inside the called method is printed and the host goes on.
            method.Invoke(component, values);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine("call: " + e.InnerException);
        }
    }

    public void Tap(float x, float y)
    {
        var position = new Vector2(x, y);
        // A tap is a Began frame followed by an Ended frame at the same point, always with finger
        // 0.
        EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Began } }, null);
        Frames(1);
        EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } }, null);
        Frames(1);
    }

    /// <summary>
    /// A finger dragged 200 pixels from the middle of the screen, over four frames.
    /// </summary>
    public void Swipe(string direction)
    {
        Vector2 step;
        switch (direction)
        {
            case "left": step = new Vector2(-50f, 0f); break;
            case "right": step = new Vector2(50f, 0f); break;
            case "up": step = new Vector2(0f, 50f); break;
            case "down": step = new Vector2(0f, -50f); break;
            default: Console.WriteLine("swipe: left, right, up or down"); return;
        }
        // Starting at the screen middle, four steps of 50 pixels make 200: a left swipe on a
        // 1080-pixel-wide screen ends at x = 340. It takes six frames: Began, four Moved, Ended.
        var position = new Vector2(Screen.width / 2f, Screen.height / 2f);
        EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Began } }, null);
        Frames(1);
        for (int i = 0; i < 4; ++i)
        {
            position += step;
            EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Moved } }, null);
            Frames(1);
        }
        EngineHost.SetInput(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } }, null);
        Frames(1);
    }

    /// <summary>
    /// Each active Text under the GameObjects of that name (all when none): its path and its text.
    /// </summary>
    public List<string> Show(string name)
    {
        var lines = new List<string>();
        foreach (var text in ActiveComponents().OfType<Text>())
        {
            string path = Path(text.transform);
            // With slashes added on both sides only whole names match: "Menu" finds
            // "Canvas/Menu/Title" but not "Canvas/MainMenu/Title", and "Menu/Title" matches a run
            // of two names.
            if (string.IsNullOrEmpty(name) || ("/" + path + "/").Contains("/" + name + "/"))
            {
                lines.Add(path + ": " + text.text);
            }
        }
        return lines;
    }

    public static IEnumerable<Component> ActiveComponents()
    {
        // Inactive roots are skipped whole; inside a root, null entries and components on inactive
        // objects are left out.
        foreach (var root in EngineHost.SceneRoots())
        {
            if (!root.activeInHierarchy)
            {
                continue;
            }
            foreach (var component in root.GetComponentsInChildren<Component>(false))
            {
                if (component != null && component.gameObject.activeInHierarchy)
                {
                    yield return component;
                }
            }
        }
    }

    static string Path(Transform transform)
    {
        // Built from the root down, for example "Canvas/Menu/Title".
        return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
    }
}
