// The host: does for the game's scripts what Unity does (scenes, prefabs, frames, input) and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every command goes through Run, which splits the line into words, applies the command to the
/// scene and then runs a frame; a CommandException becomes one "error:" line and input goes on,
/// while any other exception propagates to the caller.
/// </summary>
public static class Host
{
    // A command the host can't apply (unknown command, path, key or value): reported, and the input goes on.
    class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The object that last received pointer-enter through Hover, kept so the next hover can send
    /// it pointer-exit; Start clears it.
    /// </summary>
    static GameObject hovered;

    /// <summary>
    /// Set only by the quit command; Main stops reading input once it is true.
    /// </summary>
    public static bool HasQuit { get; private set; }

    // Resets the engine, registers the prefabs and scenes, loads "Login" and runs one frame.
    public static void Start()
    {
        // The engine is reset before the statics and registrations so that a second Start in the
        // same process begins from an empty world, not from the last run's objects.
        EngineStandIn.Reset();
        ResetGameStatics();
        hovered = null;
        HasQuit = false;
        Prefabs.Register();
        Scenes.Register();
        SceneManager.LoadScene("Login");
        EngineStandIn.Frame();
    }

    // A new start of the program: the game's static fields (GUIMaster.isPaused, PlayerController.skinColorIndex,
    // the Instance singletons...) go back to their initial values, as a fresh process (Unity's domain reload) has them.
    static void ResetGameStatics()
    {
        // Every type in the game scripts' assembly is visited, not only the ones named in the
        // comment above.
        foreach (Type type in typeof(PlayerController).Assembly.GetTypes())
        {
            // Open generic types are skipped because their static fields cannot be read or set
            // without type arguments.
            if (type.IsGenericTypeDefinition)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly fields are left alone; every other static field goes to
                // its default (0, false or null) first, so a field with no initializer ends up at
                // that default.
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            // Running the type initializer again after the clearing restores fields that have
            // initializers, e.g. a field declared with "= 1" is 0 after the loop and 1 after this
            // call.
            if (type.TypeInitializer != null)
            {
                type.TypeInitializer.Invoke(null, null);
            }
        }
    }

    public static void Main(string[] args)
    {
        Start();
        string line;
        // Lines are handled one at a time, and output is flushed after each so a driving process
        // sees each reply before it sends the next line.
        while (!HasQuit && (line = Console.In.ReadLine()) != null)
        {
            Console.Out.Write(Run(line));
            Console.Out.Flush();
        }
        // When input ends without a quit command, the engine is still quit once; the quit command
        // has already done so, which is why this is skipped after it.
        if (!HasQuit)
        {
            EngineStandIn.Quit();
        }
    }

    // Applies one command, runs one frame (wait: its frames; quit: none) and returns what the command printed.
    public static string Run(string commandLine)
    {
        StringBuilder output = new StringBuilder();
        List<string> words = Split(commandLine);
        // Blank lines and lines starting with '#' print nothing and run no frame.
        if (words.Count == 0 || words[0].StartsWith("#"))
        {
            return string.Empty;
        }
        try
        {
            // Only the command word is lowercased; paths, keys and values keep their case.
            Apply(words[0].ToLowerInvariant(), words, output);
        }
        catch (CommandException e)
        {
            output.AppendLine("error: " + e.Message);
        }
        return output.ToString();
    }

