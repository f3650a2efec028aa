/*
 * Holds the hit points and animation of the active enemy. initialize sets HP from the level, and
 * SetDamage subtracts from it. When HP reaches zero, SetDamage spawns an appear effect, advances
 * the stage, counts the kill and plays a death sound. HP is kept in AntiHackLong wrappers that
 * Awake creates, so initialize and SetDamage depend on Awake having run. FixedUpdate applies
 * poison ticks. SetAnim only records a clip name, and OnGUI later plays it.
 */
using UnityEngine;
using EasyMotion2D;
using GameDefine;

public class GEnemy : GObject
{
    public enum eBossType
    {
        Normal,
        Middle,
        Big
    }
    /// <summary>
    /// Set in OnEnable, so Instance refers to whichever enemy was enabled most recently. SetDamage
    /// places the death effect at that enemy's position, not at its own.
    /// </summary>
    static GEnemy m_instance;
    public static GEnemy Instance { get { return m_instance; } }

    int m_Lv;
    string m_strName = string.Empty;
    public long hpPoint
    {
        get { return m_hpPoint.Long; }
        set { m_hpPoint.Long = value; }
    }
    public long hpPointMax
    {
        get { return m_hpPointMax.Long; }
    }

    AntiHackLong m_hpPoint;
    AntiHackLong m_hpPointMax;

    SpriteAnimation m_anim;
    EasyMotion2D.SpriteRenderer m_render;

    Vector3 m_origin;
    public int GetLv { get { return m_Lv; } }
    public string GetName { get { return m_strName; } }

    float m_timerPoison;
    eBossType m_bossType;

    void Awake()
    {
        m_hpPoint = new AntiHackLong(0);
        m_hpPointMax = new AntiHackLong(0);
        m_anim = GetComponent<SpriteAnimation>();
        m_render = GetComponent<EasyMotion2D.SpriteRenderer>();
    }
    void OnEnable()
    {
        m_instance = this;
    }
    /// <summary>
    /// A specialModeHp of 0 means base HP comes from the stage table at index lv-1; any other value
    /// replaces the table. Every 100th level multiplies it by 5 (Big) and other 10th levels by 3
    /// (Middle). For example, lv 20 with table HP 1000 gives 3000 before GetLastEnemyHP adjusts it.
    /// When lv is 0 or less, m_bossType keeps its previous value.
    /// </summary>
    public void initialize( long specialModeHp, string strName, int lv )
    {
        m_strName = strName;
        m_Lv = lv;
        m_origin = transform.localPosition;

        long hp = 0;

        if (specialModeHp == 0)
            hp = StaticData.StageHpInfo.Instance.GetHP(lv-1);
        else
            hp = specialModeHp;
        
        if (lv > 0)
        {
            // The 100 test comes first because every multiple of 100 is also a multiple of 10.
            if (lv % 100 == 0)
            {
                hp = hp * 5;
                m_bossType = eBossType.Big;
            }
            else if (lv % 10 == 0)
            {
                hp = hp * 3;
                m_bossType = eBossType.Middle;
            }
            else
            {
                m_bossType = eBossType.Normal;
            }
        }
        // Current and max HP start equal. The flag passed is true for both Middle and Big levels.
        m_hpPointMax.Long = m_hpPoint.Long = GPlayer.Instance.GetLastEnemyHP(hp, (lv % 10 == 0));
    }
    void Start()
    {

    }

    void FixedUpdate()
    {
        // 현재 State를 확인
        UpdateState();
    }
    void UpdateState()
    {
        // Damage lands whenever the integer part of the timer drops. From 5 seconds that happens
        // at 5→4, 4→3, 3→2, 2→1 and 1→0, giving five ticks, the first on the very first step. At
        // 1000 max HP each tick deals 20.
        if (m_timerPoison > 0f)
        {
            float t = m_timerPoison;
            m_timerPoison -= Time.deltaTime;
            if ((int)t != (int)m_timerPoison)
            {
                long dmg = (long)(hpPointMax*0.02);
                SetDamage(dmg);
            }
            // Clamping to 0 stops the outer check from running again until BeginPoison is called.
            if (m_timerPoison <= 0f)
                m_timerPoison = 0f;
        }
    }
    string m_changeanim = string.Empty;
    string m_currentanim = string.Empty;

    public void BeginPoison()
    {
        // Calling again while poisoned resets the timer to 5 seconds; it does not add to it.
        m_timerPoison = 5f;
    }
    /// <summary>
    /// Builds names such as "Enemy03damage" for m_idnr 3 and "damage". Clearing m_currentanim makes
    /// OnGUI see a difference, so the same clip is replayed from the start.
    /// </summary>
    public void SetAnim( string strName )
    {
        m_currentanim = string.Empty;
        string toAnim = string.Format("Enemy{0:00}{1}", m_idnr, strName);
        if (toAnim != m_currentanim)
            m_changeanim = toAnim;
    }
    public string currentanim { get { return m_currentanim; } }
    /// <summary>
    /// Returns true only for the hit that brings HP to zero. A hit on an enemy already at zero does
    /// nothing and returns false. Any damage below 1 counts as 1.
    /// </summary>
    public bool SetDamage(long p)
    {
        // 죽어있으면, 바로 리턴
        if (hpPoint <= 0)
            return false;

        bool isKilled = false;
        if (p < 1)
            p = 1;

        if (hpPoint > 0)
        {
            hpPoint -= p;
            if (hpPoint <= 0)
            {
                hpPoint = 0;
                GameObject heroAppear = GamePlay.Instance.CreateObjectOfPool("HeroAppear", null);
                // The effect is placed 82 units below the position of the Instance enemy.
                heroAppear.transform.localPosition = Instance.transform.localPosition+new Vector3(0f,-82f,0f);
                heroAppear.transform.localScale = new Vector3(1f, 1f, 1f);
                OnceAnimation once = heroAppear.GetComponent<OnceAnimation>();
                once.initialize(false);

                // HP가 0이 되면 다음 스테이지로 넘어간다
                GamePlay.Instance.panelMain.NextStage(this);
                isKilled = true;
                // The kill counter is bumped and then saved right away.
                Define._killCount.Int++;
				Define.Instance.save_information ("CggIr", false);
                // Normal enemies get one death sound; Middle and Big bosses share the other.
                GamePlay.Instance.play_wave((m_bossType == eBossType.Normal ? "herodie" : "bossdie"), false);
            }
            else
            {
                SetAnim("damage");
				GamePlay.Instance.panelMain.UpdateHPProgress(this);
            }
        }
        return isKilled;
    }
    /// <summary>
    /// OnGUI may run several times per frame, but once the names match the pending clip is started
    /// only once.
    /// </summary>
    void OnGUI()
    {
        if (m_anim != null && m_changeanim != m_currentanim)
        {
            m_currentanim = m_changeanim;
            m_anim.Stop();
            m_anim.Play(m_changeanim);
        }
    }
    void onEndAnimation(string strName)
    {

    }
    void EndDamage(SpriteAnimationEvent evt)
    {
        
    }
    /// <summary>
    /// Animation event callback that tells the main panel to show its damaged effect.
    /// </summary>
    void EndAttack(SpriteAnimationEvent evt)
    {
        GamePlay.Instance.panelMain.CreateDamagedEff();
    }
}
