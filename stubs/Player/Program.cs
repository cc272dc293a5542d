// Stand-in for the Unity player: loads the main scene, runs frames in real time and takes typed input, one command
// a line, as a phone's screen and devices would give it (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        SceneManager.LoadScene(0);
        var clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (true)
        {
            double frameStart = clock.Elapsed.TotalSeconds;
            EngineLoop.Frame();
            if (frameStart >= waitUntil && input.TryTake(out var command))
            {
                var parts = command.Trim().Split(' ', 2);
                var arg = parts.Length > 1 ? parts[1] : "";
                if (parts[0] == "quit") break;
                if (parts[0] == "wait") waitUntil = frameStart + double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                else Run(parts[0], arg);
            }
            else if (frameStart >= waitUntil && input.IsCompleted) break;
            int sleep = (int)((frameStart + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
        }
        Console.Out.Flush();
    }

    static void Run(string verb, string arg)
    {
        switch (verb)
        {
            case "": return;
            case "show": Console.Write(Show()); return;
            case "pick": NativeGallery.NextPick = arg == "cancel" ? null : arg; return;
            case "sms": UnitySMSReceiver.Receive(arg); return;
        }
        string path = verb == "click" ? arg : arg.Split(' ', 2)[0];
        string value = verb == "click" ? "" : arg.Substring(path.Length).Trim();
        var target = Find(path);
        if (target == null) { Console.WriteLine("not found: " + path); return; }
        // As Unity's event system does, an exception in the game's handler is logged and the player goes on.
        try
        {
            switch (verb)
            {
                case "click": Click(target, path); break;
                case "type": target.GetComponent<TMP_InputField>().text = value; break;
                case "toggle": target.GetComponent<Toggle>().isOn = value == "on"; break;
                case "select": target.GetComponent<TMP_Dropdown>().value = int.Parse(value); break;
                default: Console.WriteLine("unknown command: " + verb); break;
            }
        }
        catch (Exception e) { UnityEngine.Debug.LogException(e); }
    }

    // The first name is looked up among active objects, each next one below the last.
    static GameObject Find(string path)
    {
        var names = path.Split('/');
        var found = GameObject.Find(names[0]);
        foreach (var name in names.Skip(1))
        {
            if (found == null) return null;
            // Each later name is searched for among all descendants, inactive ones included and
            // active ones first, not only among direct children. Unity's own GameObject.Find reads
            // a slash path as direct children and returns active objects only.
            found = found.GetComponentsInChildren<Transform>(true).Skip(1).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1)
                .FirstOrDefault(t => t.name == name)?.gameObject;
        }
        return found;
    }

    // As Unity's event system does: the click reaches the object's active and enabled click handlers.
    static void Click(GameObject target, string path)
    {
        var handlers = target.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        if (!target.activeInHierarchy || handlers.Count == 0 || handlers.All(h => h is Selectable s && !s.interactable))
            Console.WriteLine("not clickable: " + path);
        foreach (var handler in handlers) handler.OnPointerClick(new PointerEventData());
    }

    // The screen as text: the active objects with their texts, toggles, inputs, buttons and pictures.
    static string Show()
    {
        var text = new StringBuilder();
        foreach (var root in GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, 0, text);
        return text.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeSelf) return;
        text.Append(new string(' ', depth * 2)).Append(t.name);
        foreach (var c in t.GetComponents<Component>()) text.Append(Describe(c));
        text.AppendLine();
        foreach (Transform child in t) Show(child, depth + 1, text);
    }

    static string Describe(Component c)
    {
        string Quote(string s) => " \"" + (s ?? "").Replace("\n", "\\n") + "\"";
        string Colored(Graphic g) => g.color.Equals(Color.white) ? "" : " " + g.color;
        switch (c)
        {
            case TMP_Text t: return Quote(t.text) + Colored(t);
            case Text t: return Quote(t.text) + Colored(t);
            case TMP_InputField f: return " [input" + Quote(f.text) + "]";
            case TMP_Dropdown d: return " [dropdown" + (d.options.Count > 0 ? Quote(d.options[d.value].text) : "") + "]";
            case Toggle t: return t.isOn ? " [on]" : " [off]";
            case Slider s: return " [slider " + s.value.ToString("0.00") + "]";
            case Button b: return b.enabled && b.interactable ? " [button]" : " [button off]";
            case AudioSource a: return a.mute ? " [muted]" : "";
            case Image i when (i.overrideSprite ?? i.sprite) != null:
                var sprite = i.overrideSprite ?? i.sprite;
                return " <" + (string.IsNullOrEmpty(sprite.name) ? "picture " + sprite.texture.width + "x" + sprite.texture.height : sprite.name) + ">";
            default: return "";
        }
    }
}
