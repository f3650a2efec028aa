// The battle jobs played from the lobby as the start runs them, then the rules they
// rest on: rewards and damage under relics and buffs, the miss penalty and a
// special world that runs out of time.
using System;
using System.Linq;
using GameDefine;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays battles through Play and Program as a player would: it presses the left or right lane of
/// each food row, then checks labels, sprites, sounds and the saved Define values. The helpers
/// share one static counter, s_presses. Story, Special and StoryRun reset it and Press raises it,
/// because lane names switch from slot 0 to slot 1 after the first press. Hit presses the monster
/// side of the current row, and Miss clears rows full of monsters until it can press an empty side.
/// </summary>
public class BattleTests
{
    /// <summary>Lane presses since the lanes were laid: once one has run, the lane animation shows
    /// the current row in slot 1, before that in slot 0.</summary>
    static int s_presses;

    static void Story()
    {
        Play.StartStory();
        s_presses = 0;
    }

    /// <summary>Into the special world offered, past the first visit's finger on the story button.</summary>
    static void Special()
    {
        // The value 2 is written before the lobby buttons are tapped, and the press count is
        // cleared only after the 1.5 s wait, once the battle is up.
        PlayerPrefs.SetInt("ShowFinger", 2);
        Play.Tap("m_btnGoBattle");
        Play.Tap("m_btnSpecialWorld");
        Play.Wait(1.5f);
        s_presses = 0;
    }

    /// <summary>A new player with one level-10 staff into the first special world, past its notice.</summary>
    static void FirstSpecialWorld()
    {
        Play.Start();
        // Set after Play.Start: best stage 20 and staff 6 at level 10 in team slot 0.
        Define._bestStageNo.Int = 20;
        Define._staffIdnr.SetAt(0, 6);
        Define._staffLv.SetAt(0, 10);
        Special();
        Play.Message();
    }

    static UISprite Sprite(string path) { return Program.Find(path).GetComponent<UISprite>(); }

    /// <summary>
    /// Before any press this gives m_texLeft0. After one or more presses it gives m_texLeft1,
    /// because Math.Min caps the count at 1.
    /// </summary>
    static string Slot(string side) { return "m_tex" + side + Math.Min(s_presses, 1); }

    /// <summary>
    /// A side counts as a monster when its food sprite's name starts with puzzle_monster.
    /// </summary>
    static bool Monster(string side) { return Sprite(Slot(side) + "/m_sprFood").spriteName.StartsWith("puzzle_monster"); }

    static void Press(string lane)
    {
        Play.Press(lane);
        // The press is counted before the wait, so Slot already reads slot 1 by the time the wait
        // ends.
        s_presses++;
        Play.Wait(0.12f);
    }

    /// <summary>A press on the monster side, twice on a row that a curse has locked.</summary>
    static void Hit()
    {
        string side = Monster("Left") ? "Left" : "Right";
        // The lock is read before the first press, since that press may change the label.
        bool locked = Program.Find(Slot(side) + "/m_strLockCount").GetComponent<UILabel>().text.Length > 0;
        Press("m_btn" + side);
        if (locked)
            Press("m_btn" + side);
    }

    /// <summary>A press on the empty side of the first row that has one.</summary>
    static void Miss()
    {
        // A row with monsters on both sides has no wrong side, so such rows are hit until one with
        // an empty side comes up.
        while (Monster("Left") && Monster("Right"))
            Hit();
        Press(Monster("Left") ? "m_btnRight" : "m_btnLeft");
    }

    /// <summary>
    /// The fill of the time bar, 1 when full. Several tests compare it before and after a step.
    /// </summary>
    static float Time() { return Sprite("m_sprTime").fillAmount; }

