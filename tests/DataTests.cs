/*
 * Checks saved player data and the static tables: a full save restored by a restart, a save of one
 * key, the JSON form of the fixed-length array holders, staff and relic formulas on the shipped
 * rows, mission chains, and random relic drops. Play.Start returns its data folder. Passing that
 * folder back to Play.Start reloads the game from it, so a value set in between survives only if a
 * save call runs first.
 */
using System.Linq;
using GameDefine;
using StaticData;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void ProgressSurvivesARestart()
    {
        // Keep the fresh folder so the second Start can reload from it.
        string data = Play.Start();
        Define._coin.Long = 1234567890123;
        Define._stoneCount.Int = 77;
        Define._staffIdnr.SetAt(new[] { 1, 4 });
        Define._missionLv.SetAt(3, 2);
        Define._buff.SetAt(1, 5000000000L);
        Define._staminaLastTime = 9876543210;
        // Without this save, the restart would read back the starting values.
        Define.Instance.save_information();

        Play.Start(data);
        Assert.Equal(1234567890123, Define._coin.Long);
        Assert.Equal(77, Define._stoneCount.Int);
        // The staff array is longer than the two ids set, so only the first three entries are
        // compared; the third is still 0.
        Assert.Equal(new[] { 1, 4, 0 }, Define._staffIdnr.ToIntArray()[0..3]);
        // A saved mission level of 2 comes back as Lv 3 on the rebuilt mission list.
        Assert.Equal(3, MissionInfo.Instance.GetInfo[3].Lv);
        // 5,000,000,000 is past int range, so this shows buff entries round-trip as longs.
        Assert.Equal(5000000000L, Define._buff.At(1));
        Assert.Equal(9876543210, Define._staminaLastTime);
    }

    [Fact]
    public void SavingOneKeySavesOnlyThatField()
    {
        string data = Play.Start();
        Define._coin.Long = 500;
        Define._stoneCount.Int = 9;
        // Only the field under the given key is written here.
        Define.Instance.save_information("CggIa", false);
        Play.Start(data);
        Assert.Equal(500, Define._coin.Long);
        // Stones were set but not saved, so they are back at 0. Stamina 100 and five staff slots
        // are the starting values.
        Assert.Equal(0, Define._stoneCount.Int);
        Assert.Equal(100, Define._stamina.Int);
        Assert.Equal(5, Define._staffSlotCount.Int);
    }

    [Fact]
    public void AntiHackHoldersKeepTheirValuesAndJsonForm()
    {
        // The holder keeps four entries. A longer array is cut to four, and a shorter one
        // overwrites only its leading entries.
        AntiHackIntArray ints = new AntiHackIntArray(4);
        ints.SetArray("[4,7,9,1,8]");
        Assert.Equal("[4,7,9,1]", ints.ToJsonString());
        ints.SetArray("[5]");
        Assert.Equal("[5,7,9,1]", ints.ToJsonString());
        // SortEmpty(1) drops index 1, shifts the rest left and pads a 0 at the end, so [5,7,9,1]
        // becomes [5,9,1,0].
        ints.SortEmpty(1);
        Assert.Equal("[5,9,1,0]", ints.ToJsonString());
        // A null array resets every entry to 0.
        ints.SetArray(null);
        Assert.Equal("[0,0,0,0]", ints.ToJsonString());

        AntiHackLongArray longs = new AntiHackLongArray(2);
        // A negative value and a value past int range both round-trip unchanged.
        longs.SetArray("[-1,6000000000]");
        Assert.Equal("[-1,6000000000]", longs.ToJsonString());
    }

    [Fact]
    public void StaffAndRelicFormulasOnTheShippedRows()
    {
        Play.Start();
        iStaff starter = StaffInfo.Instance.GetInfo[0];
        Assert.Equal(38, starter.GetAttackPoint(4, 0));
        Assert.Equal(86, starter.GetAttackPoint(4, 2));
        Assert.Equal(40, starter.GetUpgradeCost(1, 0));
        Assert.Equal(50, starter.GetUpgradeCost(1, 1));
        Assert.Equal("Strikes for 2.0x damage.", starter.GetSkillDesc());

        Assert.Equal(20f, RelicInfo.Instance.GetPoint(0, 3));

        // An upgrade-cost relic at level 1 takes 5 % off.
        Define._relicIdnr.SetAt(0, 3);
        Define._relicLv.SetAt(0, 1);
        // The base cost of 40 less 5 % is 40 × 0.95 = 38.
        Assert.Equal(38, starter.GetUpgradeCost(1, 0));
        Assert.Equal(new[] { 1, 5, 10, 15, 20 }, StaffInfo.Instance.GetStaffOpenArray()[0..5]);
    }

    [Fact]
    public void AMissionChainAdvancesToItsEndAndIsRebuiltFromTheSavedLevel()
    {
        Play.Start();
        iMission mission = MissionInfo.Instance.GetInfo[4];
        int levels = 1;
        // SetNextMission returns false at the end of the chain. While it returns true, the entry
        // for type 4 is replaced by one a level higher.
        while (MissionInfo.Instance.SetNextMission(mission))
        {
            Assert.Equal(mission.Lv + 1, MissionInfo.Instance.GetInfo[4].Lv);
            mission = MissionInfo.Instance.GetInfo[4];
            levels++;
        }
        // From level 1, two advances reach the end, which is three levels in all, and the last has
        // NextIndex 0.
        Assert.Equal(3, levels);
        Assert.Equal(0, mission.NextIndex);

        // A saved level of 9 lies past the chain's end, and the rebuild maps it back to the final
        // entry.
        Define._missionLv.SetAt(4, 9);
        MissionInfo.Instance.Clear();
        Assert.Equal(mission, MissionInfo.Instance.GetInfo[4]);
        // Entry i of the rebuilt list has Type i.
        Assert.All(MissionInfo.Instance.GetInfo.Select((m, type) => m.Type == type), Assert.True);
    }

    [Fact]
    public void RandomRelicsAreNeverOwnedTwiceAndStopWhenAllAreOwned()
    {
        Play.Start();
        // 28 slots leave room for every relic, so every call can place one.
        Define._relicSlotCount.Int = 28;
        int count = RelicInfo.Instance.GetInfo.Count;
        for (int i = 0; i < count; i++)
            Assert.True(RelicInfo.Instance.CreateRandom() > 0);
        // Each id from 1 to count appears exactly once among the owned slots.
        Assert.Equal(Enumerable.Range(1, count), Define._relicIdnr.ToIntArray().Take(count).OrderBy(id => id));
        // Once all relics are owned, CreateRandom returns 0 and raises the relic notice flag.
        Assert.Equal(0, RelicInfo.Instance.CreateRandom());
        Assert.True(GameMain._RelicNotic);

        // With no slots at all, it also returns 0.
        Define._relicIdnr.SetArray(null);
        Define._relicSlotCount.Int = 0;
        Assert.Equal(0, RelicInfo.Instance.CreateRandom());
    }
}
