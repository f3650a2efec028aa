// The outside services from the lobby and the results: shop videos and gem packs, the options'
// sign-in, server save and load, more games, achievements, and the rewarded-video rotation.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GameDefine;
using Prime31;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Regex.Escape keeps bracketed names such as [unity ads] literal, so this counts plain,
    /// non-overlapping occurrences.
    /// </summary>
    static int Count(string text, string what) { return Regex.Matches(text, Regex.Escape(what)).Count; }

    /// <summary>Opens the options and signs in through the leaderboard's sign-in prompt.</summary>
    static void SignIn()
    {
        // Opening the leaderboard while signed out brings a sign-in prompt. Dismissing it signs in
        // within the half-second wait.
        Play.Tap("m_btnOption");
        Play.Tap("m_btnRanking");
        Assert.Equal("Please sign in to Google Play Games.", Play.Message());
        Play.Wait(0.5f);
    }

    static int Steps(string id)
    {
        // An achievement with no metadata yet counts as 0 steps.
        GPGAchievementMetadata found = PlayGameServices.getAllAchievementMetadata().Find(a => a.achievementId == id);
        return found == null ? 0 : found.completedSteps;
    }

    /// <summary>The achievement's progress as the manager holds it; nothing public reads it.</summary>
    static int Current(string id)
    {
        // Reflection reads the manager's private dictionary, which maps an achievement id to an
        // object with a public current field.
        object all = typeof(AchievementManager).GetField("m_arrAchievement", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AchievementManager.Instance);
        object achievement = ((System.Collections.IDictionary)all)[id];
        return (int)achievement.GetType().GetField("current").GetValue(achievement);
    }

    /// <summary>The compressed game data that the server keeps for the signed-in player.</summary>
    static string ServerData()
    {
        string answer = null;
        // The callback only keeps the raw response. The wait lets the request finish before its
        // GameData entry is read.
        Server.Instance.ReqLoadGameData("KillWr", PlayGameServices.getLocalPlayerId(), (ok, code, response) => answer = response);
        Play.Wait(1f);
        return (string)((System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(answer))["GameData"];
    }

    /// <summary>
    /// A loaded image in these tests is 8 pixels wide.
    /// </summary>
    static int ImageWidth(string entry) { return Program.Find(entry + "/m_tex").GetComponent<UITexture>().mainTexture.width; }

    [Fact]
    public void ShopVideoPaysAndCountsDownTwentyMinutesAcrossARestart_OfflineGemPacksAndHackingToolAreRefused()
    {
        string data = Play.Start();
        Play.Tap("m_btnShop");
        Play.Tap("m_btnVideo");
        Play.Wait(1.5f);
        // A shop video pays 5 stones.
        Assert.Equal("5", Play.Text("m_strStone"));
        // The video cooldown survives the restart and counts down from 20 minutes.
        Play.Start(data);
        Define._stamina.Int = 30;
        Play.Tap("m_btnShop");
        Assert.Contains("m_btnVideo: (button, disabled)", Play.Screen());
        Assert.Matches("^(20:00|19:59)$", Play.Text("m_strRemainVideoTime"));
        // A last view 605 seconds ago leaves 1200 − 605 = 595 seconds, which shows as 09:55 or
        // 09:54 after the wait.
        Define._videoLastTime.SetAt(0, DateTime.Now.AddSeconds(-605).ToBinary());
        Play.Wait(1.1f);
        Assert.Matches("^09:5[45]$", Play.Text("m_strRemainVideoTime"));
        Define._videoLastTime.SetAt(0, DateTime.Now.AddMinutes(-20).ToBinary());
        Play.Wait(1.1f);
        Assert.Equal("Watch video", Play.Text("m_strRemainVideoTime"));

        // With item 01 selected, the video refills stamina from 30 to 100 and starts the cooldown
        // again.
        Play.Tap("m_panelShop/01");
        Play.Tap("m_btnVideo");
        Play.Wait(1.5f);
        Assert.Equal(100, Define._stamina.Int);
        Assert.Matches("^(20:00|19:59)$", Play.Text("m_strRemainVideoTime"));

        // Offline, the video tap is refused with a network message.
        Application.internetReachability = NetworkReachability.NotReachable;
        Play.Tap("m_panelShop/m_obContent");
        Play.Tap("m_btnVideo");
        Assert.Equal("No network connection.", Play.Message());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // As when the game started offline: the video manager is off and says so.
        typeof(UnityAdsManager).GetField("m_isEnable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UnityAdsManager.Instance, false);
        Play.Wait(0.5f);
        Play.Tap("m_btnVideo");
        Assert.Equal("No video is available right now.", Play.Message());

        // Without payment the gem pack fails and the stones stay at 5.
        Play.Tap("m_panelShop/07");
        Play.Tap("m_btnBuyStone");
        Play.Wait(1f);
        Assert.Equal("The payment was not completed.", Play.Message());
        Assert.Equal("5", Play.Text("m_strStone"));

        // An app on the installed list makes the purchase be refused as a hacking tool. The
        // finally takes it off the list so later tests start without it.
        NativeBinding.installedApps.Add("cc.madkite.freedom");
        try
        {
            Play.Wait(0.5f);
            Play.Tap("m_btnBuyStone");
            Assert.Equal("Hacking tools are found!", Play.Message());
        }
        finally { NativeBinding.installedApps.Remove("cc.madkite.freedom"); }
    }

    [Fact]
    public void OptionsToggleAcrossARestart_SignInMailABugSaveAndLoadEveryFieldOnAnotherDevice()
    {
        string data = Play.Start();
        string[] overlays = { "m_offBGM", "m_offEffectSnd", "m_offAlarm", "m_offBattery" };
        Play.Tap("m_btnOption");
        // A fresh game shows none of the off overlays, and each toggle tap turns one on.
        Assert.DoesNotContain(overlays, Play.Shows);
        foreach (string toggle in new[] { "m_btnBGM", "m_btnEffectSnd", "m_btnAlarm", "m_btnBattery" })
            Play.Tap(toggle);
        Assert.All(overlays, o => Assert.True(Play.Shows(o), o));
        // Setting the flags back on only in memory doesn't change what the restart loads, so the
        // overlays still show afterwards.
        Define._enablemusic = Define._enablesound = Define._enablealarm = true;
        Define._enablequality = false;
        Play.Start(data);
        Play.Tap("m_btnOption");
        Assert.All(overlays, o => Assert.True(Play.Shows(o), o));

        // Loading while signed out prompts sign-in. After that, achievements and leaderboards
        // print their calls.
        Play.Tap("m_btnDataLoad");
        Assert.Equal("Please sign in to Google Play Games.", Play.Message());
        Play.Wait(0.5f);
        Assert.Contains("[play games] achievements", Play.Printed(() => Play.Tap("m_btnAchievement")));
        Assert.Contains("[play games] leaderboards", Play.Printed(() => Play.Tap("m_btnRanking")));

        // Binary DateTime strings for now and one minute ago fill the time-valued fields.
        string now = DateTime.Now.ToBinary().ToString(), before = DateTime.Now.AddMinutes(-1).ToBinary().ToString();
        string[] saved = {
            "CggIa", "1234", "CggIb", "56", "CggIc", "789", "CggIe", "[1,3,2,0,0,0,0,0]", "CggIf", "[4,2,3,0,0,0,0,0]",
            "CggIg", "[1,0,2,0,0,0,0,0]", "CggIh", "6", "CggIj", "[2,5,0]", "CggIk", "[3,1,0]", "CggIl", "13",
            "CggIn", "[" + before + ",0]", "CggIp", "[1,1,1,1,1,1,1]", "CggIq", "[2,1,2,0,0,0,0]", "CggIr", "321",
            "CggIs", "57", "CggIt", "2", "CggIu", "2", "CggIv", "88", "CggIw", "4321", "CggIx", "3", "CggIy", now,
            "CggIz", "4", "CggJa", "60", "CggJb", now, "CggJc", "[" + before + ",0]", "CggJd", "999", "CggJe", "77",
            "CggJf", "8", "CggJg", "6", "CggJh", "1" };
        // Every key and value is stored, and loading them fills Define so GetSaveData gives the
        // JSON expected back later.
        for (int i = 0; i < saved.Length; i += 2)
            PlayerPrefs.SetString(saved[i], saved[i + 1]);
        Define.Instance.load_information();
        string expected = Define.Instance.GetSaveData();
        // A save that lacks a field is not loaded at all.
        var lacking = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(expected);
        // The changed first value would show up if this partial save were loaded anyway.
        lacking["CggIa"] = "1";
        lacking.Remove("CggJh");
        Server.Instance.ReqSaveGameData(PlayGameServices.getLocalPlayerId(), Define.GetCompressed(MiniJSON.Json.Serialize(lacking)), (ok, code, response) => { });
        Play.Wait(1f);
        Play.Tap("m_btnDataLoad");
        Play.Tap("m_btnOK");
        Play.Wait(1f);
        Assert.Equal("Could not load the saved data.", Play.Message());
        Assert.Equal(expected, Define.Instance.GetSaveData());
        // 150 steps are reported on the first boss achievement before saving, so the save carries
        // them.
        AchievementManager.Instance.IncrementAchievement(AchievementManager.KillStage100Boss, 150);
        Play.Tap("m_btnDataSave");
        Assert.EndsWith("Save your data to the server?", Play.Text("m_strContent"));
        Play.Tap("m_btnOK");
        Play.Wait(1f);
        Assert.Equal("Data saved.", Play.Message());

        Play.Tap("m_btnDataLoad");
        Play.Tap("m_btnOK");
        // Going offline while the load is pending makes it fail.
        Application.internetReachability = NetworkReachability.NotReachable;
        Play.Wait(1f);
        Assert.Equal("Could not load the saved data.", Play.Message());

        Play.Tap("m_btnBugReport");
        // The bug report opens a mail link whose subject holds the game name and version and whose
        // body begins with the device name.
        Assert.StartsWith("mailto:bugreport@mail.example?subject=KillWr%20%3A%20aos-v%201.01&body=StandInPhone_", Application.openedURLs.Last());

        // Another device (data folder B) signs in to the same account, reports from zero, and loads A's save.
        string b = Play.Start(data + "-B");
        SignIn();
        // Device B reports 10 steps of its own before it loads.
        AchievementManager.Instance.IncrementAchievement(AchievementManager.KillStage100Boss, 10);
        GameMain lobby = GameMain.Instance;
        Play.Tap("m_btnDataLoad");
        Assert.EndsWith("Current progress will be replaced.", Play.Text("m_strContent"));
        Play.Tap("m_btnOK");
        // The load reloads the scene. The old lobby is destroyed, so Unity's bool check on it is
        // false.
        Play.Wait(3.5f);
        Assert.False(lobby);
        Assert.Equal(new[] { "1234", "56" }, new[] { Play.Text("m_strCoin"), Play.Text("m_strStone") });
        Assert.Equal(expected, Define.Instance.GetSaveData());
        Play.Start(b);
        // After a restart on B, the 100-boss chain holds 100 and the 200-boss chain 150, both from
        // A's report rather than B's 10.
        Assert.Equal(new[] { 100, 150 }, new[] { Current(AchievementManager.KillStage100Boss), Current(AchievementManager.KillStage200Boss) });
    }

    [Fact]
    public void MoreGamesFillFromTheServer_ImagesLoadOnceThenFromTheCache_TapOpensTheStore()
    {
        string data = Play.Start();
        int asked = WWW.requested.Count;
        Play.Tap("m_btnOption");
        Play.Tap("m_btnMoreGame");
        Play.Wait(0.2f);
        // Opening more games makes three new requests, and each of the three entries gets an
        // 8-pixel-wide image.
        Assert.Equal(3, WWW.requested.Count - asked);
        Assert.All(new[] { "m_contents", "m_grid/01", "m_grid/02" }, e => Assert.Equal(8, ImageWidth(e)));
        Play.Tap("m_grid/02");
        // Tapping an entry opens its store page.
        Assert.Equal("market://details?id=com.standin.gemminer", Application.openedURLs.Last());

        Play.Start(data);
        asked = WWW.requested.Count;
        Play.Tap("m_btnOption");
        Play.Tap("m_btnMoreGame");
        Play.Wait(0.2f);
        // After a restart no request is made, because the images come from the local cache.
        Assert.Equal(0, WWW.requested.Count - asked);
        Assert.Equal(8, ImageWidth("m_grid/01"));

        // An image that can't be had is not cached, so it is asked for again.
        string missing = new Uri(System.IO.Path.Combine(data, "missing.png")).AbsoluteUri;
        // The entry is re-initialized with a file URL that doesn't exist, so the cache lookup
        // afterwards misses.
        Program.Find("m_grid/01").GetComponent<UIPanelMoreGameContents>().initialize(".standin.blocksorter", missing, "Block Sorter");
        Play.Wait(0.2f);
        Texture2D cached = null;
        Assert.False(Define.Instance.GetImageFromLocal(missing, ref cached));
    }

    [Fact]
    public void NewBestStageAndCombosRaiseTheirChainsWithCarryOver_ReadBackAtStart()
    {
        string data = Play.Start();
        SignIn();
        Play.Tap("m_btnExit");
        // One combo short of 11000 puts the next combo across a chain threshold.
        Define._comboCumulateCount.Int = 10999;
        Play.StartStory();
        // The press goes to the side whose first food sprite is a monster, which adds one combo.
        bool left = Program.Find("m_texLeft0/m_sprFood").GetComponent<UISprite>().spriteName.StartsWith("puzzle_monster");
        Play.Press(left ? "m_btnLeft" : "m_btnRight");
        Assert.Equal(11000, Define._comboCumulateCount.Int);
        // The 10000 chain reports its full 100 steps and the 100000 chain 11, one step per 1000
        // combos, so progress carries over past the first chain.
        Assert.Equal(100, Steps(AchievementManager.Combo10000));
        Assert.Equal(11, Steps(AchievementManager.Combo100000));

        GamePlay.Instance.GetPanel<UIPanelPuzzleResult>("PanelPuzzleResult").Show(100, 105, 0, 0);
        Assert.Equal(100, Steps(AchievementManager.KillStage100Boss));
        // A result of 105 reports 100 steps on the 100-boss chain and 52 on the 200-boss chain.
        Assert.Equal(52, Steps(AchievementManager.KillStage200Boss));
        Play.Tap("PanelPuzzleResult(Clone)/m_btnExit");
        Play.Wait(1.5f);
        // Leaving the results saves to the server and clears the auto-save flag, and the server
        // copy holds 105.
        Assert.False(GameMain._AutoSaveData);
        Assert.Contains("\"CggIs\":\"105\"", Define.GetUnCompressed(ServerData()));

        Play.Start(data);
        Play.Wait(1f);
        // At start the chains are read back from the reported steps: 10000 and 11000 combos, and
        // 52 steps come back as 104 on the stage chain.
        Assert.Equal(10000, Current(AchievementManager.Combo10000));
        Assert.Equal(11000, Current(AchievementManager.Combo100000));
        Assert.Equal(104, Current(AchievementManager.KillStage200Boss));
    }

    [Fact]
    public void RewardedVideosRotateFiveUnityAdsToTwoOfEachOtherNetwork()
    {
        Play.Start();
        Play.Tap("m_btnShop");
        string shown = Play.Printed(() =>
        {
            // Eleven videos are played, each followed by clearing the cooldown. The rotation gives
            // five Unity Ads views and two on each other network, and 11 × 5 = 55 stones.
            for (int i = 0; i < 11; i++)
            {
                Play.Tap("m_btnVideo");
                Play.Wait(1.5f);
                Define._videoLastTime.SetAt(0, DateTime.Now.AddMinutes(-20).ToBinary());
                Play.Wait(1f);
            }
        });
        Assert.Equal(new[] { 5, 2, 2, 2 }, new[] { "[unity ads]", "[chartboost]", "[vungle]", "[adcolony]" }.Select(n => Count(shown, n)));
        Assert.Equal(55, Define._stoneCount.Int);
    }

    [Fact]
    public void AFailingNetworkIsLockedForSixHours()
    {
        Play.Start();
        // Three lock times set to now leave one network open. That network reports no video, so
        // the first tap fails.
        foreach (string key in new[] { "DggA", "DggB", "DggD" })
            PlayerPrefs.SetString(key, DateTime.Now.ToBinary().ToString());
        Play.Tap("m_btnShop");
        Vungle.hasVideo = false;
        try { Play.Tap("m_btnVideo"); }
        finally { Vungle.hasVideo = true; }
        Assert.Equal("No video is available right now.", Play.Message());
        // The first pass backdates the lock by 359 minutes, which is still refused. The second
        // backdates it by 361 minutes, past six hours, so the next tap plays that network and pays
        // 5.
        for (int minutes = 359; minutes <= 361; minutes += 2)
        {
            Play.Wait(0.5f);
            Assert.DoesNotContain("[vungle]", Play.Printed(() => Play.Tap("m_btnVideo")));
            Assert.Equal("No more videos today. Please try again later.", Play.Message());
            // No loading spinner stays on screen after a refusal.
            Assert.False(Play.Shows("m_sprLoading"));
            PlayerPrefs.SetString("DggC", DateTime.Now.AddMinutes(-minutes).ToBinary().ToString());
        }
        Play.Wait(0.5f);
        Assert.Contains("[vungle]", Play.Printed(() => Play.Tap("m_btnVideo")));
        Play.Wait(1.5f);
        Assert.Equal(5, Define._stoneCount.Int);
    }

    [Fact]
    public void AVideoThatNeverReportsIsStoppedAfterTenSeconds_OneClosedEarlyDoesNotPay()
    {
        Play.Start();
        foreach (string key in new[] { "DggA", "DggC", "DggD" })
            PlayerPrefs.SetString(key, DateTime.Now.ToBinary().ToString());
        Play.Tap("m_btnShop");
        Play.Tap("m_btnVideo");
        Play.Wait(1.5f);
        // Clearing the cooldown allows a second video straight away.
        Define._videoLastTime.SetAt(0, 0);
        Play.Tap("m_panelShop/m_obContent");
        // With reports off, the network never reports. Invoking its close callback directly makes
        // the manager say no video is available and pay nothing.
        ChartboostSDK.Chartboost.reports = false;
        try
        {
            Play.Tap("m_btnVideo");
            typeof(UnityAdsManager).GetMethod("didCloseRewardedVideoChartboost", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(UnityAdsManager.Instance, new object[] { ChartboostSDK.CBLocation.Default });
            Assert.Equal("No video is available right now.", Play.Message());
            Play.Wait(0.5f);
            Play.Tap("m_btnVideo");
            FieldInfo started = typeof(UnityAdsManager).GetField("m_startTime", BindingFlags.NonPublic | BindingFlags.Instance);
            // 61 seconds, whose seconds part is 1.
            foreach (int seconds in new[] { 9, 61 })
            {
                Assert.False(Play.Shows("PanelMessageBox(Clone)"));
                // Backdating the start time by 9 seconds brings no message. At 61 seconds the
                // ten-second limit has passed, the video is stopped and the stones stay at 5.
                started.SetValue(UnityAdsManager.Instance, DateTime.Now.AddSeconds(-seconds).ToBinary());
                Play.Wait(1.1f);
            }
            Assert.Equal("No video is available right now.", Play.Message());
            Assert.Equal(5, Define._stoneCount.Int);
        }
        finally { ChartboostSDK.Chartboost.reports = true; }
    }

    [Fact]
    public void APaidPackAddsItsGemsAndSaves_APendingOneIsGivenFromTheLobbyButton()
    {
        Play.Start();
        // answerPaid makes purchases succeed. Pack 06 adds 100 stones, marks a purchase and stores
        // the stones at once.
        InAppBilling.answerPaid = true;
        try
        {
            Play.Tap("m_btnShop");
            Play.Tap("m_panelShop/06");
            Play.Tap("m_btnBuyStone");
            Play.Wait(1f);
            Assert.Equal("100", Play.Text("m_strStone"));
            Assert.Equal(1, Define._isPurchase);
            Assert.False(Play.Shows("PanelMessageBox(Clone)"));
            Assert.Equal("100", PlayerPrefs.GetString("CggIb"));

            // An owned but unconsumed pack brings a query button after the lobby reloads. The
            // button grants it (100 + 550 = 650), consumes it and then hides.
            InAppBilling.owned.Add("gem_pack_m");
            UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
            Play.Wait(0.5f);
            Play.Tap("m_btnQueryInventory");
            Play.Wait(0.5f);
            Assert.Equal("650", Play.Text("m_strStone"));
            Assert.False(Play.Shows("m_btnQueryInventory"));
            Assert.Empty(InAppBilling.owned);
        }
        finally { Define._isPurchase = 0; }
    }
}