    [Fact]
    public void StoryBattleDamagesOnHitsPunishesMissesFillsFeverPaysTheCursingBossDoubleAndEndsOnTime()
    {
        Play.Start();
        AudioSource.played.Clear();
        Story();
        for (int row = 0; row < 10; row++)
            Assert.True(Play.Shows("m_texLeft" + row + "/m_sprFood") && Play.Shows("m_texRight" + row + "/m_sprFood"));
        Hit();
        bool critical = GPlayer.Instance.isCritical;
        // A critical hit doubles the number from 16 to 32 and shows it on the critical text
        // instead of the plain one.
        Assert.Equal(critical ? "32" : "16", Play.Text(critical ? "TxtDamageNumCritical(Clone)" : "TxtDamageNum(Clone)"));
        Assert.True(GEnemy.Instance.hpPoint < GEnemy.Instance.hpPointMax || Play.Shows("HeroAppear(Clone)"));
        Assert.Equal("1", Play.Text("m_obCombo/m_strCombo"));

        float before = Time();
        Miss();
        // A miss costs about a tenth of the bar. The upper bound leaves room for the time that
        // runs during Miss's presses.
        Assert.InRange(before - Time(), 0.1f, 0.13f);
        Assert.Equal("", Play.Text("m_obCombo/m_strCombo"));
        long hp = GEnemy.Instance.hpPoint;
        Hit();
        // The hit right after a miss leaves the enemy's HP unchanged.
        Assert.Equal(hp, GEnemy.Instance.hpPoint);
        Play.Wait(1f);
        Assert.Contains("play heroattack", AudioSource.played);

        for (int i = 0; i < 20; i++)
            Hit();
        Assert.Equal("20", Play.Text("m_obCombo/m_strCombo"));
        // After 20 hits in a row, every row shows the same sprite on both sides. The pause test
        // asserts the opposite after a stop.
        Assert.All(Enumerable.Range(0, 10), row => Assert.Equal(Sprite("m_texLeft" + row + "/m_sprFood").spriteName, Sprite("m_texRight" + row + "/m_sprFood").spriteName));
        while (Sprite("m_progressHP").spriteName != "hp_boss")
            Hit();
        // Stage 10 is a boss whose curse falls on the new rows.
        Assert.Equal(new[] { "stn_1", "stn_0" }, new[] { Sprite("m_strStageNo0").spriteName, Sprite("m_strStageNo1").spriteName });
        Assert.Contains(GEnemy.Instance.m_idnr, new[] { 30, 31, 32 });
        string curse = Sprite("m_obCurse/m_sprCurse").spriteName;
        Hit();
        // A BlockFood curse puts a lock count of 2 on the monster side of row 9. The other curse,
        // NuclearMatter, puts a curse sprite on one side of that row.
        if (curse == "curse_BlockFood")
            Assert.Equal("2", Play.Text(Sprite("m_texLeft9/m_sprFood").spriteName.StartsWith("puzzle_monster") ? "m_texLeft9/m_strLockCount" : "m_texRight9/m_strLockCount"));
        else
        {
            Assert.Equal("curse_NuclearMatter", curse);
            Assert.Contains("puzzle_curse", new[] { Sprite("m_texLeft9/m_sprFood").spriteName, Sprite("m_texRight9/m_sprFood").spriteName });
        }
        while (Sprite("m_progressHP").spriteName == "hp_boss")
            Hit();

        // 40 s is longer than the bar lasts, so the time runs out and the result panel opens.
        Play.Wait(40f);
        Assert.True(Play.Shows("PanelPuzzleResult(Clone)"));
        // Stages 1 to 9 pay 5 + 2 x stage coins, one of them killed by staff 1's double-attack skill;
        // the boss at stage 10 pays its 25 twice and drops a stone at its odds.
        Assert.Equal(185, Define._coin.Long);
        // The stone drop is counted twice: by its sound and by the saved stone count.
        Assert.Equal(new[] { 1, 1 }, new[] { AudioSource.played.Count(sound => sound == "play holystone"), Define._stoneCount.Int });
    }

