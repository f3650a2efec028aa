// Runs the game as the start does (example/), in a fresh data folder, and drives it by taps.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Starts the game on the data in dataPath, or on none and with a new cloud folder.</summary>
    public static string Start(string dataPath = null)
    {
        if (dataPath == null)
        {
            foreach (string old in Directory.GetDirectories(Path.GetTempPath(), "game-test-*"))
                Directory.Delete(old, true);
            dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Server.cloudFolder = dataPath + "-cloud";
        }
        Engine.Reset();
        Engine.throwExceptions = true;
        Application.persistentDataPath = dataPath;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityEngine.Random.InitState(7);
        GameMain._ResultNotic = null;
        GameMain._AutoSaveData = false;
        GameMain._isSaveRun = false;
        GameDefine.Define._isPurchase = 0;
        UIEventListener._HookObject = null;
        InAppBilling.answerPaid = false;
        InAppBilling.owned.Clear();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Wait(1.5f);
        return Application.persistentDataPath;
    }

    public static void Wait(float seconds) { Engine.Run(seconds); }

    public static void Tap(string path)
    {
        Assert.True(Program.Tap(path, true), "nothing on screen at " + path + "\n" + Screen());
    }

    public static void Press(string path)
    {
        Assert.True(Program.Tap(path, false), "nothing on screen at " + path);
    }

    public static void Back()
    {
        Input.ReleaseKey(KeyCode.Escape);
        Engine.Frame();
    }

    /// <summary>What the stand-ins printed while the action ran.</summary>
    public static string Printed(Action action)
    {
        TextWriter was = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(was); }
        return output.ToString();
    }

    public static string Screen() { return string.Join("\n", Program.ScreenLines()); }

    public static bool Shows(string path) { return Program.Find(path) != null; }

    public static string Text(string path)
    {
        GameObject go = Program.Find(path);
        Assert.True(go != null, "nothing on screen at " + path + "\n" + Screen());
        return go.GetComponent<UILabel>().text;
    }

    /// <summary>Taps OK on the message box and returns what it said.</summary>
    public static string Message()
    {
        string text = Text("PanelMessageBox(Clone)/m_strContent");
        Tap(Program.Find("PanelMessageBox(Clone)/m_btnCenterOK") != null ? "PanelMessageBox(Clone)/m_btnCenterOK" : "PanelMessageBox(Clone)/m_btnOK");
        return text;
    }

    /// <summary>From the lobby into a story battle, past the first battle's tutorial.</summary>
    public static void StartStory()
    {
        Tap("m_btnGoBattle");
        Tap("m_btnStoryMode");
        Wait(1.5f);
        if (Shows("PanelTutorial(Clone)"))
        {
            Wait(6.5f);
            Tap("PanelTutorial(Clone)/m_btnOK");
        }
    }
}
