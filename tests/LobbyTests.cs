/*
 * Drives the lobby by taps and checks what its screens show and what they change in Define. The
 * tests cover currencies, stamina refill, tab panels and the interstitial, and staff upgrade,
 * transcend, slots, removal and hiring. They also cover relics, the shop, missions, language
 * choice, mode select, queued notices and the cheat button. Each test begins with Play.Start on a
 * fresh folder, and some restart on the same folder to see what was saved. Play.Message reads the
 * message box and dismisses it, so each expected message is consumed before the next one can be
 * read.
 */
using System;
using GameDefine;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>A tap after the lobby's click interval, so taps on one button are never dropped.</summary>
    static void Tap(string path)
    {
        Play.Wait(UIEventListener._ClickMaxTime);
        Play.Tap(path);
    }

    /// <summary>
    /// Gives enough coin, battle points and stones for the buy and upgrade paths. Fields not set
    /// here keep their starting values.
    /// </summary>
    static void Rich()
    {
        Define._coin.Long = 100000;
        Define._battlePoint.Int = 10000;
        Define._stoneCount.Int = 1000;
    }

    [Fact]
    public void LobbyOpensWithCurrenciesStaminaAndStaffTab()
    {
        Play.Start();
        string screen = Play.Screen();
        // A fresh game has zero of each currency, its fourth stamina icon full and the starting
        // staff selected.
        Assert.Contains("panelMain/m_strCoin: \"0\"", screen);
        Assert.Contains("panelMain/m_strStone: \"0\"", screen);
        Assert.Contains("panelMain/m_strBattlePoint: \"0\"", screen);
        Assert.Contains("panelMain/m_obStamina4: [stamina]", screen);
        Assert.Contains("panelStaff/m_strName: \"Ember Imp\"", screen);
    }

    [Fact]
    public void SpentStaminaComesBackTwentyPerTenMinutesWithACountdown()
    {
        Play.Start();
        // 40 stamina with a last tick 1500 seconds ago covers two full ten-minute periods, so 2 ×
        // 20 is added to reach 80. That leaves 300 seconds into the next period, so the countdown
        // reads 05:00 or 04:xx.
        Define._stamina.Int = 40;
        Define._staminaLastTime = DateTime.Now.AddSeconds(-1500).ToBinary();
        Play.Wait(1.1f);
        Assert.Equal(80, Define._stamina.Int);
        // Each icon stands for 20 stamina, so at 80 the third is lit and the fourth is grey.
        Assert.Contains("m_obStamina3: [stamina]", Play.Screen());
        Assert.Contains("m_obStamina4: [stamina grey]", Play.Screen());
        Assert.Matches("^0[45]:[0-9][0-9]$", Play.Text("m_strRemainStaminaTime"));

        // Another two periods would add 40, but stamina stops at 100. Once it is full, the last
        // time is cleared to 0 and the countdown shows 00:00.
        Define._staminaLastTime = DateTime.Now.AddSeconds(-1300).ToBinary();
        Play.Wait(1.1f);
        Assert.Equal(100, Define._stamina.Int);
        Assert.Equal(0, Define._staminaLastTime);
        Assert.Equal("00:00", Play.Text("m_strRemainStaminaTime"));
    }

    [Fact]
    public void TabsSwitchContentAndTenMinutesOfPlayBringAnInterstitial()
    {
        Play.Start();
        int shown = AdMobManager.Instance.fullPageAdsShown;
        string[] tabs = { "m_btnRelic", "m_btnShop", "m_btnStaffBuy", "m_btnMission", "m_btnStaff" };
        string[] panels = { "panelRelic/m_btnBuy", "m_panelShop/m_strName", "panelStaffBuy/m_strName", "panelMission/m_strName", "panelStaff/m_strName" };
        for (int i = 0; i < tabs.Length; i++)
        {
            Tap(tabs[i]);
            // After each tab tap, only the panel at the same index is on screen.
            for (int j = 0; j < panels.Length; j++)
                Assert.Equal(i == j, Play.Shows(panels[j]));
        }
        // Switching tabs at the start of play brings no interstitial.
        Assert.Equal(shown, AdMobManager.Instance.fullPageAdsShown);

        // After 600 seconds, the next tab tap shows one interstitial and the tap after it shows
        // none.
        Play.Wait(600);
        Tap("m_btnRelic");
        Assert.Equal(shown + 1, AdMobManager.Instance.fullPageAdsShown);
        Tap("m_btnShop");
        Assert.Equal(shown + 1, AdMobManager.Instance.fullPageAdsShown);
    }

    [Fact]
    public void StaffUpgradesForCoinsToTheCapThenTranscendsForBattlePoints()
    {
        Play.Start();
        Rich();
        // Twelve taps are made, but the level stops at the cap of 10, where the cost label reads
        // Max.
        for (int i = 0; i < 12; i++)
            Tap("panelStaff/m_btnUpgrade");
        Assert.Equal(10, Define._staffLv.At(0));
        Assert.Equal("Max", Play.Text("panelStaff/m_strUpgradeCost"));
        Assert.True(Define._coin.Long < 100000);

        // 10 battle points are refused for transcending. With 100 it succeeds and costs 60,
        // leaving 40.
        Define._battlePoint.Int = 10;
        Tap("panelStaff/m_btnRebirth");
        Assert.Equal(Localization.Get("NotEnoughBattlepoint"), Play.Message());

        Define._battlePoint.Int = 100;
        Tap("panelStaff/m_btnRebirth");
        Assert.Equal(1, Define._staffRebirthLv.At(0));
        Assert.Equal(40, Define._battlePoint.Int);
        // After transcending, the level stays 10 and the shown cap becomes 20.
        Assert.Equal("Lv10/20", Play.Text("panelStaff/m_obContent/m_obGrade/m_strLv"));
        // The transcend message appears only after a short delay.
        Play.Wait(1.1f);
        Assert.Equal(Localization.Get("TranscendMsg"), Play.Message());
    }

    [Fact]
    public void StaffSlotsAreBoughtForStonesUpToEight()
    {
        Play.Start();
        // Slot 05 costs 100 stones, more than the 50 held.
        Define._stoneCount.Int = 50;
        Tap("panelStaff/05/m_btnSlot");
        Tap("PanelBuyConfirm(Clone)/m_btnOK");
        Assert.Equal(Localization.Get("eErrorCode_NotEnoughStone"), Play.Message());

        Define._stoneCount.Int = 1000;
        // Slots 05, 06 and 07 cost 100, 200 and 300 in turn, taking the count from 5 to 8. No slot
        // 08 is offered after that.
        for (int slot = 5; slot < 8; slot++)
        {
            Tap("panelStaff/" + slot.ToString("D2") + "/m_btnSlot");
            Tap("PanelBuyConfirm(Clone)/m_btnOK");
        }
        Assert.Equal(8, Define._staffSlotCount.Int);
        Assert.Equal(1000 - 100 - 200 - 300, Define._stoneCount.Int);
        Assert.False(Play.Shows("panelStaff/08"));
    }

    [Fact]
    public void StaffAreRemovedForFreeOrForStonesWithTheRefundButNeverTheLast()
    {
        Play.Start();
        // The lone starting staff can't be removed.
        Tap("panelStaff/m_btnRemove");
        Assert.Equal(Localization.Get("eErrorCode_MinStaffCount"), Play.Message());

        Define._staffIdnr.SetAt(new[] { 1, 2, 3 });
        Define._staffLv.SetAt(new[] { 1, 3, 1 });
        Define._stoneCount.Int = 10;
        Tap("m_btnStaffBuy");
        Tap("m_btnStaff");
        Tap("panelStaff/01/m_btnSlot");
        Tap("panelStaff/m_btnRemove");
        // Removing with the refund costs 4 stones, as the confirm box shows, leaving 10 − 4 = 6.
        Assert.Equal("4", Play.Text("PanelRemoveConfirm(Clone)/m_strNum"));
        Tap("PanelRemoveConfirm(Clone)/m_btnRemoveOfReward");
        // The staff after the removed one shift left to close the gap.
        Assert.Equal(new[] { 1, 3, 0 }, Define._staffIdnr.ToIntArray()[0..3]);
        Assert.Equal(6, Define._stoneCount.Int);
        StaticData.iStaff removed = StaticData.StaffInfo.Instance.GetInfo[1];
        // The refund is the coin cost of the levels the removed staff had taken: its upgrades from
        // level 1 and level 2, up to its level 3.
        Assert.Equal(removed.GetUpgradeCost(1, 0) + removed.GetUpgradeCost(2, 0), Define._coin.Long);

        Tap("panelStaff/01/m_btnSlot");
        Tap("panelStaff/m_btnRemove");
        // Plain removal takes no stones.
        Tap("PanelRemoveConfirm(Clone)/m_btnRemove");
        Assert.Equal(new[] { 1, 0 }, Define._staffIdnr.ToIntArray()[0..2]);
        Assert.Equal(6, Define._stoneCount.Int);
    }

    [Fact]
    public void StaffAreHiredOnceTheirFloorIsReachedIntoTheFirstFreeSlot()
    {
        Play.Start();
        Define._battlePoint.Int = 100;
        Define._stoneCount.Int = 100;
        Tap("m_btnStaffBuy");
        Tap("panelStaffBuy/01/m_btnSlot");
        // Staff 2's floor hasn't been reached yet, so no buy button is shown.
        Assert.False(Play.Shows("panelStaffBuy/m_btnBuy"));

        // With best stage 30 the same staff can be hired for 30 battle points, taking 100 to 70,
        // into slot 1, the first free one.
        Define._bestStageNo.Int = 30;
        Tap("m_btnStaff");
        Tap("m_btnStaffBuy");
        Tap("panelStaffBuy/01/m_btnSlot");
        Tap("panelStaffBuy/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        Assert.Equal(2, Define._staffIdnr.At(1));
        Assert.Equal(70, Define._battlePoint.Int);
        Play.Wait(0.2f);
        // The team bonus message follows a moment later, with 1.1 as its value.
        Assert.Equal(Localization.Get("TeamBonusMsg", "1.1"), Play.Message());

        // Entry 08 is priced in gems. It takes 30 stones (100 → 70) and its id 9 goes into slot 2.
        Tap("panelStaffBuy/08/m_btnSlot");
        Assert.Contains("panelStaffBuy/m_btnBuy/m_sprBuyCost: [room_jem]", Play.Screen());
        Tap("panelStaffBuy/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        Assert.Equal(9, Define._staffIdnr.At(2));
        Assert.Equal(70, Define._stoneCount.Int);
        Play.Wait(0.2f);
        Play.Message();

        // Five staff fill all five slots, so a hire is refused.
        Define._staffIdnr.SetAt(new[] { 1, 2, 9, 4, 5 });
        Tap("panelStaffBuy/02/m_btnSlot");
        Tap("panelStaffBuy/m_btnBuy");
        Assert.Equal(Localization.Get("NotEnoughStaffSlot"), Play.Message());

        // Only the first slot is free: upgrade and transcend do nothing there, and a hire fills it.
        string data = Play.Start();
        // A 0 in slot 0 leaves it empty while slot 1 holds a staff, and the save and restart load
        // that layout.
        Define._staffIdnr.SetAt(new[] { 0, 2 });
        Define.Instance.save_information();
        Play.Start(data);
        // With slot 0 selected and empty, these taps must change nothing and raise no message.
        Tap("panelStaff/m_btnUpgrade");
        Tap("panelStaff/m_btnRebirth");
        Define._bestStageNo.Int = 1;
        Define._battlePoint.Int = 100;
        Tap("m_btnStaffBuy");
        Tap("panelStaffBuy/m_obContent/m_btnSlot");
        Tap("panelStaffBuy/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        // The hire lands in slot 0, the first free slot.
        Assert.Equal(1, Define._staffIdnr.At(0));
    }

    [Fact]
    public void RelicsAreBoughtAtRandomUpgradedRemovedAndGetFourMoreSlotsForStones()
    {
        Play.Start();
        Rich();
        Tap("m_btnRelic");
        Tap("panelRelic/m_btnBuy");
        int id = Define._relicIdnr.At(0);
        // Relic ids start at 1, so the row is id − 1.
        StaticData.iRelic relic = StaticData.RelicInfo.Instance.GetInfo[id - 1];
        Assert.Equal(Localization.Get("TakeRelic", Localization.Get(relic.Name)), Play.Message());
        // The first relic costs 100 battle points, and the next one is priced at 180.
        Assert.Equal(10000 - 100, Define._battlePoint.Int);
        Assert.Equal("180", Play.Text("panelRelic/m_strBuyCost"));

        long coin = Define._coin.Long;
        int bp = Define._battlePoint.Int;
        Tap("panelRelic/m_btnUpgrade");
        Assert.Equal(2, Define._relicLv.At(0));
        // The cost is taken from coin when UpCostType is 1 and from battle points otherwise.
        Assert.Equal(relic.GetUpgradeCost(1), relic.UpCostType == 1 ? coin - Define._coin.Long : bp - Define._battlePoint.Int);
        Assert.Equal("Lv2", Play.Text("panelRelic/m_obContent/m_strLv"));

        Tap("panelRelic/m_btnRemove");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        // Removing a relic clears its slot id to 0.
        Assert.Equal(0, Define._relicIdnr.At(0));

        // Relic slots come in blocks of four. Tapping entries 12, 16, 20 and 24 raises the count
        // to 28 for 100, 200, 300 and 400 stones.
        for (int slots = 12; slots < 28; slots += 4)
        {
            Tap("panelRelic/" + slots.ToString("D2") + "/m_btnSlot");
            Tap("PanelBuyConfirm(Clone)/m_btnOK");
        }
        Assert.Equal(28, Define._relicSlotCount.Int);
        Assert.Equal(1000 - 100 - 200 - 300 - 400, Define._stoneCount.Int);
        Assert.False(Play.Shows("panelRelic/28"));
    }

    [Fact]
    public void ShopSellsBuffsStaminaAndBeadsForGemsAfterTheConfirmBox()
    {
        Play.Start();
        Define._stoneCount.Int = 100;
        Define._stamina.Int = 30;
        Tap("m_btnShop");
        Tap("m_panelShop/02");
        Tap("m_panelShop/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        // The buff item sets buff 0, disables the buy button while the buff lasts and shows its
        // icon in the main panel.
        Assert.NotEqual(0, Define._buff.At(0));
        Assert.Contains("m_panelShop/m_btnBuy: (button, disabled)", Play.Screen());
        Assert.True(Play.Shows("panelMain/m_obBuff0"));

        Tap("m_panelShop/04");
        Tap("m_panelShop/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        // The stamina item fills stamina from 30 to 100.
        Assert.Equal(100, Define._stamina.Int);

        Tap("m_panelShop/05");
        Tap("m_panelShop/m_btnBuy");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        Assert.Equal(3, Define._beadCount.Int);
        // The bead item gives 3 beads, and the three buys took 30 + 20 + 10 stones.
        Assert.Equal(100 - 30 - 20 - 10, Define._stoneCount.Int);
        Assert.Equal(Localization.Get("Count", 3), Play.Text("m_panelShop/m_obHaveItem/m_strHaveNum"));

        // No save call was made, yet after a restart the bought buff is still there while buff 1
        // stays 0.
        Play.Start(Application.persistentDataPath);
        Assert.NotEqual(0, Define._buff.At(0));
        Assert.Equal(0, Define._buff.At(1));
    }

    [Fact]
    public void MissionsAreClaimedForStonesLevelByLevelUntilTheChainEnds()
    {
        Play.Start();
        // 60 kills and one share complete mission 0 at the next check within a second, which
        // raises its notice dot and the completion panel.
        Define._killCount.Int = 60;
        Define._snsShareCount.Int = 1;
        Play.Wait(1.1f);
        Assert.Equal(1, Define._missionComplete.At(0));
        Assert.True(Play.Shows("m_obNewNoticMission"));
        Assert.True(Play.Shows("PanelMissionComplete(Clone)"));

        Tap("m_btnMission");
        // Claiming pays 5 stones, clears the complete flag and moves the mission to Lv.2.
        Tap("panelMission/m_obGetReward");
        Assert.Equal(5, Define._stoneCount.Int);
        Assert.Equal(0, Define._missionComplete.At(0));
        Assert.Equal("Hunter Lv.2", Play.Text("panelMission/m_strName"));
        Assert.Equal("Lv2", Play.Text("panelMission/m_obContent/m_strLv"));

        Tap("panelMission/06");
        Define._killCount.Int = 200;
        // Play.Tap skips the click-interval wait. At 200 kills this claim ends mission 6's chain,
        // so its flag becomes 2 and its button is disabled.
        Play.Tap("panelMission/m_obGetReward");
        Assert.Equal(2, Define._missionComplete.At(6));
        Assert.Equal(Localization.Get("RewardComplete"), Play.Text("panelMission/m_strRewardName"));
        Assert.Contains("panelMission/m_obGetReward: (button, disabled)", Play.Screen());
        // Hunter Lv.2, done at the claim, has its banner for three seconds.
        Play.Wait(2.9f);
        Assert.True(Play.Shows("PanelMissionComplete(Clone)"));
    }

    [Fact]
    public void ChosenLanguageIsConfirmedSavedAndReloadsTheLobby()
    {
        Play.Start();
        Tap("m_btnOption");
        Tap("PanelOption(Clone)/m_btnLanguage");
        // Choosing a new language takes the panel's OK and then the message box's OK, and the
        // lobby reloads within 1.5 seconds.
        Tap("PanelLanguageSelect(Clone)/m_btnKorean");
        Tap("PanelLanguageSelect(Clone)/m_btnOK");
        Tap("PanelMessageBox(Clone)/m_btnOK");
        Play.Wait(1.5f);
        Assert.Equal("Korean", Localization.language);
        Assert.Equal(Localization.Get("StaffName00"), Play.Text("panelStaff/m_strName"));
        Assert.NotEqual("Ember Imp", Play.Text("panelStaff/m_strName"));

        // After a restart, the saved language index is 1 and Korean stays active.
        Play.Start(Application.persistentDataPath);
        Assert.Equal(1, Define._language);
        Assert.Equal("Korean", Localization.language);
        Tap("m_btnOption");
        Tap("PanelOption(Clone)/m_btnLanguage");
        // Confirming the language already in use brings no message box.
        Tap("PanelLanguageSelect(Clone)/m_btnOK");
        Assert.False(Play.Shows("PanelMessageBox(Clone)"));
    }

    [Fact]
    public void ModeSelectSpendsStaminaAndGuardsTheSpecialWorld()
    {
        Play.Start();
        PlayerPrefs.SetInt("ShowFinger", 2);
        Tap("m_btnGoBattle");
        Assert.False(Play.Shows("PanelModeSelect(Clone)/m_obSkip"));
        Tap("PanelModeSelect(Clone)/m_btnSpecialWorld");
        // The special world stays locked until stage 20, the value in the message.
        Assert.Equal(Localization.Get("SpecialStageLock", 20), Play.Message());

        // At best stage 120 the skip buttons show, and the second reads 101. Twelve relics fill
        // all twelve starting relic slots, so the special world asks for a free relic slot.
        Define._bestStageNo.Int = 120;
        Define._specialWorldClearNo.Int = 1;
        for (int i = 0; i < 12; i++)
            Define._relicIdnr.SetAt(i, i + 1);
        Tap("PanelModeSelect(Clone)/m_btnExit");
        Tap("m_btnGoBattle");
        Assert.Equal("101", Play.Text("m_btnSkip2/m_strSkip2"));
        Tap("PanelModeSelect(Clone)/m_btnSpecialWorld");
        Assert.Equal(Localization.Get("NotEnoughRelicSlot"), Play.Message());

        // After a second special world clear, that button gives way to a coming-soon one.
        Define._specialWorldClearNo.Int = 2;
        Tap("PanelModeSelect(Clone)/m_btnExit");
        Tap("m_btnGoBattle");
        Tap("PanelModeSelect(Clone)/m_btnCommingSoon");
        Assert.Contains("comming soon", Play.Message());

        // Story mode costs 20 stamina: 10 is refused, and 30 leaves 10.
        Define._stamina.Int = 10;
        Tap("PanelModeSelect(Clone)/m_btnStoryMode");
        Assert.Equal(Localization.Get("eErrorCode_NotEnoughStamina"), Play.Message());

        Define._stamina.Int = 30;
        // Skip1 makes the story begin at stage 50.
        Tap("m_obSkip/m_btnSkip1");
        Tap("PanelModeSelect(Clone)/m_btnStoryMode");
        Assert.Equal(10, Define._stamina.Int);
        Play.Wait(1.5f);
        Assert.NotNull(GamePlay.Instance);
        Assert.Equal(50, UIPanelPuzzle._BeginStage);
    }

    [Fact]
    public void NoticesQueueOneAtATime()
    {
        string data = Play.Start();
        // Best stage 12 and this tutorial value bring a staff-floor notice and then a boss
        // dialogue, each shown only after the one before has closed.
        Define._bestStageNo.Int = 12;
        PlayerPrefs.SetInt("TutorialPuzzle", 480);
        Define.Instance.save_information();
        Play.Start(data);
        Play.Wait(0.2f);
        Assert.Equal(Localization.Get("StaffOpenFloor"), Play.Message());
        Assert.True(Play.Shows("m_obNewNoticStaffBuy"));
        Play.Wait(0.2f);
        Assert.Equal(Localization.Get("BossMsg00"), Play.Text("PanelBossMessage(Clone)/m_strComment"));
        // OKR moves the dialogue to the next line. The third line comes after a short wait, and
        // two OKL taps close it.
        Tap("PanelBossMessage(Clone)/m_btnOKR");
        Assert.Equal(Localization.Get("BossMsg01"), Play.Text("PanelBossMessage(Clone)/m_strComment"));
        Tap("PanelBossMessage(Clone)/m_btnOKR");
        Play.Wait(0.2f);
        Assert.Equal(Localization.Get("BossMsg02"), Play.Text("PanelBossMessage(Clone)/m_strComment"));
        Tap("PanelBossMessage(Clone)/m_btnOKL");
        Tap("PanelBossMessage(Clone)/m_btnOKL");
        Assert.False(Play.Shows("PanelBossMessage(Clone)"));

        // The boss dialogue doesn't come back after a restart, but the tutorial box does.
        Play.Start(data);
        Assert.False(Play.Shows("PanelBossMessage(Clone)"));
        Assert.True(Play.Shows("PanelTutorialBox(Clone)"));
        Tap("PanelTutorialBox(Clone)/m_btnOK");
        // The back key opens the exit prompt, and its OK requests a quit.
        Play.Back();
        Assert.Equal(Localization.Get("GameExit"), Play.Text("PanelMessageBox(Clone)/m_strContent"));
        Tap("PanelMessageBox(Clone)/m_btnOK");
        Assert.True(Application.quitRequested);

        Play.Start(data);
        Assert.False(Play.Shows("PanelTutorialBox(Clone)"));
        // A result notice set before the lobby scene loads is shown as a message and then cleared
        // to null.
        GameMain._ResultNotic = "news";
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
        Play.Wait(1f);
        Assert.Equal("news", Play.Message());
        Assert.Null(GameMain._ResultNotic);
    }

    [Fact]
    public void CheatButtonOpensNothing()
    {
        Play.Start();
        Tap("m_btnCheat");
        // The cheat button opens no panel, so no cloned panel is on screen at all.
        Assert.False(Play.Shows("PanelCheat(Clone)"));
        Assert.DoesNotContain("(Clone)", Play.Screen());
    }
}
