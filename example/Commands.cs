// Typed commands: the player's keyboard, mouse and touches; after each, what changed on the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Runs one typed command at a time against the simulated input in Host, then reports what the
/// command changed on the screen. All state is static: output holds only the current command's
/// lines, while level and sceneMark persist between commands so that each scene load is announced
/// once.
/// </summary>
public static class Commands
{
    // when set, every line is also written there as it happens
    public static TextWriter Out;

    /// <summary>
    /// Printed for an empty click, for an unknown command word, and for a call or set target that
    /// has no dot.
    /// </summary>
    const string Usage = "Commands: frames N | click LABEL | call Component.Method [args] | set Component.field value | type OBJECT text | key KEYCODE | "
        + "mouse X Y | down | up | tap X Y | tap OBJECT | drag X1 Y1 X2 Y2 | right DX | scroll D | touch X Y [X2 Y2] | touch none | mobile on|off | where OBJECT | show | quit";
    /// <summary>
    /// Lines of the command being run. Run replaces it at the start of each command and returns its
    /// text at the end.
    /// </summary>
    static StringBuilder output = new StringBuilder();
    /// <summary>
    /// Name of the scene last announced. It starts empty, so the first check always announces a
    /// scene.
    /// </summary>
    static string level = "";
    /// <summary>
    /// The first object of the scene when that scene was announced. A different mark after a
    /// command means a scene was loaded, even one with the same name.
    /// </summary>
    static GameObject sceneMark;

    /// <summary>
    /// Every report line passes through here, including host output while Run has Host.Output
    /// pointed at this method.
    /// </summary>
    static void Say(string line)
    {
        output.AppendLine(line);
        if (Out != null) Out.WriteLine(line);
    }

    /// <summary>
    /// Returns every line one command produced. Before executing, it records what it will compare
    /// afterwards: the last sound, the GUI labels, the visible panels and texts, the scene mark and
    /// each camera's line. A failing command becomes one "Error:" line, so the comparison still
    /// runs. Host.Output is restored in the finally block even if reporting throws.
    /// </summary>
    public static string Run(string line)
    {
        output = new StringBuilder();
        Action<string> previous = Host.Output;
        Host.Output = Say;
        try
        {
            // Announces any scene change since the last command before the snapshot is taken, so
            // the mark compared below is current.
            CheckLevel();
            // The last sound is cleared so that only a sound played by this command is reported.
            // If none plays, the old one is put back so show can still print it.
            string sound = Host.LastSound;
            Host.LastSound = null;
            // Copied into a new list, so the later comparison sees the labels as they were before
            // the command.
            List<string> labels = new List<string>(Host.GuiLabels);
            HashSet<GameObject> panels;
            Dictionary<Text, string> texts;
            Snapshot(out panels, out texts);
            GameObject startMark = sceneMark;
            // Only cameras present both before and after are compared by this line; a camera the
            // command creates is not reported.
            Dictionary<Camera, string> cameras = Object.FindObjectsOfType<Camera>().ToDictionary(c => c, CameraLine);
            try
            {
                Execute(line.Trim());
            }
            catch (Exception e)
            {
                // Methods run through reflection by call and set wrap their exceptions; unwrapping
                // reports the real exception type and message.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                // The location is the first stack line containing " in " or " at "; with no stack
                // trace it is empty.
                string at = (e.StackTrace ?? "").Split('\n').FirstOrDefault(s => s.Contains(" in ") || s.Contains(" at ")) ?? "";
                Say("Error: " + e.GetType().Name + ": " + e.Message + " " + at.Trim());
            }
            // True when CheckLevel moved the mark during the command. Changes then leaves out the
            // panels destroyed with the old scene.
            Changes(panels, texts, startMark != sceneMark);
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
            {
                string was;
                if (cameras.TryGetValue(c, out was) && was != CameraLine(c)) Say(CameraLine(c));
            }
            // SequenceEqual catches a change in content or in order. The whole new list is then
            // printed, each label kept on one line by Flat.
            if (!labels.SequenceEqual(Host.GuiLabels)) Say("GUI: " + string.Join(" | ", Host.GuiLabels.Select(Flat)));
            if (Host.LastSound != null) Say("Sound: " + Host.LastSound);
            else Host.LastSound = sound;
        }
        finally
        {
            Host.Output = previous;
        }
        return output.ToString();
    }

