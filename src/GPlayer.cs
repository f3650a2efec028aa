using System;
using System.Collections.Generic;
using UnityEngine;
using GameDefine;
using StaticData;

/// <summary>
/// The player's battle rules: damage, rewards and every value that relics, shop buffs, skill buffs
/// and the cheat panel change, the battle timers, and mission progress. Created at start and kept
/// across scenes.
/// </summary>
public class GPlayer : MonoBehaviour
{
    /// <summary>Relic rows by the value they raise or lower, in percent unless noted.</summary>
    enum eRelic
    {
        Coin,
        BattlePoint,
        UpgradeCost,
        RebirthCost,
        EnemyHp,
        PuzzleTime,         // seconds
        AttFailDefense,
        FeverPoint,
        SkillPercent,
        FeverTime,          // seconds
        CriticalPercent,
        CriticalDamage,
        Attack,
    }

    public const float BuffTime = 5.0f;

    static GPlayer m_instance;
    public static GPlayer Instance { get { return m_instance; } }

    public float timerAdmob;
    public bool isGamePlaying;
    public float timerNo1MonsterAtt;
    public float timerIngoreAttFailTime;
    public bool isCritical;

    Dictionary<int, GStaff> m_staffs = new Dictionary<int, GStaff>();
    float m_timerFever;
    float m_timerMission;
    float m_timerCritical, m_criticalUp;
    float m_timerCriticalDamage, m_criticalDamageUp;
    float m_timerSkillPer, m_skillPerUp;
    float m_timerAttUp, m_attUp;
    float m_timerAttUpSelf, m_attUpSelf;
    int m_attUpSelfIdnr;
    float m_timerAttUpAttribute, m_attUpAttribute;
    int m_buffAttribute = -1;

    void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    static float Tick(float timer, float elapsed)
    {
        return timer > elapsed ? timer - elapsed : 0.0f;
    }

    void Update()
    {
        float elapsed = Time.deltaTime;
        timerAdmob += elapsed;
        m_timerMission += elapsed;
        if (m_timerMission >= 1.0f)
        {
            m_timerMission = 0.0f;
            UpdateMission();
        }
        // Battle timers stand still while paused or between rounds.
        if (!isGamePlaying || Define._isPause)
            return;
        timerNo1MonsterAtt = Tick(timerNo1MonsterAtt, elapsed);
        timerIngoreAttFailTime = Tick(timerIngoreAttFailTime, elapsed);
        m_timerFever = Tick(m_timerFever, elapsed);
        m_timerCritical = Tick(m_timerCritical, elapsed);
        m_timerCriticalDamage = Tick(m_timerCriticalDamage, elapsed);
        m_timerSkillPer = Tick(m_timerSkillPer, elapsed);
        m_timerAttUp = Tick(m_timerAttUp, elapsed);
        m_timerAttUpSelf = Tick(m_timerAttUpSelf, elapsed);
        m_timerAttUpAttribute = Tick(m_timerAttUpAttribute, elapsed);
    }

    /// <summary>The summed points of the owned relics of that row.</summary>
    float GetRelicPoint(eRelic relic)
    {
        float point = 0.0f;
        for (int i = 0; i < Define._relicIdnr.GetSize(); i++)
        {
            if (Define._relicIdnr.At(i) == (int)relic + 1)
                point += RelicInfo.Instance.GetPoint((int)relic, Define._relicLv.At(i));
        }
        return point;
    }

    static float Active(float timer, float value)
    {
        return timer > 0.0f ? value : 0.0f;
    }

    /// <summary>Resets the round: the team as it stands, no fever and no running buffs.</summary>
    public void Initialize()
    {
        m_staffs.Clear();
        for (int i = 0; i < Define._staffIdnr.GetSize(); i++)
        {
            int idnr = Define._staffIdnr.At(i);
            if (idnr > 0)
                m_staffs[idnr] = new GStaff(idnr);
        }
        timerNo1MonsterAtt = timerIngoreAttFailTime = 0.0f;
        m_timerFever = m_timerCritical = m_timerCriticalDamage = m_timerSkillPer = m_timerAttUp = m_timerAttUpSelf = m_timerAttUpAttribute = 0.0f;
        isCritical = false;
    }

    public GStaff GetStaff(int idnr)
    {
        GStaff staff;
        if (!m_staffs.TryGetValue(idnr, out staff))
            m_staffs[idnr] = staff = new GStaff(idnr);
        return staff;
    }

