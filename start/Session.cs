using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CodeBlocks;
using Cube;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The host: builds the scene, runs frames, feeds the device stand-in and reads the screen.</summary>
public class Session
{
    public const float FrameTime = 1 / 30f;
    const int SettleFrames = 30;

    public Session(string sceneName = null)
    {
        EngineHost.Reset();
        var dir = AppContext.BaseDirectory;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("CUBE_DATA") ?? Path.Combine(dir, "data");
        Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
        SceneManager.activeSceneName = sceneName ?? Scene.Main;
        EngineHost.Loading = true;
        var roots = Scene.Build(SceneManager.activeSceneName);
        foreach (var root in roots) EngineHost.Wake(root);
        EngineHost.Loading = false;
        for (int i = 0; i < 300 && !Shown("StartMenu") && !Shown("CodeInterface"); i++) EngineHost.Frame(FrameTime);
    }

    /// <summary>Runs frames for game time seconds.</summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) EngineHost.Frame(FrameTime);
    }

    /// <summary>Executes one command line and returns the screen after it settles.</summary>
    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        string error = null;
        switch (parts[0])
        {
            case "key": if (Enum.TryParse<KeyCode>(arg, true, out var key)) StandInDevice.PressKey(key); else error = "no key " + arg; break;
            case "click": var c = Find(arg, true); if (c) StandInDevice.Click(c); else error = "not found: " + arg; break;
            case "wait": if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var t)) Wait(t); else error = "not seconds: " + arg; break;
            case "drag":
            case "type":
                // the first split of the words where both sides name something (a typed text need not)
                var words = arg.Split(' ');
                int split = Enumerable.Range(1, Math.Max(words.Length - 1, 0)).FirstOrDefault(i =>
                    Find(string.Join(' ', words.Take(i)), false) && (parts[0] == "type" || Find(string.Join(' ', words.Skip(i)), false)));
                var firstObject = split > 0 ? Find(string.Join(' ', words.Take(split)), parts[0] == "type") : null;
                if (!firstObject) { error = "not found: " + arg; break; }
                if (parts[0] == "type") StandInDevice.Type(firstObject, string.Join(' ', words.Skip(split)));
                else StandInDevice.Drag(firstObject, Gap(Find(string.Join(' ', words.Skip(split)), false)));
                break;
            default: error = "unknown command: " + parts[0]; break;
        }
        Wait(SettleFrames * FrameTime);
        return (error != null ? "! " + error + "\n" : "") + Screen();
    }

    /// <summary>The visible text of a TMP or uGUI text or an input field, without rich-text tags; null for other components.</summary>
    static string Plain(Component c) => (c is TMP_Text m ? m.text ?? "" : c is Text x ? x.text ?? "" : c is InputField f ? f.text : null) is string s ? Regex.Replace(s, "<[^>]*>", "").Trim() : null;
    static string Name(GameObject g) => g.name.Replace("(Clone)", "").Trim();

    /// <summary>Active, and under no disabled canvas.</summary>
    static bool Visible(Component c) =>
        c.gameObject.activeInHierarchy && c.GetComponentsInParent<Canvas>(true).All(cv => cv.enabled);

    bool Shown(string panel) => EngineHost.SceneObjects.Any(g => Name(g) == panel && g.GetComponent<UIController>() is UIController u && Visible(u));

    /// <summary>The visible object with that name, else the clickable object whose visible text that is; interactable ones first when clicking or typing;
    /// a code block in the library (its stack's placeholder after the others) before one placed. "A/B/name or label": only one with, above it, an object
    /// named A or holding the visible text A (and so for B), the nearest first.</summary>
    static GameObject Find(string nameOrLabel, bool click)
    {
        var scopes = nameOrLabel.Split('/');
        nameOrLabel = scopes[^1];
        if (nameOrLabel == "") return null;
        var named = EngineHost.SceneObjects.Where(g => Name(g) == nameOrLabel && Visible(g.transform));
        var labelled = EngineHost.SceneObjects.SelectMany(g => g.GetComponents<Component>()).Where(t => Plain(t) == nameOrLabel && Visible(t))
            .Select(t => t.GetComponentInParent<Selectable>()?.gameObject ?? t.gameObject);
        int CodeBlockRank(GameObject g) => g.GetComponentInParent<CodeBlockPanel>() is CodeBlockPanel p ? (bool)Ui.Get(p, "isPlaceholder") ? 1 : (bool)Ui.Get(p, "inLibrary") ? 0 : 2 : 0;
        bool Holds(Transform t, string scope) => Name(t.gameObject) == scope || t.GetComponentsInChildren<Component>().Any(c => Plain(c) == scope && Visible(c));
        // how many parents up the farthest scope is met, or -1
        int Reach(GameObject g) => scopes[..^1].Select(scope => g.GetComponentsInParent<Transform>(true).ToList().FindIndex(t => Holds(t, scope)))
            .Aggregate(0, (a, k) => a < 0 || k < 0 ? -1 : Math.Max(a, k));
        return named.Concat(labelled).Where(g => Reach(g) >= 0).OrderBy(g => click && g.GetComponent<Selectable>() is Selectable s && !s.IsInteractable() ? 1 : 0)
            .ThenBy(CodeBlockRank).ThenBy(Reach).FirstOrDefault();
    }

    /// <summary>A drop aimed at a placed code block goes into the gap under it (under a loop's top: into the loop; under its End: after it).</summary>
    static GameObject Gap(GameObject target) =>
        (target.GetComponentInParent<CodeBlockPanel>() is CodeBlockPanel p && !(bool)Ui.Get(p, "inLibrary") ? Ui.Get(p, "bottomDivider")
            : target.GetComponentInParent<EndLoopPanel>() is EndLoopPanel e ? Ui.Get(e, "loopEndDivider") : null) is Divider d && d ? d.gameObject : target;

    /// <summary>A text as shown: "(off)" after a non-interactable control's label, "[x]" before a checked toggle's; a slider as its name and value.</summary>
    static string Shows(Component c)
    {
        if (c is Slider s) return $"{Name(s.gameObject)} {s.value:0.00}";
        var text = Plain(c);
        var control = c.GetComponentInParent<Selectable>();
        if (text == "" || !control) return text;
        return (control is Toggle t && t.isOn ? "[x] " : "") + text + (control.IsInteractable() ? "" : " (off)");
    }

    /// <summary>A line per shown panel with its visible texts; while a level is loaded, the player's and robots' grid positions.</summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        foreach (var u in EngineHost.SceneObjects.Select(g => g.GetComponent<UIController>()).Where(u => u && Visible(u)))
        {
            var texts = u.GetComponentsInChildren<Component>().Where(c => (Plain(c) != null || c is Slider) && c.GetComponentInParent<UIController>() == u && Visible(c))
                .Select(Shows).Where(t => t != "");
            sb.AppendLine(Name(u.gameObject) + ": " + string.Join(" | ", texts));
        }
        if (LevelLoader.currentLevelHolderTransform)
        {
            string At(Component c) { var g = new Grid3(c.transform.position); return $"{Name(c.gameObject)} {g.x},{g.y},{g.z}"; }
            var player = GameObject.FindGameObjectWithTag("Player");
            if (player) sb.AppendLine(At(player.transform).Replace(Name(player), "Player"));
            foreach (var r in EngineHost.SceneObjects.Select(g => g.GetComponent<Robot>()).Where(r => r && r.gameObject.activeInHierarchy))
                sb.AppendLine(At(r));
        }
        return sb.ToString().TrimEnd();
    }
}