    static void Apply(string command, List<string> words, StringBuilder output)
    {
        switch (command)
        {
            case "text":
                // The field path is a single word, and everything after it, spaces included,
                // becomes the text; "text Path" with nothing after it sets an empty string.
                InputField field = Find<InputField>(Word(words, 1));
                field.text = string.Join(" ", words.GetRange(2, words.Count - 2));
                // Setting text alone does not fire end-edit listeners, so they are invoked here as
                // they would be when the user leaves the field.
                field.onEndEdit.Invoke(field.text);
                break;
            case "click":
                // Rest lets the path contain spaces, unlike the single-word paths of text, toggle,
                // slider, dropdown and drag.
                Click(Path(Rest(words, 1)));
                break;
            case "toggle":
                Find<Toggle>(Word(words, 1)).isOn = OnOff(Word(words, 2));
                break;
            case "slider":
                Find<Slider>(Word(words, 1)).value = Number(Word(words, 2));
                break;
            case "dropdown":
                // The number is truncated toward zero, so "2.9" selects option 2.
                Find<Dropdown>(Word(words, 1)).value = (int)Number(Word(words, 2));
                break;
            case "key":
                EngineStandIn.Tap(Key(Word(words, 1)));
                break;
            case "hold":
                EngineStandIn.SetKey(Key(Word(words, 1)), true);
                break;
            case "release":
                EngineStandIn.SetKey(Key(Word(words, 1)), false);
                break;
            case "mouse":
                EngineStandIn.MoveMouse(Number(Word(words, 1)), Number(Word(words, 2)));
                break;
            case "drag":
                Drag(Path(Word(words, 1)), Path(Word(words, 2)));
                break;
            case "hover":
                // With no path, target is null, so the hovered object gets pointer-exit and
                // nothing is hovered afterwards.
                Hover(words.Count > 1 ? Path(Rest(words, 1)) : null);
                break;
            case "wait":
                EngineStandIn.RunSeconds(Number(Word(words, 1)));
                // RunSeconds runs its own frames, so this returns before the frame at the end of
                // the method.
                return;
            case "focus":
                EngineStandIn.SetFocus(OnOff(Word(words, 1)));
                break;
            case "pause":
                EngineStandIn.SetPause(OnOff(Word(words, 1)));
                break;
            case "room":
                // The two counts are parsed as floats and truncated, like dropdown's value.
                PhotonServerStandIn.AddRoom(Word(words, 1), (int)Number(Word(words, 2)), (int)Number(Word(words, 3)));
                break;
            case "player":
                // In the game, the new player's own NetworkMaster spawns their player, which reaches this client.
                PhotonServerStandIn.JoinPlayer(Rest(words, 1));
                if (NetworkMaster.Instance != null)
                {
                    // The player is placed at the first spawn point only, under the name given in
                    // the command.
                    PhotonServerStandIn.Instantiate(Rest(words, 1), NetworkMaster.Instance.playerPrefab.name, NetworkMaster.Instance.playerSpawnpoints[0].position, Quaternion.identity);
                }
                break;
            case "disconnect":
                PhotonNetwork.Disconnect();
                break;
            case "show":
                string path = words.Count > 1 ? Rest(words, 1) : null;
                // The path is checked before the frame, so an unknown path fails without advancing
                // the game.
                if (path != null)
                {
                    Path(path);
                }
                EngineStandIn.Frame();
                // Show resolves the path again after the frame, so it prints the state that frame
                // produced.
                Show(path, output);
                return;
            case "quit":
                HasQuit = true;
                EngineStandIn.Quit();
                return;
            default:
                throw new CommandException("unknown command '" + words[0] + "' (text, click, toggle, slider, dropdown, key, hold, release, " +
                    "mouse, drag, hover, wait, focus, pause, room, player, disconnect, show, quit)");
        }
        // Every command that reaches here gets exactly one frame, so its effects show before the
        // next command is read.
        EngineStandIn.Frame();
    }

    // ---- Pointer events, sent as Unity's EventSystem does ----

    static PointerEventData Pointer(GameObject over)
    {
        // The pointer sits at the object's world position, and the press button is always the left
        // one.
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.button = PointerEventData.InputButton.Left;
        data.position = over.transform.position;
        data.pointerEnter = over;
        return data;
    }

    static void Click(GameObject target)
    {
        PointerEventData data = Pointer(target);
        data.pointerPress = target;
        data.clickCount = 1;
        // ExecuteEvents reports false when the object has no click handler, which becomes an error
        // naming the full path and whether the object is inactive.
        if (!Execute(target, data, ExecuteEvents.pointerClickHandler))
        {
            throw new CommandException(Name(target) + " takes no clicks" + (target.activeInHierarchy ? "" : " (inactive)"));
        }
    }

    // Scripts' exceptions in pointer handlers are logged and the frame goes on, as in Unity.
    static bool Execute<T>(GameObject target, PointerEventData data, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        try
        {
            return ExecuteEvents.Execute(target, data, handler);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // Returning true makes a throwing handler count as handled, so a script's exception
            // never turns into a "takes no clicks" or "can't be dragged" error.
            return true;
        }
    }