    /// <summary>The cell code (staff id) of the team member with the highest attack.</summary>
    public int GetStaffStrongerst()
    {
        int best = 0;
        foreach (GStaff staff in m_staffs.Values)
        {
            if (best == 0 || staff.attack > GetStaff(best).attack)
                best = staff.db.Index + 1;
        }
        return best;
    }

    public long GetLastUpgradeCost(long cost)
    {
        return (long)(cost * (1.0f - GetRelicPoint(eRelic.UpgradeCost) * 0.01f));
    }

    public int GetLastRebirthBattlePoint(int cost)
    {
        return (int)(cost * (1.0f - GetRelicPoint(eRelic.RebirthCost) * 0.01f));
    }

    /// <summary>The cheat panel's switch makes every enemy die at one hit; its multiplier adds HP.</summary>
    public long GetLastEnemyHP(long hp, bool isBoss)
    {
        if (UIPanelCheat._EnemyHp > 0)
            return 1;
        double last = hp * (1.0 - GetRelicPoint(eRelic.EnemyHp) * 0.01) * (1.0 + UIPanelCheat._HpMultiply);
        return Math.Max((long)last, 1);
    }

    public long GetCoinOfReward(int stage)
    {
        return 5 + stage * 2;
    }

    public int GetBattlePointOfReward(int stage)
    {
        return 1 + stage / 10;
    }

    /// <summary>Bosses pay double; coin relics add their percent and the coin buff doubles.</summary>
    public long GetLastObtainCoin(long coin, bool isBoss)
    {
        double last = coin * (isBoss ? 2 : 1) * (1.0 + GetRelicPoint(eRelic.Coin) * 0.01);
        return (long)(Define._buff.At(0) != 0 ? last * 2 : last);
    }

    public int GetLastObtainBattlePoint(int bp, bool isBoss)
    {
        double last = bp * (isBoss ? 2 : 1) * (1.0 + GetRelicPoint(eRelic.BattlePoint) * 0.01);
        return (int)(Define._buff.At(1) != 0 ? last * 2 : last);
    }

    public float GetLastPuzzleTime(bool isSpecial)
    {
        return (isSpecial ? 20.0f : 10.0f) + GetRelicPoint(eRelic.PuzzleTime);
    }

    public float GetLastAttFailDefensePercent()
    {
        return GetRelicPoint(eRelic.AttFailDefense);
    }

    public float GetLastFeverIncreasePoint()
    {
        return 5.0f * (1.0f + GetRelicPoint(eRelic.FeverPoint) * 0.01f);
    }

    public float GetLastRunSkillPercent()
    {
        return 5.0f + Active(m_timerSkillPer, m_skillPerUp) + GetRelicPoint(eRelic.SkillPercent);
    }

    /// <summary>Starts fever and returns its length in seconds.</summary>
    public float BeginFeverMode()
    {
        m_timerFever = 5.0f + GetRelicPoint(eRelic.FeverTime);
        return m_timerFever;
    }

    public float GetFeverTime()
    {
        return m_timerFever;
    }

    public void BeginCriticalBuff(int idnr)
    {
        m_criticalUp = GetStaff(idnr).db.GetSkillPoint((int)eSkillType.CriticalPerUp) * 0.01f;
        m_timerCritical = BuffTime;
    }

    public void BeginCriticalDamageBuff(int idnr)
    {
        m_criticalDamageUp = GetStaff(idnr).db.GetSkillPoint((int)eSkillType.CriticalDamageUp) * 0.01f;
        m_timerCriticalDamage = BuffTime;
    }

    public void BeginSkillPerUpBuff(int idnr)
    {
        m_skillPerUp = GetStaff(idnr).db.GetSkillPoint((int)eSkillType.SkillPerUp) * 0.01f;
        m_timerSkillPer = BuffTime;
    }

    /// <summary>AttackUp raises the whole team, AttackUpSelf only the staff that ran it.</summary>
    public void BeginAttUpBuff(int idnr)
    {
        iStaff db = GetStaff(idnr).db;
        if (db.GetSkillPoint((int)eSkillType.AttackUp) > 0)
        {
            m_attUp = db.GetSkillPoint((int)eSkillType.AttackUp) * 0.01f;
            m_timerAttUp = BuffTime;
        }
        if (db.GetSkillPoint((int)eSkillType.AttackUpSelf) > 0)
        {
            m_attUpSelfIdnr = idnr;
            m_attUpSelf = db.GetSkillPoint((int)eSkillType.AttackUpSelf) * 0.01f;
            m_timerAttUpSelf = BuffTime;
        }
    }

