/*
 * Drives the game without a player: the constructor resets the game's statics, starts the engine
 * loop and loads the boot scene, and Execute turns each text command into a wait, a printout or a
 * UI action. UI actions find their target either by an object path, built the same way by Show and
 * ButtonAt, or by a Type.member spec resolved through Find, Target and Member. Print keeps every
 * line in Lines and echoes it to the writer, and the engine's output is routed through it. Failing
 * commands are logged rather than thrown, so one bad line does not end the session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stands where the Unity player stands: starts the game at the boot scene, runs frames and takes
/// the player's touches as typed commands (see README).
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 30f;

    public readonly List<string> Lines = new List<string>();
    readonly TextWriter output;

    public Host(string parseDataFile, string persistentDataPath, TextWriter output, float latitude = 51.5007f, float longitude = -0.1246f)
    {
        this.output = output;
        // Statics go back first, so a second Host in the same process starts from the snapshot
        // taken by the first, before the engine and scenes are set up again.
        ResetStatics(typeof(GameBoss).Assembly);
        EngineLoop.Reset();
        EngineLoop.Output = Print;
        ParseServer.Start(parseDataFile);
        Application.persistentDataPath = persistentDataPath;
        Input.location.SetPosition(latitude, longitude);
        // Scenes must be registered before boot is loaded, since boot's builder is one of them.
        Scenes.Register();
        SceneManager.LoadScene("boot");
    }

    static Dictionary<FieldInfo, object> firstValues;

    /// <summary>A fresh start of the player: the scripts' statics go back to their first values.</summary>
    static void ResetStatics(Assembly game)
    {
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            // Generic type definitions are skipped because their statics cannot be read without
            // type arguments; const and readonly fields are left out.
            foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = Copy(f.GetValue(null));
        }
        foreach (KeyValuePair<FieldInfo, object> first in firstValues) first.Key.SetValue(null, Copy(first.Value));
    }

    static object Copy(object value)
    {
        // Non-array collections are copied through a constructor that takes a collection, as
        // List<T> and Dictionary<TKey,TValue> have, so changes to a restored collection never
        // reach the snapshot; everything else, arrays included, is kept as is.
        return value is System.Collections.ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType(), value) : value;
    }

    public void Print(string line)
    {
        Lines.Add(line);
        output.WriteLine(line);
    }

    public void Frame(float deltaTime) { EngineLoop.Frame(deltaTime); }

    /// <summary>Lets that much game time pass, a frame at a time.</summary>
    public void Wait(float seconds)
    {
        // A partial frame rounds up: wait 0.05 runs frames at t = 0 and 0.033, 0.067 s in all;
        // wait 0 runs none.
        for (float t = 0; t < seconds; t += FrameTime) Frame(FrameTime);
    }

    /// <summary>Runs one command line; false for quit.</summary>
    public bool Execute(string line)
    {
        Print("> " + line);
        // At most two pieces, the command word and everything after it, so arguments may hold
        // spaces, as type needs.
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
                case "": break;
                case "quit": return false;
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "show": EngineLoop.RunOnMain(Show); break;
                case "press": EngineLoop.RunOnMain(() => Press(rest)); break;
                case "type": EngineLoop.RunOnMain(() => TypeText(rest)); break;
                case "choose": EngineLoop.RunOnMain(() => Choose(rest)); break;
                // One frame runs after the touch is set, so the game gets a frame to handle it
                // before the next command.
                case "tap": EngineLoop.RunOnMain(() => Tap(rest)); Frame(FrameTime); break;
                case "gps": Gps(rest); break;
                default: Print("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Methods called by reflection, in Press and in wired button listeners, throw
            // TargetInvocationException; the inner exception is the one logged.
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            EngineLoop.LogException(inner);
        }
        return true;
    }

    /// <summary>Each active Text, button, input field, dropdown, toggle and slider of the loaded scenes, and the world objects on the map.</summary>
    void Show()
    {
        foreach (GameObject root in EngineLoop.SceneObjects().Where(go => go.transform.parent == null))
            Show(root, root.name);
    }

    void Show(GameObject go, string path)
    {
        // activeSelf is checked, so an inactive object hides its whole subtree.
        if (!go.activeSelf) return;
        // World objects print as one line with their position and are not walked further; not seen
        // means none of their MeshRenderers is enabled.
        if (go.tag == "mob" || go.tag == "npc" || go.tag == "treasure" || go.tag == "town")
        {
            bool seen = go.GetComponentsInChildren<MeshRenderer>().Any(r => r.enabled);
            Print("[" + go.tag + "] " + go.name + " at " + go.transform.position + (seen ? "" : " (not seen)"));
            return;
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text text) Print(path + ": " + text.text);
            else if (c is Button) Print("[button] " + path);
            else if (c is InputField input) Print("[input] " + path + ": " + input.text);
            else if (c is Dropdown dropdown) Print("[dropdown] " + path + ": " + string.Join(" | ", dropdown.options.Select((o, i) => (i == dropdown.value ? "*" : "") + o.text)));
            else if (c is Toggle toggle) Print("[toggle] " + path + ": " + (toggle.isOn ? "on" : "off"));
            else if (c is Slider slider) Print("[slider] " + path + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            // Child paths use Step, the same form ButtonAt rebuilds, so a printed button path can
            // be passed to press.
            Show(child, path + "/" + Step(child));
        }
    }

    /// <summary>A child's name in a path; among siblings of one name, numbered from 1 (name#2).</summary>
    static string Step(GameObject child)
    {
        Transform parent = child.transform.parent;
        if (parent == null) return child.name;
        List<Transform> same = Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.name == child.name).ToList();
        // Three siblings named label become label#1, label#2 and label#3; a name used once has no
        // suffix, and roots are never numbered.
        return same.Count > 1 ? child.name + "#" + (same.IndexOf(child.transform) + 1) : child.name;
    }

    /// <summary>The active Button at that object path, as show prints it.</summary>
    static Button ButtonAt(string path)
    {
        foreach (GameObject go in EngineLoop.SceneObjects().Where(g => g.activeInHierarchy && g.GetComponent<Button>() != null))
        {
            string full = Step(go);
            // The path is rebuilt from the button up through each ancestor, ending in the root's
            // plain name; the first active button that matches wins.
            for (Transform t = go.transform.parent; t != null; t = t.parent) full = Step(t.gameObject) + "/" + full;
            if (full == path) return go.GetComponent<Button>();
        }
        throw new ArgumentException("no active button " + path);
    }

    /// <summary>The active component whose type has that name.</summary>
    public static Component Find(string typeName)
    {
        Component found = EngineLoop.SceneObjects().Where(go => go.activeInHierarchy)
            .SelectMany(go => go.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled));
        if (found == null) throw new ArgumentException("no active " + typeName);
        return found;
    }

    static Component Target(string spec, out string member)
    {
        // Splits at the first dot: ExpMainMenu.closeButton gives type ExpMainMenu and member
        // closeButton.
        int dot = spec.IndexOf('.');
        if (dot < 0) throw new ArgumentException("expected <Type>.<member>: " + spec);
        member = spec.Substring(dot + 1);
        return Find(spec.Substring(0, dot));
    }

    static object Member(Component c, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo f = c.GetType().GetField(name, flags);
        if (f != null) return f.GetValue(c);
        PropertyInfo p = c.GetType().GetProperty(name, flags);
        if (p != null) return p.GetValue(c);
        throw new ArgumentException(c.GetType().Name + " has no " + name);
    }

    /// <summary>
    /// Calls a public method, as a button's OnClick does (the argument as the inspector passes
    /// it), or clicks the Button held in a field of that name.
    /// </summary>
    void Press(string spec)
    {
        if (spec.Contains("/"))
        {
            ButtonAt(spec).onClick.Invoke();
            return;
        }
        string[] parts = spec.Split(new[] { ' ' }, 2);
        Component c = Target(parts[0], out string member);
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == member);
        if (m == null)
        {
            // A member holding a GameObject, as the filled ...Button fields do, is not a Button
            // here and throws; such buttons are pressed by path.
            Button button = Member(c, member) as Button;
            if (button == null || !button.gameObject.activeInHierarchy) throw new ArgumentException(member + " is not an active button");
            button.onClick.Invoke();
            return;
        }
        ParameterInfo[] ps = m.GetParameters();
        // Only the first parameter gets a value, converted from the text after the spec with the
        // invariant culture: ExpMainMenu.SetSFXVolume 0.5 passes 0.5 as that parameter's type.
        object[] args = ps.Length == 0 ? new object[0]
            : new[] { Convert.ChangeType(parts.Length > 1 ? parts[1] : string.Empty, ps[0].ParameterType, CultureInfo.InvariantCulture) };
        m.Invoke(c, args);
    }

    /// <summary>Picks the Dropdown option with that text, or turns on the toggle of that name in the ToggleGroup.</summary>
    void Choose(string spec)
    {
        string[] parts = spec.Split(new[] { ' ' }, 2);
        Component c = Target(parts[0], out string member);
        string text = parts.Length > 1 ? parts[1] : string.Empty;
        object held = Member(c, member);
        Dropdown dropdown = held as Dropdown ?? (held as GameObject)?.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            int index = dropdown.options.FindIndex(o => o.text == text);
            if (index < 0) throw new ArgumentException("no option " + text);
            dropdown.value = index;
            return;
        }
        if (held is Toggle single)
        {
            single.isOn = text == "on";
            return;
        }
        if (held is Slider slider)
        {
            slider.value = float.Parse(text, CultureInfo.InvariantCulture);
            return;
        }
        ToggleGroup group = held as ToggleGroup ?? (held as GameObject)?.GetComponent<ToggleGroup>();
        // Only toggles that belong to this group and carry that name qualify, e.g.
        // CharacterCreation.genderSelection Female picks the Female toggle made in the creation
        // scene.
        Toggle toggle = group?.GetComponentsInChildren<Toggle>().FirstOrDefault(t => t.group == group && t.name == text);
        if (toggle == null) throw new ArgumentException("no toggle " + text);
        toggle.isOn = true;
    }

    /// <summary>Touches the world object of that name where the camera shows it.</summary>
    void Tap(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null) throw new ArgumentException("no object " + name);
        Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
        // The touch replaces whatever Input.touches held: one touch in its Began phase at the
        // object's screen point.
        Input.touches = new[] { new Touch { position = new Vector2(screen.x, screen.y), phase = TouchPhase.Began } };
    }

    void Gps(string spec)
    {
        string[] parts = spec.Split(' ');
        Input.location.SetPosition(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    void TypeText(string spec)
    {
        string[] parts = spec.Split(new[] { ' ' }, 2);
        // The member must hold an InputField, whose text becomes everything after the spec, or
        // empty when nothing follows.
        Component c = Target(parts[0], out string member);
        ((InputField)Member(c, member)).text = parts.Length > 1 ? parts[1] : string.Empty;
    }
}