    /// <summary>
    /// Splits on spaces and drops empty entries. The first word, in any case, picks the command,
    /// and rest keeps the remainder with its inner spaces. A missing number makes w[1] or a later
    /// index throw, which Run reports as an error line.
    /// </summary>
    static void Execute(string line)
    {
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0].ToLowerInvariant())
        {
            // Without a count one frame runs; a zero or negative count runs none.
            case "frames": Step(w.Length > 1 ? int.Parse(w[1]) : 1); break;
            case "click": if (rest == "") Say(Usage); else Click(rest); break;
            case "call": Call(rest, false); break;
            case "set": Call(rest, true); break;
            case "type": TypeText(rest); break;
            case "key":
                // The key name is matched ignoring case, and an unknown name throws. The key is
                // held for exactly one frame, then one more frame runs with it released.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                Host.Keys.Add(key);
                Step();
                Host.Keys.Remove(key);
                Step();
                break;
            // Moves the pointer and runs one frame with the buttons unchanged.
            case "mouse": Mouse(F(w[1]), F(w[2])); Step(); break;
            case "down": Button(0, true); break;
            case "up": Button(0, false); break;
            // Two words after "tap" that both parse as numbers are a screen point, as in "tap 640
            // 360"; anything else is an object name. Four frames follow: one at the new position,
            // a press frame, a release frame and one more.
            case "tap":
                float x, y;
                if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) Mouse(x, y);
                else
                {
                    // tap OBJECT: where the object is on the screen
                    Vector3 p = Where(rest);
                    // Where returns a negative z when there is no such object, no camera, or the
                    // object is behind the camera; in those cases nothing is pressed.
                    if (p.z < 0) return;
                    Mouse(p.x, p.y);
                }
                Step();
                Button(0, true);
                Button(0, false);
                Step();
                break;
            case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
            // Holds the right button and moves the pointer DX along x in five equal steps, one
            // frame each, then releases it. Starting from x 640, "right 100" visits 660, 680, 700,
            // 720 and 740, and y stays where it was.
            case "right":
                Button(1, true);
                Vector3 start = Host.MousePosition;
                for (int i = 1; i <= 5; i++)
                {
                    Mouse(start.x + F(w[1]) * i / 5, start.y);
                    Step();
                }
                Button(1, false);
                break;
            // One frame runs with Host.Scroll set to D.
            case "scroll": Host.Scroll = F(w[1]); Step(); break;
            case "touch": Touch(w); break;
            case "mobile":
                // Any word but "on", in any case, turns mobile mode off.
                Host.Mobile = rest.ToLowerInvariant() == "on";
                Say("Mobile " + (Host.Mobile ? "on" : "off"));
                break;
            case "where": Where(rest); break;
            case "show": Show(); break;
            // Step stops at this flag, and the read loop in Program ends.
            case "quit": Host.QuitRequested = true; break;
            default: Say(Usage); break;
        }
    }

    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads the same everywhere; a bad number throws.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static void Mouse(float x, float y) { Host.MousePosition = new Vector3(x, y, 0); }

    /// <summary>
    /// Button 0 is the left button and 1 the right. Each press or release gets a frame of its own.
    /// </summary>
    static void Button(int button, bool down)
    {
        Host.MouseButtons[button] = down;
        Step();
    }

    /// <summary>
    /// Stops early once quit is requested. Checking the level after each frame announces a scene
    /// load when it happens, in order with the other output.
    /// </summary>
    static void Step(int frames = 1)
    {
        for (int i = 0; i < frames && !Host.QuitRequested; i++)
        {
            Host.Frame();
            CheckLevel();
        }
    }

    /// <summary>
    /// Announces a scene when its name differs from the last one announced or when the stored mark
    /// has been destroyed. The first object in Host.Objects then becomes the new mark.
    /// </summary>
    static void CheckLevel()
    {
        // a scene's first object is there until the scene is unloaded, even when it is loaded again
        if (Application.loadedLevelName == level && sceneMark != null) return;
        level = Application.loadedLevelName;
        sceneMark = Host.Objects.FirstOrDefault();
        Say("Loaded " + level);
    }

    // press at the first point, move a little past the drag threshold, then in even steps to the second, release
    static void Drag(Vector2 a, Vector2 b)
    {
        // For "drag 100 100 200 100" the length is 100. After pressing at 100 the pointer goes to
        // 112, then to 129.6, 147.2, 164.8, 182.4 and 200. With a length of 12 or less, the five
        // steps start from the first point. A long drag takes ten frames and a short one nine.
        Mouse(a.x, a.y);
        Step();
        Button(0, true);
        float length = (b - a).magnitude;
        if (length > 12)
        {
            a = a + (b - a) * (12 / length);
            Mouse(a.x, a.y);
            Step();
        }
        for (int i = 1; i <= 5; i++)
        {
            Vector2 p = a + (b - a) * (i / 5f);
            Mouse(p.x, p.y);
            Step();
        }
        Button(0, false);
        Step();
    }

    // touches are mirrored to the left mouse button and position, as Unity does on a touch screen;
    // fingers are held for a second, still frame, as no touch on a real screen is shorter
    static void Touch(string[] w)
    {
        // Each pair of numbers after the word is one finger, whose id is its place in the list; a
        // trailing odd number is ignored. Fewer than three words, as in "touch none", lifts every
        // finger. For example, "touch 100 100" followed by "touch 120 100" gives the finger a
        // delta of (20, 0) in the first frame of the second command.
        if (w.Length < 3)
        {
            // the lift frame keeps the touches with the button up; they are gone the frame after
            Host.MouseButtons[0] = false;
            Step();
            Host.Touches = new List<UnityEngine.Touch>();
            Step();
            return;
        }
        List<UnityEngine.Touch> touches = new List<UnityEngine.Touch>();
        for (int i = 1; i + 1 < w.Length; i += 2)
        {
            Vector2 p = new Vector2(F(w[i]), F(w[i + 1]));
            int id = touches.Count;
            // The delta is measured from the finger with the same index in the current touches; a
            // finger with no predecessor gets zero.
            Vector2 delta = Host.Touches.Count > id ? p - Host.Touches[id].position : Vector2.zero;
            touches.Add(new UnityEngine.Touch { position = p, deltaPosition = delta });
        }
        Host.Touches = touches;
        // The pointer follows the first finger, and the left button goes down with it.
        Mouse(touches[0].position.x, touches[0].position.y);
        Host.MouseButtons[0] = true;
        Step();
        // New touches that carry only a position, so the held frame has zero delta.
        Host.Touches = touches.Select(t => new UnityEngine.Touch { position = t.position }).ToList();
        Step();
    }

    // ---- buttons, components, texts ----
    static void Click(string label)
    {
        // Finds an enabled Button or Toggle whose object name, or the text of any Text on it or
        // below it, equals the label. It compares exactly first and then ignoring case, so an
        // exact match wins. No pointer events are sent: a toggle's isOn is flipped and reported, a
        // button's onClick is invoked, and one frame runs.
        Selectable[] all = Object.FindObjectsOfType<Selectable>().Where(s => s.enabled && (s is Button || s is Toggle)).ToArray();
        Selectable target = null;
        foreach (StringComparison c in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            target = all.FirstOrDefault(s => string.Equals(s.gameObject.name, label, c) || s.GetComponentsInChildren<Text>().Any(t => string.Equals(t.text, label, c)));
            if (target != null) break;
        }
        if (target == null)
        {
            Say("No active button or toggle '" + label + "'");
            return;
        }
        Toggle toggle = target as Toggle;
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
            Say(target.gameObject.name + (toggle.isOn ? " on" : " off"));
        }
        else ((Button)target).onClick.Invoke();
        // A button reports nothing itself; its effects show in the comparison Run makes
        // afterwards.
        Step();
    }

    // call Component.Method [args] / set Component.field value: a live component of that type, else a static member
    static void Call(string text, bool set)
    {
        // The first word is Type.member and the rest are the arguments. The type comes from the
        // first live component with that class name, else from FindType. Only public members are
        // searched, and instance members only when a live component was found. set tries a field,
        // then a writable property, reports the value read back and runs a frame.
        string target = text.Split(' ')[0], args = text.Substring(target.Length).Trim();
        int dot = target.IndexOf('.');
        if (dot < 0)
        {
            Say(Usage);
            return;
        }
        string typeName = target.Substring(0, dot), member = target.Substring(dot + 1);
        object instance = Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.GetType().Name == typeName);
        Type type = instance != null ? instance.GetType() : FindType(typeName);
        if (type == null)
        {
            Say("No live component or class " + typeName);
            return;
        }
        BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (instance != null ? BindingFlags.Instance : 0);
        if (set)
        {
            FieldInfo field = type.GetField(member, flags);
            PropertyInfo property = field == null ? type.GetProperty(member, flags) : null;
            if (field == null && (property == null || !property.CanWrite))
            {
                Say("No field " + target);
                return;
            }
            if (field != null) field.SetValue(instance, Convert(args, field.FieldType));
            else property.SetValue(instance, Convert(args, property.PropertyType));
            Say(target + " = " + Describe(field != null ? field.GetValue(instance) : property.GetValue(instance)));
            Step();
            return;
        }
        // Overloads are tried from fewest parameters to most. The arguments are split into at most
        // as many parts as there are parameters, so the last parameter takes the rest of the line:
        // "a b c" passed to a single string parameter arrives whole. A parameterless overload
        // takes no parts, so it matches whatever follows.
        foreach (MethodInfo m in type.GetMethods(flags).Where(m => m.Name == member).OrderBy(m => m.GetParameters().Length))
        {
            ParameterInfo[] ps = m.GetParameters();
            string[] parts = ps.Length == 0 ? new string[0] : args.Split(new[] { ' ' }, ps.Length, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != ps.Length) continue;
            object[] values = new object[ps.Length];
            try
            {
                // An overload whose arguments fail to convert is skipped. An exception thrown by
                // the invoked method itself is not caught here and reaches Run.
                for (int i = 0; i < ps.Length; i++) values[i] = Convert(parts[i], ps[i].ParameterType);
            }
            catch (Exception)
            {
                continue;
            }
            // Static methods get no instance; instance methods get the live component.
            object result = m.Invoke(m.IsStatic ? null : instance, values);
            if (m.ReturnType != typeof(void)) Say("= " + Describe(result));
            Step();
            return;
        }
        Say("No method " + target + " taking '" + args + "'");
    }

    /// <summary>
    /// Returns the first type whose simple name matches, searching the assemblies of the three
    /// listed types in order. No namespace is needed, and an earlier assembly wins when two types
    /// share a name.
    /// </summary>
    static Type FindType(string name)
    {
        foreach (Assembly a in new[] { typeof(GameLogic).Assembly, typeof(GooglePlayDownloader).Assembly, typeof(Application).Assembly })
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name);
            if (t != null) return t;
        }
        return null;
    }

    /// <summary>
    /// Supports strings, enums (ignoring case), bool, int, float and materials. Any other type
    /// throws ArgumentException, which makes call skip that overload and makes set end with an
    /// error line.
    /// </summary>
    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(bool)) return bool.Parse(s);
        if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
        if (t == typeof(float)) return F(s);
        // A material is found by exact name: first among the current furniture library's floor and
        // wall materials, then among the shared materials of every renderer in Host.Objects.
        if (typeof(Material).IsAssignableFrom(t))
        {
            List<Material> mats = new List<Material>();
            if (FurnitureLibrary.Current != null)
            {
                mats.AddRange(FurnitureLibrary.Current.Floors.Select(f => f.Material));
                mats.AddRange(FurnitureLibrary.Current.Walls.Select(f => f.Material));
            }
            foreach (GameObject g in Host.Objects)
                if (g.renderer != null) mats.AddRange(g.renderer.sharedMaterials);
            object found = mats.FirstOrDefault(m => m != null && m.name == s);
            return found ?? throw new ArgumentException("no " + t.Name + " " + s);
        }
        throw new ArgumentException("can't make a " + t.Name);
    }

    /// <summary>
    /// The first word names the object and the rest becomes its text, so an object with a space in
    /// its name cannot be typed into. The Text on the object itself is used, else the first Text
    /// below it, inactive ones included. The text is set directly, and no frame runs.
    /// </summary>
    static void TypeText(string text)
    {
        string name = text.Split(' ')[0];
        GameObject g = Find(name);
        Text t = g == null ? null : g.GetComponent<Text>() ?? g.GetComponentsInChildren<Text>(true).FirstOrDefault();
        if (t == null)
        {
            Say("No text object " + name);
            return;
        }
        t.text = text.Substring(name.Length).Trim();
        Say(name + " = \"" + t.text + "\"");
    }

    // an object by name, an active one first; a clone answers to its prefab's name
    static GameObject Find(string name)
    {
        // Matches the exact name or the name followed by "(Clone)". Among the matches the first
        // active one wins, else the first one at all; returns null if there are none.
        GameObject[] all = Host.Objects.Where(g => g.name == name || g.name == name + "(Clone)").ToArray();
        return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
    }

    // the screen point of an object: a UI object's centre, or the middle of a world object seen by the main camera (z < 0: none)
    static Vector3 Where(string name)
    {
        // A UI object is reported even when inactive, marked "(hidden)", and its centre is still
        // returned, so tap works on it. For a world object, the middle point is projected through
        // the main camera. A ray from the camera through that point names the first collider it
        // hits, which may belong to something in front. Printed coordinates are rounded; the
        // returned point is not.
        GameObject g = Find(name);
        Camera cam = Camera.main;
        RectTransform rect = g == null ? null : g.transform as RectTransform;
        if (g == null || (rect == null && cam == null))
        {
            Say(g == null ? "No object " + name : "No camera");
            return new Vector3(0, 0, -1);
        }
        if (rect != null)
        {
            Vector2 c = Functions.GetScreenCoords(rect).center;
            Say(name + " at " + Mathf.RoundToInt(c.x) + " " + Mathf.RoundToInt(c.y) + (g.activeInHierarchy ? "" : " (hidden)"));
            return new Vector3(c.x, c.y, 0);
        }
        Vector3 p = cam.WorldToScreenPoint(Functions.GetMidPoint(g));
        RaycastHit hit;
        string hits = Physics.Raycast(cam.ScreenPointToRay(p), out hit) ? " (a click there hits " + hit.collider.gameObject.name + ")" : "";
        Say(name + " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y) + (p.z < 0 ? " (behind the camera)" : hits));
        return p;
    }

    // ---- what is on the screen ----
    static bool IsGraphic(GameObject g)
    {
        // An object counts as drawn when its Image, or failing that its RawImage, is enabled.
        Graphic c = g.GetComponent<Image>() ?? (Graphic)g.GetComponent<RawImage>();
        return c != null && c.enabled;
    }

    static bool IsPanel(GameObject g)
    {
        // A panel is an object with children, or with an Image or RawImage, enabled or not; a lone
        // label is not a panel.
        return g.transform.childCount > 0 || g.GetComponent<Image>() != null || g.GetComponent<RawImage>() != null;
    }

    /// <summary>
    /// Walks depth-first from each root object, parents before children. An inactive object hides
    /// its whole subtree because Tree stops there.
    /// </summary>
    static IEnumerable<GameObject> Active()
    {
        foreach (GameObject g in Host.Objects)
            if (g.transform.parent == null)
                foreach (GameObject d in Tree(g)) yield return d;
    }

    static IEnumerable<GameObject> Tree(GameObject g)
    {
        if (!g.activeInHierarchy) yield break;
        yield return g;
        foreach (Transform k in g.transform)
            foreach (GameObject d in Tree(k.gameObject)) yield return d;
    }

    /// <summary>
    /// Records the active UI objects that are panels, and every enabled Text on an active UI object
    /// with its current text.
    /// </summary>
    static void Snapshot(out HashSet<GameObject> panels, out Dictionary<Text, string> texts)
    {
        panels = new HashSet<GameObject>();
        texts = new Dictionary<Text, string>();
        foreach (GameObject g in Active())
        {
            if (!(g.transform is RectTransform)) continue;
            if (IsPanel(g)) panels.Add(g);
            Text t = g.GetComponent<Text>();
            if (t != null && t.enabled) texts[t] = t.text;
        }
    }

    /// <summary>
    /// Null becomes empty and each line break becomes " / ", so "A\r\nB" gives "A / B" and a report
    /// stays on one line.
    /// </summary>
    static string Flat(string s) { return (s ?? "").Replace("\r", "").Replace("\n", " / "); }
    static string Quote(Text t) { return "\"" + Flat(t.text) + "\""; }

    // under a graphic panel of the set
    static bool Under(GameObject g, HashSet<GameObject> set)
    {
        // Only ancestors count, not g itself. This lets a drawn panel that appears or disappears
        // together with its drawn parent be reported once, through the parent.
        for (Transform p = g.transform.parent; p != null; p = p.parent)
            if (set.Contains(p.gameObject) && IsGraphic(p.gameObject)) return true;
        return false;
    }

    /// <summary>
    /// Compares with the snapshot taken before the command and prints three kinds of line. "- name"
    /// is a drawn panel that went away. "+ name: texts" is a drawn panel that appeared, with every
    /// non-empty enabled text inside it. "~ name = text" is a text that changed, or that newly
    /// appeared outside those new panels. A text that disappears is not reported.
    /// </summary>
    static void Changes(HashSet<GameObject> panelsBefore, Dictionary<Text, string> textsBefore, bool newLevel)
    {
        HashSet<GameObject> panels;
        Dictionary<Text, string> texts;
        Snapshot(out panels, out texts);
        // After a scene load, panels destroyed with the old scene compare equal to null and are
        // left out, so a new scene does not list every old panel as removed.
        HashSet<GameObject> hidden = new HashSet<GameObject>(panelsBefore.Where(g => !panels.Contains(g) && (!newLevel || g != null)));
        foreach (GameObject g in panelsBefore)
            if (hidden.Contains(g) && IsGraphic(g) && !Under(g, hidden)) Say("- " + g.name);
        HashSet<GameObject> shown = new HashSet<GameObject>(panels.Where(g => !panelsBefore.Contains(g)));
        // Walking Active() instead of the set prints new panels parent first.
        foreach (GameObject g in Active())
        {
            if (!shown.Contains(g) || !IsGraphic(g) || Under(g, shown)) continue;
            string inside = string.Join(" | ", g.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(Quote));
            Say("+ " + g.name + (inside == "" ? "" : ": " + inside));
        }
        foreach (KeyValuePair<Text, string> t in texts)
        {
            string old;
            bool seen = textsBefore.TryGetValue(t.Key, out old);
            // Skips a text that has not changed, and a new text that is empty or already listed on
            // a "+" line.
            if ((seen && old == t.Value) || (!seen && (string.IsNullOrEmpty(t.Value) || Under(t.Key.gameObject, shown)))) continue;
            Say("~ " + t.Key.gameObject.name + " = " + Quote(t.Key));
        }
    }

    /// <summary>
    /// True when any ancestor is a Selectable. Show lists such objects on their button's line
    /// instead of their own.
    /// </summary>
    static bool InButton(GameObject g)
    {
        for (Transform p = g.transform.parent; p != null; p = p.parent)
            if (p.GetComponent<Selectable>() != null) return true;
        return false;
    }

    /// <summary>
    /// Prints the level, then a summary line when a GameLogic and a house exist. Then it prints
    /// every visible UI panel as a tree indented two spaces per ancestor, followed by the GUI
    /// labels, every camera and the last sound.
    /// </summary>
    static void Show()
    {
        Say("Level: " + Application.loadedLevelName);
        GameLogic logic = GameLogic.Current;
        if (logic != null && HouseConfiguration.Current != null)
        {
            HouseConfiguration house = HouseConfiguration.Current;
            // "C0" is currency with no decimals in the current culture, which Program sets to
            // en-US, so 20000 prints as $20,000. Appeal is a fraction shown as a rounded
            // percentage: 0.456 shows as 46%. The saved mark checks the scene name in My First
            // Home mode and the challenge title otherwise.
            Say("Money: " + logic.SpendingMoney.ToString("C0") + "  Points: " + logic.BonusPoints + "  Owed: " + logic.OwedAmount.ToString("C0") + " / " + logic.OwedBPAmount + " Pts"
                + "  Home value: " + house.CalculateHomeValue().ToString("C0") + "  Appeal: " + Mathf.RoundToInt(house.TargetAppeal * 100) + "%  Mode: " + (house.MyFirstHomeMode ? "My First Home" : "Property Market")
                + ((house.MyFirstHomeMode ? DataManager.IsHouseSaved(Application.loadedLevelName) : DataManager.IsChallengeSaved(house.ChallengeConfiguration.Title)) ? " (saved)" : "")
                + "  Shop: " + logic.CurrentShopState + "  Selected: " + (Furniture.Selected == null ? "none" : Furniture.Selected.Root.Data.Name)
                + (logic.SFXOff ? "  Sound effects off" : "") + (CharacterLibrary.CurrentEvent == null ? "" : "  Presenter: " + CharacterLibrary.CurrentEvent.Event));
        }
        foreach (GameObject g in Active())
        {
            if (!(g.transform is RectTransform) || !IsPanel(g) || InButton(g)) continue;
            int depth = 0;
            // Counts every ancestor, so a root canvas has depth 0 and its children are indented by
            // 2 spaces.
            for (Transform p = g.transform.parent; p != null; p = p.parent) depth++;
            // a button is one line with all its texts
            List<Text> own = new List<Text> { g.GetComponent<Text>() };
            // A button takes every Text below it. Any other panel takes its own Text plus those on
            // active children that are not panels, since child panels get lines of their own.
            // Distinct drops the object's own Text when GetComponentsInChildren returns it a
            // second time.
            if (g.GetComponent<Selectable>() != null) own.AddRange(g.GetComponentsInChildren<Text>());
            else
                foreach (Transform k in g.transform)
                    if (k.gameObject.activeInHierarchy && !IsPanel(k.gameObject)) own.Add(k.GetComponent<Text>());
            string inside = string.Join(" | ", own.Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text)).Distinct().Select(Quote));
            Toggle toggle = g.GetComponent<Toggle>();
            // Enabled RawImages with a texture under a button are listed by texture name in angle
            // brackets.
            string icons = g.GetComponent<Selectable>() == null ? "" : string.Concat(g.GetComponentsInChildren<RawImage>().Where(r => r.enabled && r.texture != null).Select(r => " <" + r.texture.name + ">"));
            Say(new string(' ', 2 * depth) + g.name + (inside == "" ? "" : ": " + inside) + icons + (toggle == null ? "" : toggle.isOn ? " [on]" : " [off]"));
        }
        if (Host.GuiLabels.Count > 0) Say("GUI: " + string.Join(" | ", Host.GuiLabels.Select(Flat)));
        foreach (Camera c in Object.FindObjectsOfType<Camera>()) Say(CameraLine(c));
        if (Host.LastSound != null) Say("Last sound: " + Host.LastSound);
    }

    /// <summary>
    /// Gives the camera's name, its position, and its pitch (x angle) and heading (y angle) rounded
    /// to whole degrees. Run compares these lines to detect camera movement.
    /// </summary>
    static string CameraLine(Camera cam)
    {
        Vector3 p = cam.transform.position, e = cam.transform.eulerAngles;
        return cam.name + ": at " + p + ", pitch " + Angle(e.x) + ", heading " + Angle(e.y);
    }

    static int Angle(float a)
    {
        // Rounds, then wraps into 0 to 359: -90.4 gives 270 and 359.6 gives 0.
        return ((int)Math.Round(a) % 360 + 360) % 360;
    }

    /// <summary>
    /// Null and destroyed Unity objects print "null", strings are quoted, Unity objects print their
    /// name, and value types print their ToString. The string and Unity object checks come before
    /// the collection check because strings and Transforms are enumerable. Collections print
    /// element by element. Any other object prints its type name with its public instance fields of
    /// string, value or Unity object type.
    /// </summary>
    static string Describe(object o)
    {
        if (o == null || (o is Object && (Object)o == null)) return "null";
        if (o is string) return "\"" + o + "\"";
        if (o is Object) return ((Object)o).name;
        Type t = o.GetType();
        if (t.IsPrimitive || t.IsEnum || t.IsValueType) return o.ToString();
        if (o is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)o).Cast<object>().Select(Describe)) + "]";
        IEnumerable<string> fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.FieldType == typeof(string) || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType))
            .Select(f => f.Name + ": " + Describe(f.GetValue(o)));
        return t.Name + " { " + string.Join(", ", fields) + " }";
    }
}