    [Fact]
    public void SpecialBattleRunsItsTenStagesInOrderRefillingTheTimeAndIsCleared()
    {
        FirstSpecialWorld();
        Assert.True(Play.Shows("Enemy101(Clone)"));
        // In a special world the time bar is tinted pure red.
        Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Sprite("m_sprTime").color.r, Sprite("m_sprTime").color.g, Sprite("m_sprTime").color.b });

        var hp = new System.Collections.Generic.List<long> { GEnemy.Instance.hpPointMax };
        while (!Play.Shows("PanelSpecialResult(Clone)"))
        {
            Hit();
            // A new stage shows as a changed max HP while the enemy is alive. At that moment the
            // bar must be refilled to almost full.
            if (GEnemy.Instance.hpPointMax != hp.Last() && GEnemy.Instance.hpPoint > 0)
            {
                hp.Add(GEnemy.Instance.hpPointMax);
                Assert.InRange(Time(), 0.98f, 1f);
            }
        }
        // Nine stages rise by 100 HP each, and the tenth is a 3000 HP boss.
        Assert.Equal(new long[] { 100, 200, 300, 400, 500, 600, 700, 800, 900, 3000 }, hp);
        Assert.Equal("Frozen Lake", Play.Text("PanelSpecialResult(Clone)/m_strTitle"));
        Assert.Equal("x50", Play.Text("PanelSpecialResult(Clone)/m_strReward"));
        Assert.Equal(50, Define._stoneCount.Int);
        Assert.Equal(1, Define._specialWorldClearNo.Int);
    }

    [Fact]
    public void AMissPastAHundredCombosOffersAContinueCostingOneBeadThenTwo()
    {
        Play.Start();
        Define._beadCount.Int = 3;
        Story();
        // With 3 beads, the first continue costs one. Closing the panel declines it, and the next
        // hit starts the combo again at 1.
        ComboOfHundredThenMiss("x1");
        Play.Tap("m_btnClose");
        Play.Wait(1f);
        Hit();
        Assert.Equal("1", Play.Text("m_obCombo/m_strCombo"));

        ComboOfHundredThenMiss("x1");
        Play.Tap("m_btnContinue");
        // Continuing spends a bead (3 to 2) and refills the bar.
        Assert.Equal("2", Play.Text("m_strComboBead"));
        Assert.Equal(1f, Time());
        Play.Wait(1.2f);
        Miss();
        // After one continue, a miss offers another at two beads. Left alone, that panel closes
        // within 3.2 s without leaving the game paused.
        Assert.Equal("x2", Play.Text("PanelPuzzleCombo(Clone)/m_strBeadCount"));
        Play.Wait(3.2f);
        Assert.False(Play.Shows("PanelPuzzleCombo(Clone)") || Define._isPause);
        Play.Wait(1f);
        Hit();
        Assert.Equal("1", Play.Text("m_obCombo/m_strCombo"));

        ComboOfHundredThenMiss("x2");
        Play.Tap("m_btnContinue");
        // The third offer costs 2 and takes the last beads (3 − 1 − 2 = 0). With none left, the
        // next miss offers nothing.
        Assert.Equal(0, Define._beadCount.Int);
        Play.Wait(1.2f);
        Miss();
        Assert.False(Play.Shows("PanelPuzzleCombo(Clone)"));
    }

    static void ComboOfHundredThenMiss(string cost)
    {
        while (Play.Text("m_obCombo/m_strCombo") != "100")
            Hit();
        Miss();
        Assert.Equal(cost, Play.Text("PanelPuzzleCombo(Clone)/m_strBeadCount"));
    }

    [Fact]
    public void PauseButtonAndBackKeyPauseResumeContinuesAndStopGoesToTheLobbyLeavingNoFever()
    {
        Play.Start();
        Story();
        Hit();
        Play.Tap("m_btnPause");
        float paused = Time();
        Play.Wait(2f);
        // While paused, the bar holds still for 2 s. After resuming it falls.
        Assert.Equal(paused, Time());
        Play.Tap("m_btnResume");
        Play.Wait(0.5f);
        Assert.True(Time() < paused);

        // The back key opens the pause panel, and a second press closes it and unpauses.
        Play.Back();
        float held = Time();
        Play.Wait(1f);
        Assert.True(Play.Shows("PanelPause(Clone)/m_btnResume"));
        Assert.Equal(held, Time());
        Play.Back();
        Play.Wait(0.2f);
        Assert.False(Play.Shows("PanelPause(Clone)"));
        Assert.False(Define._isPause);

        // Fever is started and the battle stopped. Back in the lobby, a new story battle's rows
        // differ side to side, so fever did not carry over.
        GPlayer.Instance.BeginFeverMode();
        Play.Back();
        Play.Tap("m_btnGameStop");
        Play.Wait(1.5f);
        Assert.NotNull(GameMain.Instance);
        Play.Tap("PanelTutorialBox(Clone)/m_btnOK");
        Story();
        Assert.All(Enumerable.Range(0, 10), row => Assert.NotEqual(Sprite("m_texLeft" + row + "/m_sprFood").spriteName, Sprite("m_texRight" + row + "/m_sprFood").spriteName));
    }

    /// <summary>A story battle from the start point on skip button skip (none: stage 1) by a team
    /// of staff 6, whose skill leaves the stage alone: one hit kills each of the first kills
    /// enemies, then the time runs out.</summary>
    static void StoryRun(string skip, int kills)
    {
        PlayerPrefs.SetInt("ShowFinger", 2);
        Define._staffIdnr.SetAt(0, 6);
        Define._staffLv.SetAt(0, 30);
        Play.Tap("m_btnGoBattle");
        if (skip != null)
            Play.Tap(skip);
        Play.Tap("m_btnStoryMode");
        // The 8 s wait comes before the tutorial's OK is tapped and the press count is reset.
        Play.Wait(8f);
        Play.Tap("PanelTutorial(Clone)/m_btnOK");
        s_presses = 0;
        for (int i = 0; i < kills; i++)
            Hit();
        Play.Wait(40f);
    }

    [Fact]
    public void StoryResultPaysTheSkipBonusMarksRecordsAndDoublesHalfByVideo()
    {
        Play.Start();
        Prime31.PlayGameServices.authenticate();
        Define._bestStageNo.Int = 60;
        StoryRun("m_btnSkip1", 2);
        // With a best of 60, starting from the first skip point and making 2 kills shows stage 52,
        // with a 4 % bonus.
        Assert.Equal("52", Play.Text("m_strStage"));
        Assert.Equal("Start bonus +4%", Play.Text("m_strSkipReward"));
        long coin = Define._coin.Long;
        Assert.Equal(coin.ToString(), Play.Text("PanelPuzzleResult(Clone)/m_strCoin"));
        // Records 1 and 2 are marked new, but record 0 is not, since stage 52 does not beat 60. No
        // leaderboard score is sent.
        Assert.Equal(new[] { false, true, true }, new[] { 0, 1, 2 }.Select(i => Play.Shows("m_obNewRecord" + i)));
        Assert.DoesNotContain(GoogleAchievementIds.PlayGameServices_leaderboard_global_ranking, Play.Printed(Prime31.PlayGameServices.showLeaderboards));

        Play.Tap("m_btnVideo");
        Play.Wait(12f);
        // The video adds half the coins, rounded up: for 7 coins, 7 + (8 / 2) = 11.
        Assert.Equal(coin + (coin + 1) / 2, Define._coin.Long);
        Assert.Equal(Define._coin.Long.ToString(), Play.Text("PanelPuzzleResult(Clone)/m_strCoin"));
        Assert.Contains("(button, disabled)", Play.Screen().Split('\n').First(l => l.Contains("m_btnVideo")));

        UIPanelPuzzleResult result = GamePlay.Instance.GetPanel<UIPanelPuzzleResult>("PanelPuzzleResult");
        // Between 890 and 910 s since the last video, the button comes back in place of Share, and
        // the saved time is reset to 0.
        Define._resultVideoLastTime = DateTime.Now.AddSeconds(-890).ToBinary();
        result.Show(0, 1, 1, 1);
        Assert.True(Play.Shows("m_btnShare") && !Play.Shows("m_btnVideo"));
        Define._resultVideoLastTime = DateTime.Now.AddSeconds(-910).ToBinary();
        result.Show(0, 1, 1, 1);
        Assert.True(Play.Shows("m_btnVideo") && !Play.Shows("m_btnShare"));
        Assert.Equal(0, Define._resultVideoLastTime);
    }

    [Fact]
    public void ANewBestIsSubmittedAndItsScreenshotIsSharedOnFacebookAndTwitter()
    {
        Play.Start();
        Prime31.PlayGameServices.authenticate();
        StoryRun(null, 3);
        Assert.Equal(3, Define._bestStageNo.Int);
        Assert.True(Play.Shows("m_obNewRecord0"));
        // A new best of 3 is sent to the global leaderboard as its score.
        Assert.Contains(GoogleAchievementIds.PlayGameServices_leaderboard_global_ranking + " 3", Play.Printed(Prime31.PlayGameServices.showLeaderboards));

        Play.Tap("m_btnShare");
        Play.Wait(0.5f);
        Assert.NotNull(Program.Find("PanelPhotoShare(Clone)/m_screenshot").GetComponent<UITexture>().mainTexture);
        Play.Tap("m_btnFacebook");
        Play.Wait(1.5f);
        Play.Tap("m_btnTwitter");
        Play.Wait(2.5f);
        // One share each on Facebook and Twitter gives a count of 2, and both services end up
        // logged in.
        Assert.Equal(2, Define._snsShareCount.Int);
        Assert.True(Facebook.Unity.FB.IsLoggedIn && Prime31.TwitterAndroid.isLoggedIn());
    }

    [Fact]
    public void ClearedSpecialWorldGivesItsRelicAndUsesUpTheShopBuffs()
    {
        Play.Start();
        Define._bestStageNo.Int = 40;
        Define._specialWorldClearNo.Int = 1;
        Define._buff.SetAt(0, 1);
        Define._buff.SetAt(1, 1);
        Define._staffIdnr.SetAt(0, 6);
        Define._staffLv.SetAt(0, 30);
        PlayerPrefs.SetInt("NoticSpecial", 1);
        PlayerPrefs.SetInt("TutorialPuzzle", 1);
        Special();
        while (!Play.Shows("PanelSpecialResult(Clone)"))
            Hit();
        Assert.Equal("Hero's Sword", Play.Text("PanelSpecialResult(Clone)/m_strReward"));
        Assert.Equal(13, Define._relicIdnr.At(0));
        Assert.Equal(1, Define._relicHaveCount.Int);
        Assert.Equal(new long[] { 0, 0 }, new[] { Define._buff.At(0), Define._buff.At(1) });
        // Ten kills of 60 coins and 5 battle points, the boss at stage 10 at double, doubled by the buffs.
        Assert.Equal(1320, Define._coin.Long);
        Assert.Equal(110, Define._battlePoint.Int);
        // The best coin record equals this run's 1320.
        Assert.Equal(1320, Define._bestCoin.Long);
    }

    [Fact]
    public void FirstStoryBattleWaitsOnTheTutorialAndFirstSpecialOnItsNotice()
    {
        Play.Start();
        Play.Tap("m_btnGoBattle");
        Play.Tap("m_btnStoryMode");
        Play.Wait(1.5f);
        // At first the tutorial shows without its OK button, and the bar stays full until OK is
        // tapped.
        Assert.True(Play.Shows("PanelTutorial(Clone)") && !Play.Shows("PanelTutorial(Clone)/m_btnOK"));
        Play.Wait(5f);
        Assert.Equal(1f, Time());
        Play.Wait(1.5f);
        Play.Tap("PanelTutorial(Clone)/m_btnOK");
        Play.Wait(1f);
        Assert.True(Time() < 1f);

        Play.Start();
        Define._bestStageNo.Int = 20;
        Special();
        Play.Wait(3f);
        Assert.Equal(1f, Time());
        // The special world's notice holds the bar full until it is read. No tutorial follows it.
        Assert.StartsWith("Special world:", Play.Message());
        Play.Wait(1f);
        Assert.True(Time() < 1f);
        Assert.False(Play.Shows("PanelTutorial(Clone)"));
    }

    [Fact]
    public void EffectsGoBackToTheirPoolOrAwayTheTimerSkipsPausesAndTheFadeLoads()
    {
        Play.Start();
        Story();
        GameObject number = null;
        while (number == null)
        {
            Hit();
            number = Program.Find("TxtDamageNum(Clone)");
            Play.Wait(1f);
        }
        // One second after a hit, the damage number is inactive but still exists. A later
        // non-critical hit shows that same object again.
        Assert.False(number.activeSelf);
        do
            Hit();
        while (GPlayer.Instance.isCritical);
        Assert.True(number.activeSelf);

        GameObject prefab = (GameObject)Resources.Load("Prefabs/Effect/HeroAppear");
        GameObject once = (GameObject)UnityEngine.Object.Instantiate(prefab), gone = (GameObject)UnityEngine.Object.Instantiate(prefab);
        // Flag false leaves the effect inactive when it ends; true destroys it, which the null
        // check then sees.
        once.GetComponent<OnceAnimation>().initialize(false);
        gone.GetComponent<OnceAnimation>().initialize(true);
        var timer = new GameObject("timer").AddComponent<IgnoreTimeScaleTimer>();
        timer.Play();
        Play.Wait(1f);
        Play.Tap("m_btnPause");
        timer.Pause();
        Play.Wait(2f);
        timer.Resume();
        Play.Tap("m_btnResume");
        Play.Wait(1f);
        // The timer counts 1 s before its pause and 1 s after; the 2 s paused in between are not
        // counted.
        Assert.InRange(timer.time, 2.0f, 2.1f);
        Assert.False(once.activeSelf);
        Assert.True(gone == null);

        Play.Tap("m_btnPause");
        Play.Tap("m_btnGameStop");
        Play.Wait(0.2f);
        GUITexture fade = GameObject.Find("Fade").GetComponent<GUITexture>();
        // Partway through the stop, the fade is half shown. The lobby is up by 0.6 s, and the fade
        // object is gone by 1.2 s.
        Assert.InRange(fade.color.a, 0.3f, 0.8f);
        Play.Wait(0.4f);
        Assert.NotNull(GameMain.Instance);
        Play.Wait(0.6f);
        Assert.Null(GameObject.Find("Fade"));
    }

    [Fact]
    public void RewardsAndDamageFollowRelicsShopBuffsAndSkillBuffs()
    {
        Play.Start();
        Define._relicIdnr.SetAt(new[] { 1, 2, 5, 13 });
        Define._relicLv.SetAt(new[] { 3, 1, 1, 1 });
        Define._buff.SetAt(0, 1);
        GPlayer player = GPlayer.Instance;
        // Under these relics and shop buff 0: coins 100 give 240, or 480 when doubled; battle
        // points 10 give 11; enemy HP 1000 becomes 970.
        Assert.Equal(240, player.GetLastObtainCoin(100, false));
        Assert.Equal(480, player.GetLastObtainCoin(100, true));
        Assert.Equal(11, player.GetLastObtainBattlePoint(10, false));
        Assert.Equal(970, player.GetLastEnemyHP(1000, false));

        // Staff 1 (fire, attack 16), 2 (water, 9 unowned) and 12 (34 unowned) hit with the attack
        // relic's 5 %, the team attack skill of staff 11 (+30 %), the own attack skill of staff 12
        // (+50 %) and the fire skill of staff 13 (+40 %); a critical doubles.
        Story();
        player.BeginAttUpBuff(11);
        player.BeginAttUpBuff(12);
        player.BeginAttUpAttribute(13, 0);
        player.BeginSkillPerUpBuff(10);
        // Buff 10 raises the skill chance from 5 to 15 %, and it lasts under 5.1 s.
        Assert.Equal(15f, player.GetLastRunSkillPercent());
        // Staff 1: 16 × (1 + 0.05 + 0.3 + 0.4) = 28. Staff 2, not fire: 9 × 1.35 = 12.15, giving
        // 12. Staff 12: 34 × 1.85 = 62.9, giving 62, while its critical 125.8 gives 125.
        Attack(1, 0, 28, 56);
        Attack(2, 0, 12, 24);
        Attack(12, 0, 62, 125);
        Play.Wait(5.1f);
        Assert.Equal(5f, player.GetLastRunSkillPercent());
        Attack(1, 100, 33, 67);
    }

    static void Attack(int idnr, int combo, long damage, long critical)
    {
        // The expected value is chosen by isCritical as read after the attack.
        long dealt = GPlayer.Instance.PuzzleAttack(idnr, false, combo, 1);
        Assert.Equal(GPlayer.Instance.isCritical ? critical : damage, dealt);
    }

    [Fact]
    public void AMissUnderTheBlockSkillCostsNothingAndShowsItWasBlocked()
    {
        Play.Start();
        Story();
        Hit();
        Hit();
        // Sets 5 s of the block skill directly on the player.
        GPlayer.Instance.timerIngoreAttFailTime = 5f;
        float before = Time();
        Miss();
        // The blocked miss takes at most 0.03 of the bar, compared with about 0.1 for a plain
        // miss.
        Assert.InRange(before - Time(), 0f, 0.03f);
        Assert.Equal("Blocked!", Play.Text("CurseDefense(Clone)"));
        Hit();
        // The combo still starts over at 1 after the blocked miss.
        Assert.Equal("1", Play.Text("m_obCombo/m_strCombo"));
    }

    [Fact]
    public void ASpecialWorldThatRunsOutOfTimePaysOnlyCoinsAndBattlePoints()
    {
        FirstSpecialWorld();
        Hit();
        // One hit kills the first 100 HP enemy, so the second, with 200, is up.
        Assert.Equal(200, GEnemy.Instance.hpPointMax);
        // 21 s is enough for the special world's time to run out.
        Play.Wait(21f);
        Assert.Equal("No reward", Play.Text("PanelSpecialResult(Clone)/m_strReward"));
        Assert.False(Play.Shows("PanelSpecialResult(Clone)/m_sprReward"));
        Assert.Equal(0, Define._stoneCount.Int);
        Assert.Equal(0, Define._specialWorldClearNo.Int);
        // Without a clear, only the coins earned are paid, here 30: no stones and no clear mark.
        Assert.Equal("30", Play.Text("PanelSpecialResult(Clone)/m_strCoin"));
        Assert.Equal(30, Define._coin.Long);
    }
}