    // Begin drag on FROM, drag over TO, drop on TO or its nearest parent that takes drops, end drag on FROM.
    static void Drag(GameObject from, GameObject to)
    {
        // One event data object is shared by all four drag events: it hovers TO while pointerDrag
        // and pressPosition refer to FROM.
        PointerEventData data = Pointer(to);
        data.pointerDrag = from;
        data.pressPosition = from.transform.position;
        data.dragging = true;
        // If FROM has no begin-drag handler the drag stops here and no drag, drop or end-drag
        // events are sent.
        if (!Execute(from, data, ExecuteEvents.beginDragHandler))
        {
            throw new CommandException(Name(from) + " can't be dragged" + (from.activeInHierarchy ? "" : " (inactive)"));
        }
        Execute(from, data, ExecuteEvents.dragHandler);
        // GetEventHandler walks up from TO, so dropping on a slot's child lands on the slot if the
        // child takes no drops; if nothing up the chain does, the drop is skipped but end-drag
        // still follows.
        GameObject target = ExecuteEvents.GetEventHandler<IDropHandler>(to);
        if (target != null)
        {
            Execute(target, data, ExecuteEvents.dropHandler);
        }
        Execute(from, data, ExecuteEvents.endDragHandler);
        data.dragging = false;
    }

    static void Hover(GameObject target)
    {
        // Exit and enter are sent only on a change, so hovering the same object twice sends
        // nothing the second time.
        if (hovered != null && hovered != target)
        {
            Execute(hovered, Pointer(hovered), ExecuteEvents.pointerExitHandler);
        }
        if (target != null && target != hovered)
        {
            Execute(target, Pointer(target), ExecuteEvents.pointerEnterHandler);
        }
        hovered = target;
        // Setting hoveredGameObject lets scripts that read the EventSystem's hovered object see
        // the same target.
        EventSystem.current.hoveredGameObject = target;
    }

    // ---- Paths: '/'-separated names from an active root; a number picks a child by index ----

    static GameObject Path(string path)
    {
        // The first name must match a root that is active itself; the first such root in Roots
        // order wins.
        string[] names = path.Split('/');
        GameObject current = null;
        foreach (GameObject root in EngineStandIn.Roots())
        {
            if (root.activeSelf && root.name == names[0])
            {
                current = root;
                break;
            }
        }
        if (current == null)
        {
            throw new CommandException("no active root object '" + names[0] + "'");
        }
        for (int i = 1; i < names.Length; i++)
        {
            Transform child = Child(current.transform, names[i]);
            if (child == null)
            {
                // The message names the part of the path already resolved, e.g. "Canvas/Menu has
                // no child 'Save'".
                throw new CommandException(string.Join("/", names, 0, i) + " has no child '" + names[i] + "'");
            }
            current = child.gameObject;
        }
        return current;
    }

    static Transform Child(Transform parent, string name)
    {
        int index;
        // A name made only of digits is always taken as an index, so a child actually named "2"
        // can only be reached by its position; an index out of range gives null.
        if (int.TryParse(name, out index))
        {
            return index >= 0 && index < parent.childCount ? parent.GetChild(index) : null;
        }
        Transform found = null;
        foreach (Transform child in parent)
        {
            // Among children with the same name, the first is kept unless a later one is active
            // while the kept one is not; e.g. inactive A, active A, active A resolves to the
            // second.
            if (child.name == name && (found == null || (!found.gameObject.activeSelf && child.gameObject.activeSelf)))
            {
                found = child;
            }
        }
        return found;
    }

    static T Find<T>(string path) where T : Component
    {
        GameObject go = Path(path);
        T component = go.GetComponent<T>();
        if (component == null)
        {
            throw new CommandException(path + " has no " + typeof(T).Name);
        }
        return component;
    }

