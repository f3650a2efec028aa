// The start: does what the Unity player does. It registers the scenes, loads the first one, then
// runs frames and takes typed commands on standard input, one a line:
//   click PATH     a tap on the active object whose hierarchy path ends with PATH
//   press PATH     a press and release without a click (the battle's lane buttons)
//   key Escape     the back key
//   wait SECONDS   runs that much game time
//   show           prints the screen: each active label, sprite, button and piece of art by its path
//   quit
// Settings: GAME_DATA (folder of the saved data, default ./save), STANDIN_OFFLINE=1 (no network),
// STANDIN_SEED (random seed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Application.persistentDataPath;
        if (Environment.GetEnvironmentVariable("STANDIN_OFFLINE") == "1")
            Application.internetReachability = NetworkReachability.NotReachable;
        int seed;
        if (int.TryParse(Environment.GetEnvironmentVariable("STANDIN_SEED"), out seed))
            UnityEngine.Random.InitState(seed);
        Engine.throwExceptions = false;

        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Run(1.5f);

        string line;
        // The game's own Application.Quit ends the program after the frame that asked for it.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "click":
                case "press":
                    if (!Tap(arg, parts[0] == "click"))
                        Console.WriteLine("nothing on screen at " + arg);
                    break;
                case "key": Input.ReleaseKey(KeyCode.Escape); Engine.Frame(); break;
                case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": ScreenLines().ForEach(Console.WriteLine); break;
                case "quit": PlayerPrefs.Save(); return;
                default: Console.WriteLine("commands: click PATH, press PATH, key Escape, wait SECONDS, show, quit"); break;
            }
        }
        PlayerPrefs.Save();
    }

    static IEnumerable<KeyValuePair<string, GameObject>> Screen()
    {
        Stack<KeyValuePair<string, Transform>> stack = new Stack<KeyValuePair<string, Transform>>(
            Engine.Roots().Reverse().Select(g => new KeyValuePair<string, Transform>(g.name, g.transform)));
        while (stack.Count > 0)
        {
            KeyValuePair<string, Transform> item = stack.Pop();
            GameObject go = item.Value.gameObject;
            // Inactive objects and those moved off screen are not on the screen.
            if (!go.activeSelf || Math.Abs(item.Value.localPosition.x) >= 10000f)
                continue;
            yield return new KeyValuePair<string, GameObject>(item.Key, go);
            for (int i = item.Value.childCount - 1; i >= 0; i--)
                stack.Push(new KeyValuePair<string, Transform>(item.Key + "/" + item.Value.GetChild(i).name, item.Value.GetChild(i)));
        }
    }

    /// <summary>The active object on screen whose path ends with path; the last one, drawn on top.</summary>
    public static GameObject Find(string path)
    {
        return Screen().Where(kv => kv.Key == path || kv.Key.EndsWith("/" + path)).Select(kv => kv.Value).LastOrDefault();
    }

    /// <summary>A tap (press, release and, for a click, the click), then a frame.</summary>
    public static bool Tap(string path, bool click)
    {
        GameObject target = Find(path);
        if (target == null || !Reachable(target.transform))
            return false;
        target.SendMessage("OnPress", true);
        target.SendMessage("OnPress", false);
        if (click)
            target.SendMessage("OnClick");
        Engine.Frame();
        return true;
    }

    /// <summary>Whether a tap reaches the object: while popups that GameScene.GetEnablePanelCount
    /// counts are open, the topmost of them (the last active in sibling order) takes every tap
    /// outside it, as its full-screen collider does in the player.</summary>
    static bool Reachable(Transform target)
    {
        GameScene scene = UnityEngine.Object.FindObjectOfType<GameScene>();
        if (scene == null || scene.GetEnablePanelCount() == 0)
            return true;
        Dictionary<string, GameObject> panels = (Dictionary<string, GameObject>)typeof(GameScene).GetField("m_panels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene);
        GameObject top = Screen().Select(kv => kv.Value).Last(go => panels.ContainsValue(go)
            && !(go.TryGetComponent(out UIPanelBasic panel) && (panel is UIPanelNoticBox || panel is UIPanelMissionComplete)));
        for (; target != null; target = target.parent)
            if (target == top.transform)
                return true;
        return false;
    }

    /// <summary>The screen: each active label, sprite, button and prefab copy with its path.</summary>
    public static List<string> ScreenLines()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, GameObject> item in Screen())
        {
            GameObject go = item.Value;
            UILabel label;
            UISprite sprite;
            UITexture texture;
            UIEventListener button;
            string text = string.Empty;
            if (go.TryGetComponent(out label) && label.text.Length > 0)
                text += " \"" + label.text.Replace("\n", "\\n") + "\"";
            if (go.TryGetComponent(out sprite) && (sprite.spriteName.Length > 0 || sprite.fillAmount < 1f || sprite.color.r < 1f))
                text += " [" + sprite.spriteName + (sprite.fillAmount < 1f ? string.Format(" {0:0.##}", sprite.fillAmount) : "") + (sprite.color.r < 1f ? " grey" : "") + "]";
            if (go.TryGetComponent(out texture) && texture.mainTexture != null)
                text += " [texture " + (texture.mainTexture.name.Length > 0 ? texture.mainTexture.name : texture.mainTexture.width + "x" + texture.mainTexture.height) + "]";
            if (go.TryGetComponent(out button))
                text += button.enabled ? " (button)" : " (button, disabled)";
            // A prefab's copy, and a blank object standing for a piece of art, show by name.
            if (text.Length > 0 || go.name.EndsWith("(Clone)") || go.GetComponentsInChildren<Component>().Length == 1)
                lines.Add(item.Key + ":" + text);
        }
        return lines;
    }
}