    public void BeginAttUpAttribute(int idnr, int attribute)
    {
        m_buffAttribute = attribute;
        m_attUpAttribute = GetStaff(idnr).db.GetSkillPoint((int)eSkillType.AttUpType1 + attribute) * 0.01f;
        m_timerAttUpAttribute = BuffTime;
    }

    /// <summary>
    /// One hit of staff idnr: its attack with the team bonus, the running attack buffs, the attack
    /// relics and 1% more for every combo, doubled or more on a critical. The enemy takes it and
    /// the number shows; on a kill EnemyKilled runs first, so it reads the stage before NextStage
    /// raises it.
    /// </summary>
    public long PuzzleAttack(int idnr, bool isSkill, int combo, int stage)
    {
        GStaff staff = GetStaff(idnr);
        float percent = 100.0f + GetRelicPoint(eRelic.Attack) + Active(m_timerAttUp, m_attUp);
        if (idnr == m_attUpSelfIdnr)
            percent += Active(m_timerAttUpSelf, m_attUpSelf);
        if (staff.db.Attribute == m_buffAttribute)
            percent += Active(m_timerAttUpAttribute, m_attUpAttribute);
        double damage = staff.attack * StaffInfo.Instance.GetTeamBonusAttPoint() * percent * 0.01 * (1.0 + combo * 0.01);

        float criticalPercent = 10.0f + Active(m_timerCritical, m_criticalUp) + GetRelicPoint(eRelic.CriticalPercent);
        isCritical = UnityEngine.Random.Range(0.0f, 100.0f) < criticalPercent;
        if (isCritical)
            damage *= 2.0 * (1.0 + (Active(m_timerCriticalDamage, m_criticalDamageUp) + GetRelicPoint(eRelic.CriticalDamage)) * 0.01);
        long dmg = Math.Max((long)damage, 1);

        GEnemy enemy = GEnemy.Instance;
        if (enemy == null || enemy.hpPoint <= 0)
            return dmg;
        UIPanelPuzzle panel = GamePlay.Instance.panelMain;
        if (enemy.hpPoint <= dmg)
            panel.EnemyKilled();
        enemy.SetDamage(dmg);
        panel.ShowDamageText(dmg, isCritical, false);
        return dmg;
    }

    /// <summary>
    /// Marks every mission whose count is reached as ready to claim, saves, and shows its banner in
    /// the scene that is open.
    /// </summary>
    public void UpdateMission()
    {
        GameScene scene = GameMain.Instance != null ? (GameScene)GameMain.Instance : GamePlay.Instance;
        if (scene == null)
            return;
        int[] counts =
        {
            Define._killCount.Int, Define._bestStageNo.Int, Define._comboGreatestCount.Int, Define._comboCumulateCount.Int,
            Define._rebirthCount.Int, Define._relicHaveCount.Int, Define._snsShareCount.Int,
        };
        List<iMission> missions = MissionInfo.Instance.GetInfo;
        for (int type = 0; type < missions.Count; type++)
        {
            if (Define._missionComplete.At(type) != 0 || counts[type] < missions[type].MissionCnt.Int)
                continue;
            Define._missionComplete.SetAt(type, 1);
            Define.Instance.save_information("CggIp");
            scene.GetPanel<UIPanelMissionComplete>("PanelMissionComplete").Show(missions[type]);
            if (GameMain.Instance != null)
                GameMain.Instance.panelMain.SetNewNoticMission();
        }
    }
}

/// <summary>One team member in battle: its staff row, level and rebirth level.</summary>
public class GStaff
{
    public iStaff db;
    public int lv;
    public int rebirthLv;

    public GStaff(int idnr)
    {
        db = StaffInfo.Instance.GetInfo[idnr - 1];
        lv = StaffInfo.Instance.GetStaffLv(idnr);
        rebirthLv = StaffInfo.Instance.GetRebirthLv(idnr);
    }

    public long attack
    {
        get { return db.GetAttackPoint(lv, rebirthLv); }
    }
}
