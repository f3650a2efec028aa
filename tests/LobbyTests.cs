using System;
using GameDefine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void LobbyOpensWithCurrenciesStaminaAndStaffTab()
    {
        Play.Start();
        string screen = Play.Screen();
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
        Define._stamina.Int = 40;
        Define._staminaLastTime = DateTime.Now.AddSeconds(-1500).ToBinary();
        Play.Wait(1.1f);
        Assert.Equal(80, Define._stamina.Int);
        Assert.Contains("m_obStamina3: [stamina]", Play.Screen());
        Assert.Contains("m_obStamina4: [stamina grey]", Play.Screen());
        Assert.Matches("^0[45]:[0-9][0-9]$", Play.Text("m_strRemainStaminaTime"));

        Define._staminaLastTime = DateTime.Now.AddSeconds(-1300).ToBinary();
        Play.Wait(1.1f);
        Assert.Equal(100, Define._stamina.Int);
        Assert.Equal(0, Define._staminaLastTime);
        Assert.Equal("00:00", Play.Text("m_strRemainStaminaTime"));
    }
}