    static string Name(GameObject go)
    {
        string name = go.name;
        // Walks up the parents to build the full path, e.g. "Canvas/Panel/OkButton", used in click
        // and drag errors.
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            name = t.name + "/" + name;
        }
        return name;
    }

    // ---- show: the active hierarchy with what the screen shows ----

    static void Show(string path, StringBuilder output)
    {
        if (path != null)
        {
            // With a path, its subtree is printed even if the object is inactive in the hierarchy;
            // it is then marked "(inactive)".
            Show(Path(path), 0, output);
            return;
        }
        foreach (GameObject root in EngineStandIn.Roots())
        {
            if (root.activeSelf)
            {
                Show(root, 0, output);
            }
        }
    }

    static void Show(GameObject go, int depth, StringBuilder output)
    {
        output.Append(' ', depth * 2).Append(go.name).Append(Describe(go));
        output.AppendLine(go.activeInHierarchy ? "" : " (inactive)");
        foreach (Transform child in go.transform)
        {
            // Children that are inactive themselves are left out along with their whole subtree.
            if (child.gameObject.activeSelf)
            {
                Show(child.gameObject, depth + 1, output);
            }
        }
    }

    static string Describe(GameObject go)
    {
        StringBuilder s = new StringBuilder();
        Text text = go.GetComponent<Text>();
        if (text != null)
        {
            s.Append(" text=").Append(Quote(text.text)).Append(text.enabled ? "" : " (off)");
        }
        InputField field = go.GetComponent<InputField>();
        if (field != null)
        {
            s.Append(" field=").Append(Quote(field.text));
        }
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
        {
            s.Append(" toggle=").Append(toggle.isOn ? "on" : "off");
        }
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            s.Append(" slider=").Append(Format(slider.value));
        }
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            s.Append(" dropdown=").Append(dropdown.value);
            // The option text is added only when the selected index has an option, so an
            // out-of-range value prints the number alone.
            if (dropdown.value < dropdown.options.Count)
            {
                s.Append(" (").Append(dropdown.options[dropdown.value].text).Append(")");
            }
        }
        Image image = go.GetComponent<Image>();
        // A disabled image prints only "image=off", and its color and sprite are not shown.
        if (image != null && !image.enabled)
        {
            s.Append(" image=off");
        }
        else if (image != null)
        {
            Color c = image.color;
            // Color is printed only when it differs from opaque white, e.g. a red tint prints
            // "color=(1, 0, 0, 1)".
            if (c.r != 1 || c.g != 1 || c.b != 1 || c.a != 1)
            {
                s.Append(" color=(").Append(Format(c.r)).Append(", ").Append(Format(c.g)).Append(", ").Append(Format(c.b)).Append(", ").Append(Format(c.a)).Append(")");
            }
            if (image.sprite != null)
            {
                s.Append(" sprite=").Append(image.sprite.name);
            }
        }
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial != null)
        {
            Vector2 offset = renderer.sharedMaterial.mainTextureOffset;
            s.Append(" material=").Append(Quote(renderer.sharedMaterial.name));
            // The texture offset is printed only when it is non-zero.
            s.Append(offset == Vector2.zero ? "" : " offset=(" + Format(offset.x) + ", " + Format(offset.y) + ")");
        }
        // Position is shown only for objects with a Rigidbody, in world coordinates.
        if (go.GetComponent<Rigidbody>() != null)
        {
            Vector3 p = go.transform.position;
            s.Append(" pos=(").Append(Format(p.x)).Append(", ").Append(Format(p.y)).Append(", ").Append(Format(p.z)).Append(")");
        }
        return s.ToString();
    }

    static string Quote(string text)
    {
        // Carriage returns are dropped and newlines written as "\n" so each object stays on one
        // output line; null text prints as "".
        return "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }

    static string Format(float value)
    {
        // At most two decimals with trailing zeros dropped and a '.' separator in any locale, e.g.
        // 0.456 prints "0.46" and 2.0 prints "2".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    // ---- Words of a command line, split on spaces ----

    static List<string> Split(string line)
    {
        // A null separator array splits on any whitespace, tabs included, and empty entries are
        // removed, so runs of spaces count as one.
        return new List<string>((line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
    }

    static string Word(List<string> words, int index)
    {
        if (index >= words.Count)
        {
            // The message uses the command word as typed, before lowercasing.
            throw new CommandException("'" + words[0] + "' needs more arguments");
        }
        return words[index];
    }

    // The words from index on, joined by spaces (a path with spaces, e.g. "show My Player").
    static string Rest(List<string> words, int index)
    {
        // Called only for its check that at least one word exists from index on; its result is not
        // needed.
        Word(words, index);
        return string.Join(" ", words.GetRange(index, words.Count - index));
    }

    static float Number(string word)
    {
        float value;
        // The invariant culture makes "1.5" parse the same in every locale; NumberStyles.Float
        // also accepts a sign and an exponent such as "1e2".
        if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            throw new CommandException("'" + word + "' is not a number");
        }
        return value;
    }

    static bool OnOff(string word)
    {
        // Only lowercase "on" and "off" are accepted.
        if (word != "on" && word != "off")
        {
            throw new CommandException("'" + word + "' is not on or off");
        }
        return word == "on";
    }

    // A KeyCode name, case-insensitive (E, Space, LeftShift, Mouse0, Escape...); a digit means Alpha0..9.
    static KeyCode Key(string word)
    {
        KeyCode key;
        // A single digit becomes its Alpha key, e.g. "5" becomes Alpha5.
        string name = word.Length == 1 && char.IsDigit(word[0]) ? "Alpha" + word : word;
        // Names starting with a digit are refused because Enum.TryParse would accept a numeric
        // string as a raw value; IsDefined refuses values that are no KeyCode member, such as
        // combined comma lists.
        if (char.IsDigit(name[0]) || !Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
        {
            throw new CommandException("unknown key '" + word + "'");
        }
        return key;
    }
}
