/*
 * Runs a two-button tap puzzle battle. Ten lane rows are kept in parallel left, right and lock
 * lists, and a press on the side that holds an army value attacks the current enemy through
 * GPlayer. That press also clears the front row once its lock count is used up, and builds combo
 * and fever. A wrong press breaks the combo and costs time. Show reads the static mode and begin
 * stage, resets everything through StopGame, then enables the buttons and spawns the first enemy.
 * Update drains the round timer, ticks buff icons and fever, and opens a result panel when time
 * runs out, while EnemyKilled and NextStage pay for and replace each defeated enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIPanelPuzzle : UIPanelBasic
{
    /// <summary>
    /// Story counts up from _BeginStage and scales the timer drain by press count; Special plays
    /// the queued special-world stages and refills the timer at every stage.
    /// </summary>
    public enum eBattleMode
    {
        Special,
        Story
    }
    /// <summary>
    /// _Mode and _BeginStage are read only by Show, so they must be set before it runs; Start calls
    /// Show once by itself.
    /// </summary>
    public static eBattleMode _Mode;
	public static int _BeginStage;
    /// <summary>
    /// In Story, a wrong press at or above this combo offers the bead continue panel instead of
    /// going straight to ComboMiss.
    /// </summary>
    private int ComboBeadMax = 100;

    [SerializeField]
    private GameObject  m_btnLeft;	    // 왼쪽 버튼
    [SerializeField]
    private GameObject  m_btnRight;		// 오른쪽 버튼
    [SerializeField]
    private GameObject m_btnPause;      // 설정 버튼
    [SerializeField]
    private Animation   m_animLeft;
    [SerializeField]
    private Animation   m_animRight;
	/// <summary>
	/// Row visuals for lanes 0 to 9, filled by SetPuzzleTexture from the same indices as the lane
	/// lists.
	/// </summary>
	[SerializeField]
	private UIPuzzleSlot[]  m_texLeft;
	[SerializeField]
	private UIPuzzleSlot[]  m_texRight;
    [SerializeField]
    private MemoryPoolPrefabs m_poolTxtDamageNum;
    [SerializeField]
    private MemoryPoolPrefabs m_poolTxtDamageNumCritical;
    [SerializeField]
    private MemoryPoolPrefabs m_poolTxtDamageNumSkill;
	[SerializeField]
	private UISprite        m_progressHP;
	[SerializeField]
	private UISprite        m_progressFever;
	[SerializeField]
    private Transform       m_progressFeverPoint;
    [SerializeField]
    private GameObject      m_feverGlow;
    [SerializeField]
    private GameObject      m_obDarkness;
    [SerializeField]
    private ObjectShake     m_obShake;
    [SerializeField]
    private UICurse         m_obCurse;
    /// <summary>
    /// Buff icon slots; every loop over them runs from 0 to 4, so the array needs at least five
    /// entries.
    /// </summary>
    [SerializeField]
    private UIRuntimeIcon[] m_obRuntimeBuf;
    [SerializeField]
    private Animation       m_animDamaged;
    [SerializeField]
    private UILabel         m_strComboBead;
    [SerializeField]
    private UISprite        m_sprTime;
    [SerializeField]
    private UISprite        m_sprTimeLight;
    [SerializeField]
    private Animation       m_animTimeLight;
    [SerializeField]
    private GameObject[]    m_obBuff;
    [SerializeField]
    private UICombo         m_obCombo;
    [SerializeField]
    private UISprite        m_sprStaminaGageFore;
    /// <summary>
    /// Four digit sprites for the stage number, which is why UpdateLabel caps the shown value at
    /// 9999.
    /// </summary>
    [SerializeField]
    private UISprite[]       m_strStageNo;

    /// <summary>
    /// Story enemy pool: refilled with 15 numbers when empty and drawn from without replacement, so
    /// each number appears once per refill.
    /// </summary>
    private List<int>   m_arrEnemys     = new List<int>();
	/// <summary>
	/// Parallel lane lists, one entry per row, and row 0 is the row the buttons answer. A value of
	/// 0 is empty, -1 is a curse block, and a positive value is an army value, with 1000 stripped
	/// from values of 1000 and up before use. m_arrLockCnt holds how many presses a row still
	/// needs.
	/// </summary>
	private List<int>   m_arrLPuzzle   	= new List<int>();
	private List<int>   m_arrRPuzzle   	= new List<int>();
	private List<int>   m_arrLockCnt    = new List<int>();
	private List<string> m_arrRuntimeName = new List<string>();
    /// <summary>
    /// Scratch lists, used only inside SortRuntimeIcon.
    /// </summary>
    private List<float> arrRuntimeTime = new List<float>();
    private List<UIRuntimeIcon.eType> arrRuntimeType = new List<UIRuntimeIcon.eType>();
    private bool        m_isRunning     = false;
    /// <summary>
    /// Grace time after a paid continue; while it is above zero, Update does not drain
    /// m_timerLimit.
    /// </summary>
    private float       m_timerComboBeadTime  = 0.0f;

    /// <summary>
    /// Presses made outside fever; GetTimeLine turns this count into the Story drain rate.
    /// </summary>
    private int        m_touchCount     = 0;
    private float      m_timerLimit     = 0.0f;
    private float      m_timerLimitMax  = 0.0f;
    private float      m_feverMaxtime   = 0.0f;
    /// <summary>
    /// m_isStop marks a finished round, either on time out or when no special stages remain.
    /// m_isPuzzlePlay marks that Show has completed. Both gate Update and the buttons.
    /// </summary>
    private bool       m_isStop         = false;
    private bool       m_isPuzzlePlay   = false;
    private AntiHackInt m_stageNo;
    private AntiHackInt m_comboCount;
    private AntiHackLong m_coin;
    private AntiHackInt m_battlePoint;
    /// <summary>
    /// Bead cost of the next continue: StopGame resets it to 1, and each paid continue raises it by
    /// one.
    /// </summary>
    private AntiHackInt m_combobeadCnt;
    /// <summary>
    /// Fever gauge from 0 to 100. Outside fever, correct presses fill it; during fever, Update
    /// recomputes it from the remaining fever time.
    /// </summary>
    private float m_feverPoint          = 0;
    private GameObject m_obFever         = null;
    /// <summary>
    /// Set by StopGame so that the next Update samples both lane animations back to their first
    /// frame.
    /// </summary>
    private bool      m_isRewind         = false;
    /// <summary>
    /// While this is above zero no skill roll happens; DoSkill sets it to 2 seconds.
    /// </summary>
    private float     m_timerIgnoreSkill = 0.0f;
    /// <summary>
    /// While this is above zero presses are ignored; ComboMiss sets it to 1 second when the enemy's
    /// hit is not blocked.
    /// </summary>
    private float     m_timerDamaged     = 0.0f;
    /// <summary>
    /// Army values (staff Index + 1) of the equipped staff, rebuilt by Show; AddPuzzleLine draws
    /// lane values from it.
    /// </summary>
    private List<int> m_armies = new List<int>();
    /// <summary>
    /// Stones dropped this round; EnemyKilled stops dropping them at five, and StopGame resets the
    /// count.
    /// </summary>
    private int       m_getStoneCount = 0;
    private eBattleMode m_mode;
    private StaticData.iSpecialWorld m_specWrd;
    private ObscuredInt m_startStage;

    public int combobeadCnt
    {
        get { return m_combobeadCnt.Int; }
        set {m_combobeadCnt.Int = value;}
    }
    public GameObject obDarkness
    {
        get { return m_obDarkness; }
    }
    /// <summary>
    /// Opens the pause panel when the application pauses while round time remains; after the round
    /// ends m_timerLimit is zero and nothing opens.
    /// </summary>
    void OnApplicationPause(bool isPause) 
    {
        if (isPause)
        {
            if (m_timerLimit > 0.0f)
            {
                UIPanelPause panel = GamePlay.Instance.GetPanel<UIPanelPause>("PanelPause");
                panel.Show();
            }
        }
    }
    /// <summary>
    /// Creates the AntiHack counters that StopGame writes; Start reaches StopGame through Show, so
    /// Awake must run first.
    /// </summary>
    void Awake()
	{
        GameDefine.Define.Instance.AddPressEventListener(m_btnLeft,  onClickPuzzleAction);
		GameDefine.Define.Instance.AddPressEventListener(m_btnRight, onClickPuzzleAction);
        GameDefine.Define.Instance.AddClickEventListener(m_btnPause, onClickPause);
        m_comboCount = new AntiHackInt(0);
        m_coin = new AntiHackLong(0);
        m_battlePoint = new AntiHackInt(0);
        m_combobeadCnt = new AntiHackInt(0);
        m_stageNo = new AntiHackInt(0);
	}
	// Use this for initialization
	void Start () 
	{
        for (int i = 0; i < 5; ++i)
        {
            m_obRuntimeBuf[i].gameObject.SetActive(false);
        }
        Show();
	}
    void OnEnable()
    {
        // Frame rate is set to 40 or 35 by the quality flag while the panel is enabled.
        Application.targetFrameRate = GameDefine.Define._enablequality ? 40 : 35;
    }
    void OnDisable()
    {
        // Restores the click interval that StopGame lowers to 0.1 during play.
        UIEventListener._ClickMaxTime = 0.4f;

        // Cancels a pending ShowResultSpecial that CreateEnemy scheduled.
        CancelInvoke();
    }
    // Update is called once per frame
    void Update()
    {
        if (m_once == false)
            m_once = true;
        if (m_isRewind)
        {
            m_isRewind = false;
            m_animLeft.clip.SampleAnimation(m_animLeft.gameObject, 0.0f);
            m_animRight.clip.SampleAnimation(m_animRight.gameObject, 0.0f);
        }
        // Nothing below runs before Show completes, after the round ends, or while the global
        // pause flag is set, for example during the special-mode notice.
        if (m_isPuzzlePlay == false || m_isStop || GameDefine.Define._isPause)
            return;

        // The back key opens the pause panel only when no other panel is enabled.
        if (isClickBackSpaceKey() && GamePlay.Instance.GetEnablePanelCount() == 0)
        {
            UIPanelPause panel = GamePlay.Instance.GetPanel<UIPanelPause>("PanelPause");
            panel.Show();
        }
        var elapsed = Time.deltaTime;

        if (m_timerIgnoreSkill > 0.0f)
        {
            m_timerIgnoreSkill -= elapsed;
            if (m_timerIgnoreSkill <= 0.0f)
                m_timerIgnoreSkill = 0.0f;
        }

        if (m_timerComboBeadTime > 0.0f)
        {
            m_timerComboBeadTime -= elapsed;
            if (m_timerComboBeadTime <= 0.0f)
                m_timerComboBeadTime = 0.0f;
        }

        // Ticks each visible buff icon. When one expires it is hidden, the rest are packed down,
        // and the loop stops, because packing moves icons between slots. At most one icon expires
        // per frame.
        for (int n = 0; n < 5; ++n)
        {
            if (m_obRuntimeBuf[n].gameObject.activeSelf && m_obRuntimeBuf[n].UpdateTimer())
            {
                m_obRuntimeBuf[n].gameObject.SetActive(false);
                SortRuntimeIcon();
                break;
            }
        }

		var feverTime = GPlayer.Instance.GetFeverTime();
        // During fever the Story timer is frozen while Special keeps draining, and the bead grace
        // freezes both. The Story drain is scaled: after 200 presses outside fever it falls about
        // 2.85 seconds per real second.
        if (feverTime <= 0.0f || m_mode == eBattleMode.Special)
        {
            if (m_timerComboBeadTime <= 0.0f)
            {
                if (m_mode == eBattleMode.Story)
                    m_timerLimit -= elapsed * GetTimeLine(m_touchCount);
                else
                    m_timerLimit -= elapsed;   
            }
            // On time out the round ends and the mode's result panel opens; Special passes false
            // here, while ShowResultSpecial passes true.
            if (m_timerLimit <= 0.0f)
            {
                m_isStop = true;
                m_timerLimit = 0.0f;
                GPlayer.Instance.isGamePlaying = false;
                if (m_mode == eBattleMode.Story)
                {
                    UIPanelPuzzleResult panel = GamePlay.Instance.GetPanel<UIPanelPuzzleResult>("PanelPuzzleResult");
                    panel.Show(m_startStage, m_stageNo.Int, m_coin.Long, m_battlePoint.Int);
                }
                else
                {
                    UIPanelSpecialResult panel = GamePlay.Instance.GetPanel<UIPanelSpecialResult>("PanelSpecialResult");
                    panel.Show(m_specWrd, false, m_stageNo.Int, m_coin.Long, m_battlePoint.Int);
                }
            }
        }
        // The gauge shows the value from before this frame's recomputation below.
        m_progressFever.fillAmount = m_feverPoint / 100.0f;
        if (feverTime > 0.0f)
        {
            // The gauge is derived from the remaining fever time against the length GPlayer
            // returned when fever began.
            m_feverPoint = GameDefine.Define.Instance.GetLinderFloat(0.0f, 100.0f, 0.0f, m_feverMaxtime, feverTime);
        }
        else
        {
            // When fever ends, the fever fire and glow are hidden once and the time light returns
            // to its default wrap mode.
            if (m_obFever != null)
            {
                if (m_obFever.activeSelf)
                {
                    m_obFever.SetActive(false);
                    m_feverGlow.SetActive(false);
                    m_animTimeLight.wrapMode = WrapMode.Default;
                }
            }
        }

        if (m_timerDamaged > 0.0f)
        {
            m_timerDamaged -= elapsed;
            if (m_timerDamaged <= 0.0f)
            {
                m_timerDamaged = 0.0f;
            }
        }

        UpdateTime();
    }
    /// <summary>
    /// Hit feedback: restarts the damage animation from its start, plays the sound and shakes the
    /// panel.
    /// </summary>
    public void CreateDamagedEff()
    {
        m_animDamaged.gameObject.SetActive(true);
        m_animDamaged.Stop();
        m_animDamaged.Play();
        GamePlay.Instance.play_wave("heroattack");
        m_obShake.PlayObjectShake(10.0f, 50.0f, 5);
    }
    /// <summary>
    /// Packs the still-active icons into the lowest slots in their original order and keeps their
    /// remaining times and types.
    /// </summary>
    void SortRuntimeIcon()
    {
        m_arrRuntimeName.Clear();
        arrRuntimeTime.Clear();
        arrRuntimeType.Clear();

        for (int n = 0; n < 5; ++n)
        {
            if (m_obRuntimeBuf[n].gameObject.activeSelf)
            {
                m_arrRuntimeName.Add(m_obRuntimeBuf[n].spriteName);
                arrRuntimeTime.Add(m_obRuntimeBuf[n].timerLimit);
                arrRuntimeType.Add(m_obRuntimeBuf[n].GetType);
            }
        }
        for (int n = 0; n < 5; ++n)
        {
            m_obRuntimeBuf[n].gameObject.SetActive(n < m_arrRuntimeName.Count);
            if (m_obRuntimeBuf[n].gameObject.activeSelf)
            {
                m_obRuntimeBuf[n].Initialize(arrRuntimeType[n], arrRuntimeTime[n], m_arrRuntimeName[n], m_arrRuntimeName[n]);
            }
        }
    }
    /// <summary>
    /// Fills the first hidden slot; when all five slots are showing, the new icon is dropped.
    /// </summary>
    public void CreateRuntimeIcon(UIRuntimeIcon.eType type, float fTime, string fore)
    {
        for (int n = 0; n < 5; ++n)
        {
            if (!m_obRuntimeBuf[n].gameObject.activeSelf)
            {
                m_obRuntimeBuf[n].gameObject.SetActive(true);
                m_obRuntimeBuf[n].Initialize(type, fTime, fore, fore);
                break;
            }
        }
    }
    /// <summary>
    /// Shows the bead count and the 1-based stage as digit sprites. For example, m_stageNo 41 gives
    /// "42": slots 0 and 1 show stn_4 and stn_2, and slots 2 and 3 are hidden.
    /// </summary>
    public void UpdateLabel()
    {
        m_strComboBead.text = GameDefine.Define._beadCount.Int.ToString();
        int n = m_stageNo.Int + 1;

        if (n > 9999)
            n = 9999;
        // Special shows at most 10.
        if (m_mode == eBattleMode.Special && n > 10)
            n = 10;
        char[] arr = n.ToString().ToCharArray();

        for (int i = 0; i < 4; ++i)
        {
            m_strStageNo[i].gameObject.SetActive(i < arr.Length);
            if (m_strStageNo[i].gameObject.activeSelf)
            {
                m_strStageNo[i].spriteName = "stn_" + arr[i];
            }
        }
    }
    public void UpdateHPProgress(GEnemy mb)
    {
		// The double cast keeps the ratio fractional.
		m_progressHP.fillAmount = (float)((double)mb.hpPoint / mb.hpPointMax);
    }
    /// <summary>
    /// Resets all round state for m_mode, which Show sets beforehand. It hides the lane buttons,
    /// which Show re-enables, and lays 10 fresh rows, the count SetPuzzleTexture reads.
    /// </summary>
    public void StopGame(int beginStage = 0)
    {
        m_obCombo.ShowCombo(0);
        m_once = false;
        if (m_mode == eBattleMode.Story)
            m_stageNo.Int = beginStage;
        else
            m_stageNo.Int = 0;
        if (m_obFever != null)
            m_obFever.SetActive(false);
        if(GEnemy.Instance != null)
            GEnemy.Instance.gameObject.SetActive(false);
        m_feverGlow.SetActive(false);
        // Shorter click interval during play; OnDisable restores it to 0.4.
        UIEventListener._ClickMaxTime = .1f;
        // The first continue of a round costs 1 bead.
        m_combobeadCnt.Int = 1;
        m_getStoneCount = 0;
        m_timerDamaged = 0.0f;
        m_feverPoint = 0.0f;
        m_isStop = false;
        m_isRewind = true;
        m_isPuzzlePlay = false;
        // The same full time seeds both current and maximum, so the timer sprites start full.
        m_timerLimit = m_timerLimitMax = GPlayer.Instance.GetLastPuzzleTime(m_mode == eBattleMode.Special);
        m_comboCount.Int = 0;
        m_battlePoint.Int = 0;
        m_coin.Long = 0;
        m_animLeft.GetComponent<OnceAnimation>().onEndAnimation = onPuzzleAnimationEnd;
        m_animRight.GetComponent<OnceAnimation>().onEndAnimation = onPuzzleAnimationEnd;
        m_arrLPuzzle.Clear();
        m_arrRPuzzle.Clear();
        m_arrLockCnt.Clear();
        for (int n = 0; n < 10; ++n)
        {
            AddPuzzleLine();
        }
		SetPuzzleTexture();
        UpdateTime();
        m_animDamaged.gameObject.SetActive(false);
        m_obDarkness.SetActive(false);
        m_btnLeft.SetActive(false);
        m_btnRight.SetActive(false);
        m_obCurse.Initialize(false);
    }
    public void Show()
    {
        // The mode is latched here; changing _Mode later does not affect the running round.
        m_mode = _Mode;
        m_touchCount = 0;
        m_sprTime.color = m_mode == eBattleMode.Story ? Color.white : Color.red;
        for (int i = 0; i < 5; ++i)
        {
            m_obRuntimeBuf[i].gameObject.SetActive(false);
        }
        m_armies.Clear();
        // Empty slots (idnr 0 or less) are skipped; StaffInfo is indexed with idnr - 1.
        for (int n = 0; n < GameDefine.Define._staffIdnr.GetSize(); ++n)
        {
            int idnr = GameDefine.Define._staffIdnr.At(n);
            if (idnr > 0)
            {
                StaticData.iStaff staff = StaticData.StaffInfo.Instance.GetInfo[idnr - 1];
                m_armies.Add(staff.Index + 1);
            }
        }
        // The Story result panel gets this start stage together with the final stage.
        m_startStage = m_mode == eBattleMode.Story ? _BeginStage : 0;
        // StopGame must run before the buttons are enabled and the first enemy is created, because
        // it rebuilds the lanes and clears the counters.
        // GPlayer is reset first, so the lanes are laid without the last round's fever.
        GPlayer.Instance.Initialize();
        StopGame(_BeginStage);
        UpdateLabel();
        ActiveBuff();
        m_isPuzzlePlay = true;
        m_btnLeft.SetActive(true);
        m_btnRight.SetActive(true);
        CreateEnemy();
        GPlayer.Instance.isGamePlaying = true;
        ShowTutorial();
        m_obShake.SetShakeObject(m_obShake.gameObject);
        m_obShake.SetOriginPosition(Vector3.zero);
    }
    void SpecialModeNoticCallback()
    {
        GameDefine.Define._isPause = false;
    }
    /// <summary>
    /// Shows the first two buff markers for non-zero _buff entries.
    /// </summary>
    public void ActiveBuff()
    {
        for (int n = 0; n < 2; ++n)
        {
            m_obBuff[n].gameObject.SetActive(GameDefine.Define._buff.At(n) != 0);
        }
    }
    /// <summary>
    /// The presence of each PlayerPrefs key marks a message as shown; the stored number is not read
    /// here. The special notice pauses play through _isPause until its callback clears it.
    /// Otherwise the tutorial panel opens once, in either mode.
    /// </summary>
    void ShowTutorial()
    {
        if (m_mode == eBattleMode.Special && PlayerPrefs.HasKey("NoticSpecial") == false)
        {
            GameDefine.Define._isPause = true;
            PlayerPrefs.SetInt("NoticSpecial", 560);
            GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("SpecialModeNotic"), SpecialModeNoticCallback);
        }
        else if (PlayerPrefs.HasKey("TutorialPuzzle") == false)
        {
            PlayerPrefs.SetInt("TutorialPuzzle", 480);
            UIPanelTutorial panel = GamePlay.Instance.GetPanel<UIPanelTutorial>("PanelTutorial");
            panel.Show();
        }
    }
    /// <summary>
    /// Called with the defeated enemy, which is hidden before the next one spawns. Special refills
    /// the timer for every stage; Story carries the remaining time over.
    /// </summary>
    public void NextStage(GEnemy enemy)
    {
        ++m_stageNo.Int;
        enemy.gameObject.SetActive(false);
        CreateEnemy();
        if (m_mode == eBattleMode.Special)
        {
            m_timerLimit = m_timerLimitMax = GPlayer.Instance.GetLastPuzzleTime(true);
        }
        UpdateLabel();
    }
    /// <summary>
    /// Scheduled by CreateEnemy one second after the special list runs out.
    /// </summary>
    void ShowResultSpecial()
    {
        m_isStop = true;
        m_timerLimit = 0.0f;
        GPlayer.Instance.isGamePlaying = false;
        UIPanelSpecialResult panel = GamePlay.Instance.GetPanel<UIPanelSpecialResult>("PanelSpecialResult");
        panel.Show(m_specWrd, true, m_stageNo.Int, m_coin.Long, m_battlePoint.Int);
    }
    void CreateEnemy()
    {
        float scaleX = 1.0f;
        int realstage = 0;
        int enemyNo = 0;
        if (m_mode == eBattleMode.Story)
        {
            realstage = m_stageNo.Int + 1;
            if (m_arrEnemys.Count <= 0)
            {
                // The range is picked only when the pool is refilled. Stage 150 gives 150, so 15
                // to 29; stage 200 gives 0, so 0 to 14. Leftovers of one range can still be drawn
                // after the range changes.
                int no = realstage % 200;
                if (no <= 100)
                {
                    for (int n = 0; n < 15; ++n)
                    {
                        m_arrEnemys.Add(n);
                    }
                }
                else
                {
                    for (int n = 15; n < 30; ++n)
                    {
                        m_arrEnemys.Add(n);
                    }
                }
            }
            int rand = Random.Range(0, m_arrEnemys.Count);
            enemyNo = m_arrEnemys[rand];
            // Boss overrides: stage 100 gives boss[1] = 36, stage 10 gives 30, and stage 110 gives
            // {35, 33, 34}[2] = 34. The random pick is still removed from the pool.
            if (realstage % 100 == 0)
            {
                int[] boss = { 38, 36, 37 };
                enemyNo = boss[realstage % 3];
                scaleX = 1.2f;
            }
            else
            if (realstage % 10 == 0)
            {
                scaleX = 1.1f;
                int no = realstage % 200;
                if (no <= 100)
                {
                    int[] boss = { 32, 30, 31 };
                    enemyNo = boss[realstage % 3];
                }
                else
                {
                    int[] boss = { 35, 33, 34 };
                    enemyNo = boss[realstage % 3];
                }    
            }
            m_arrEnemys.RemoveAt(rand);
        }
        else
        {
            // With no queued stages the round stops and the result opens after one second; no
            // enemy is spawned.
            if (UIPanelModeSelect._arrSpecialStage.Count <= 0)
            {
                m_isStop = true;
                Invoke("ShowResultSpecial", 1.0f);
                return;
            }
            m_specWrd = UIPanelModeSelect._arrSpecialStage[0];
            realstage = m_specWrd.StageNo;
            // For example, world 2 stage 7 gives 100 + 1 + 4 = 105, and world 1 stage 20 gives
            // 103.
            enemyNo = (realstage % 10 == 0) ? 103 : 100 + (realstage % 3);
            scaleX = (realstage % 10 == 0) ? 1.2f : 1.1f;
            enemyNo += (m_specWrd.WorldNo - 1) * 4;
            UIPanelModeSelect._arrSpecialStage.RemoveAt(0);
        }
        m_progressHP.spriteName = ((realstage % 10 == 0) ? "hp_boss" : "hp_bar");
        // D2 pads to at least two digits, so enemy 5 loads Enemy05.
        GameObject monster = GamePlay.Instance.CreateObjectOfPool("Prefabs/Enemy/Enemy" + enemyNo.ToString("D2"));
        monster.transform.localPosition = new Vector3(537, -278, 0);
        monster.transform.localScale = new Vector3(scaleX, scaleX, scaleX);
		GEnemy mb = monster.GetComponent<GEnemy>();
        // Special passes its world HP; Story passes 0.
        mb.initialize(m_mode == eBattleMode.Special ? m_specWrd.HealthPoint : 0, "HeroName", realstage);
        UpdateHPProgress(mb);
        // The curse is active on every tenth stage.
        m_obCurse.Initialize((realstage % 10 == 0));
        // Timer-type buff icons are emptied whenever a new enemy appears.
        for (int i = 0; i < 5; ++i)
        {
            if (m_obRuntimeBuf[i].gameObject.activeSelf && m_obRuntimeBuf[i].GetType == UIRuntimeIcon.eType.Timer)
            {
                m_obRuntimeBuf[i].Empty();
            }
        }
    }
    public void UpdateTime()
    {
        m_sprTime.fillAmount = m_timerLimit / m_timerLimitMax;
        m_sprTimeLight.fillAmount = m_timerLimit / m_timerLimitMax;
    }
    void AddPuzzleLine()
    {
		// The right side is chosen when the draw is 51 to 99, that is 49 of 100 outcomes. The draw
		// happens even when no armies exist, and in that case no row is added.
		bool right = UnityEngine.Random.Range(0, 100) > 50;
        if (m_armies.Count <= 0)
            return;
        int att = m_armies[0];
        if(m_armies.Count > 1)
		    att = m_armies[UnityEngine.Random.Range(0, m_armies.Count)];
        if (GPlayer.Instance.timerNo1MonsterAtt > 0.0f)
        {
            // 가장 강한 몬스터의 공격 시간이 변경됨.
            att = GPlayer.Instance.GetStaffStrongerst();
        }
        int lockCnt = 0;
        // A BlockFood row holding the blocked army needs two presses: the first leaves a count of
        // 1 and keeps the row, and the second reaches 0 and clears it.
        if(m_obCurse.GetCurseType() == UICurse.eType.BlockFood && m_obCurse.GetBlockFood() == att)
        {
            lockCnt = 2;
        }
        // During fever both sides carry the same value, so either button hits.
        if (GPlayer.Instance.GetFeverTime() > 0)
        {
            m_arrLPuzzle.Add(att);
            m_arrRPuzzle.Add(att);
            m_arrLockCnt.Add(lockCnt);
        }
        else
        {
            if (right)
            {
                m_arrLPuzzle.Add(0);
                m_arrRPuzzle.Add(att);
                m_arrLockCnt.Add(lockCnt);
            }
            else
            {
                m_arrLPuzzle.Add(att);
                m_arrRPuzzle.Add(0);
                m_arrLockCnt.Add(lockCnt);
            }
            // NuclearMatter turns the empty side into -1, drawn with the curse texture; the value
            // is still 0 or less, so pressing it fails.
            if (m_obCurse.GetCurseType() == UICurse.eType.NuclearMatter)
            {
                if (m_arrLPuzzle[m_arrLPuzzle.Count - 1] == 0)
                    m_arrLPuzzle[m_arrLPuzzle.Count - 1] = -1;
                if (m_arrRPuzzle[m_arrRPuzzle.Count - 1] == 0)
                    m_arrRPuzzle[m_arrRPuzzle.Count - 1] = -1;
            }
        }
    }
    /// <summary>
    /// Needs at least 10 entries in all three lists. A value of 3 maps to puzzle_monster02. Values
    /// of 100 and up keep the skull texture on the left but show food20_00_00 on the right. Lock
    /// counts show only on sides with a positive value.
    /// </summary>
    void SetPuzzleTexture()
    {
        for (int n = 0; n < 10; ++n)
        {
			int leftAtt = m_arrLPuzzle[n];
			int rightAtt = m_arrRPuzzle[n];
            int lockCnt = m_arrLockCnt[n];
			string leftTexName = leftAtt == -1 ? "puzzle_curse" : "puzzle_skull";
			string rightTexName = rightAtt == -1 ? "puzzle_curse" : "puzzle_skull";

            if (leftAtt >= 1000)
            {
                leftAtt -= 1000;
            }
            if (rightAtt >= 1000)
            {
                rightAtt -= 1000;
            }

            if (leftAtt > 0)
			{
				if (leftAtt < 100)
                    leftTexName = string.Format("puzzle_monster{0:00}", leftAtt-1);                    
			}
			if (rightAtt > 0)
			{
				if (rightAtt >= 100)
					rightTexName = "food20_00_00";
				else
					rightTexName = string.Format("puzzle_monster{0:00}", rightAtt-1);
			}
			m_texLeft[n].SetFoodIcon(leftTexName, leftAtt > 0 ? lockCnt : 0);
			m_texRight[n].SetFoodIcon(rightTexName, rightAtt > 0 ? lockCnt : 0);
        }
    }
    /// <summary>
    /// Clears m_isRunning, which blocks presses while it is set.
    /// </summary>
    void onPuzzleAnimationEnd(string strName)
    {
		m_isRunning = false;
    }
    void onEffectAnimationEnd(string strName)
    {	
    }
	void onEndAnimation(string strName)
	{
	}
    /// <summary>
    /// Pays the current cost in beads, raises the next cost by one, refills the timer and grants 3
    /// seconds without drain; the first two continues cost 1 + 2 = 3 beads. Without enough beads it
    /// only unpauses, and the combo is kept.
    /// </summary>
    public void ResumePuzzleOfCombo()
    {
        GameDefine.Define._isPause = false;
        int befCnt = m_combobeadCnt.Int;
        if(GameDefine.Define._beadCount.Int >= befCnt)
        {
            GameDefine.Define._beadCount.Int -= befCnt;
            m_combobeadCnt.Int = befCnt + 1;
            m_timerLimit = m_timerLimitMax;
            m_timerComboBeadTime = 3.0f;
            GameDefine.Define.Instance.save_information("CggJg", false);
            UpdateLabel();
        }
    }
    /// <summary>
    /// Resets combo and fever gauge. The enemy's hit is blocked by the AttFailIgnore buff or by a
    /// roll under GetLastAttFailDefensePercent; otherwise presses lock for 1 second and the enemy
    /// plays its attack.
    /// </summary>
    public void ComboMiss()
    {
        GameDefine.Define._isPause = false;
        m_feverPoint = 0.0f;
        m_comboCount.Int = 0;
        m_obCombo.ShowCombo(0);
        if (GPlayer.Instance.timerIngoreAttFailTime > 0.0f || Random.Range(0, 100) < GPlayer.Instance.GetLastAttFailDefensePercent())
        {
            GamePlay.Instance.CreateCurseDefenseEffect(Localization.Get("EnemyAttFail"));
        }
        else
        {
            m_timerDamaged = 1.0f;
            // 애니메이션 출력되도록
            if (GEnemy.Instance != null && GEnemy.Instance.hpPoint > 0)
                GEnemy.Instance.SetAnim("attack");
        }
    }
    /// <summary>
    /// Story drain multiplier, with x capped at 700. Worked values: 0 gives 5000 / 5025 ≈ 0.995,
    /// 100 gives 2525 → 1.98, 101 gives 2500 → 2.0, 300 gives 1505 → 3.32, and 700 gives 806 → 6.2.
    /// Both quadratics fall over their ranges, so y stays positive.
    /// </summary>
    float GetTimeLine(int x)
    {
        if (x > 700)
            x = 700;
        
        int y = 0;
        if (x <= 100)
            y = -25 * x + 5025;
		else if(x <= 300)
            y = (int)(0.025 * x * x - 15.025 * x + 3762.5);
		else
			y = (int)(0.004 * x * x - 5.754 * x + 2874.5);
        return 5000.0f / y;
    }
    /// <summary>
    /// Runs both skill slots of the staff found at idnr - 1, with SkillPoint scaled by 0.01. The
    /// notice for idnr is shown unless DoSkill refused a slot.
    /// </summary>
    void RunSkill(int idnr, long damage)
    {
        StaticData.iStaff staff = StaticData.StaffInfo.Instance.GetInfo[idnr - 1];
        int[] skillno = { staff.SkillType1, staff.SkillType2 };
        float[] skillpoint = { staff.SkillPoint1.Int * 0.01f, staff.SkillPoint2.Int * 0.01f };
        bool isShow = true;
        for (int n = 0; n < 2; ++n)
        {
            // RandomSkill hands off to the skills of another equipped staff (never idnr itself)
            // and stops the loop; with no other staff that slot does nothing.
            if (skillno[n] == (int)StaticData.eSkillType.RandomSkill)
            {
                List<int> arr = new List<int>();
                for (int j = 0; j < GameDefine.Define._staffIdnr.GetSize(); ++j)
                {
                    int param = GameDefine.Define._staffIdnr.At(j);
                    if (param <= 0 || param == idnr)
                        continue;
                    arr.Add(param);
                }
                if (arr.Count > 0)
                {
                    RunSkill(arr[Random.Range(0, arr.Count)], damage);
                    break;
                }
            }
            else if (skillno[n] > 0)
            {
                if (DoSkill(idnr, skillno[n], skillpoint[n], damage) == false)
                    isShow = false;
            }
        }
        if (isShow)
            NoticSkill(idnr);
    }
    /// <summary>
    /// Returns false, doing nothing, while an active icon already shows this staff's skill icon.
    /// Otherwise it starts the 2-second skill lockout and adds a buff icon for icon names
    /// containing "skill_icon".
    /// </summary>
    bool DoSkill(int idnr, int skillNo, float skillPoint, long damage)
    {
        StaticData.iStaff staff = StaticData.StaffInfo.Instance.GetInfo[idnr - 1];
        for (int n = 0; n < 5; ++n)
        {
            if (m_obRuntimeBuf[n].gameObject.activeSelf && m_obRuntimeBuf[n].GetSkillIconName() == staff.SkillIcon)
            {
                return false;
            }
        }
        m_timerIgnoreSkill = 2.0f;
        if (staff.SkillIcon.Contains("skill_icon"))
        {
            CreateRuntimeIcon(UIRuntimeIcon.eType.Buff, GPlayer.BuffTime, staff.SkillIcon);
        }
        switch ((StaticData.eSkillType)skillNo)
        {
            case StaticData.eSkillType.PuzzleTimeUp:
                {
                    GamePlay.Instance.play_wave("turn");
					GameObject eff2 = GamePlay.Instance.CreateObjectOfPool("TimeUp", m_sprTime.transform);
					eff2.transform.localScale = new Vector3(1.5f, 1.5f);
					eff2.GetComponent<OnceAnimation>().initialize();
					eff2.GetComponent<UI2DSpriteAnimation>().ResetToBeginning();
					eff2.GetComponent<UI2DSpriteAnimation>().Play();
                    // skillPoint is already scaled by 0.01 in RunSkill, so the timer gains
                    // SkillPoint / 10000, capped by AddPuzzleTime.
                    AddPuzzleTime(skillPoint * 0.01f);
                }
                break;
            case StaticData.eSkillType.MultipleAttack:
                {
                    // 공격력의 몇배 타격.
                    int spNo = GPlayer.Instance.isCritical ?  1: 0 ;
					GameObject eff3 = GamePlay.Instance.CreateObjectOfPool(string.Format("Army{0:00}_attack{1:00}", staff.Attribute, spNo));
                    eff3.transform.localPosition = GEnemy.Instance.transform.localPosition;
					eff3.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);
					eff3.GetComponent<OnceAnimation>().initialize();
                    GamePlay.Instance.play_wave("attack_skill");
                    // For example, damage 1000 with SkillPoint 250 gives skillPoint 2.5 and 2500
                    // extra damage.
                    long addDmg = (long)(damage * skillPoint);
                    // Paid before the damage, as a kill raises the stage.
                    if (GEnemy.Instance.hpPoint > 0 && GEnemy.Instance.hpPoint <= System.Math.Max(addDmg, 1))
                    {
                        EnemyKilled();
                    }
                    GEnemy.Instance.SetDamage(addDmg);
                    ShowDamageText(addDmg, false, true);
                }
                break;
            case StaticData.eSkillType.FeverUp:
                {
                    // -- 퍼즐-피버 게이지 증가
					GamePlay.Instance.play_wave("turn");
					GameObject eff2 = GamePlay.Instance.CreateObjectOfPool("TimeUp", m_progressFeverPoint);
					eff2.transform.localScale = new Vector3(1.5f, 1.5f);
					eff2.GetComponent<OnceAnimation>().initialize();
					eff2.GetComponent<UI2DSpriteAnimation>().ResetToBeginning();
					eff2.GetComponent<UI2DSpriteAnimation>().Play();
                    // The gauge is not capped here; fever starts only at the 100 check on a later
                    // correct press.
                    m_feverPoint += staff.GetSkillPoint((int)StaticData.eSkillType.FeverUp) * 0.01f;
                }
                break;
            case StaticData.eSkillType.EnemyHpDown:
                {
                    // -- 적 체력 % 만큼 감소
                    float per = staff.GetSkillPoint((int)StaticData.eSkillType.EnemyHpDown) * 0.01f;
                    if (per > 0.0f)
                    {
						GameObject obHit = GamePlay.Instance.CreateObjectOfPool(string.Format("Army{0:00}_attack01", staff.Attribute));
						obHit.transform.localPosition = GEnemy.Instance.transform.localPosition;
						obHit.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);
						obHit.GetComponent<OnceAnimation>().initialize();
                        // Two 0.01 factors apply: a GetSkillPoint of 1000 gives per 10 and then
                        // 0.1, which is 10% of the current HP, so repeated casts deal less.
                        long atk = (long)(GEnemy.Instance.hpPoint * (per * 0.01f));
                        GEnemy.Instance.SetDamage(atk);
                        ShowDamageText(atk, false, false);
                    }
                }
                break;
            case StaticData.eSkillType.CriticalPerUp:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.BeginCriticalBuff(idnr);
                }
                break;
            case StaticData.eSkillType.CriticalDamageUp:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.BeginCriticalDamageBuff(idnr);
                }
                break;
            case StaticData.eSkillType.RandomSkill:
                break;
            case StaticData.eSkillType.No1MonsterAtt:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.timerNo1MonsterAtt = GPlayer.BuffTime;
                }
                break;
            case StaticData.eSkillType.AttFailIgnore:
                {
                    // -- 몬스터 공격 실패시 5초간 방어.
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.timerIngoreAttFailTime = GPlayer.BuffTime;
                }
                break;
            case StaticData.eSkillType.SkillPerUp:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.BeginSkillPerUpBuff(idnr);
                }
                break;
            case StaticData.eSkillType.AttackUp:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.BeginAttUpBuff(idnr);
                }
                break;
            case StaticData.eSkillType.AttackUpSelf:
                {
                    GamePlay.Instance.play_wave("turn");
                    GPlayer.Instance.BeginAttUpBuff(idnr);
                }
                break;
            case StaticData.eSkillType.AttUpType1:
            case StaticData.eSkillType.AttUpType2:
            case StaticData.eSkillType.AttUpType3:
            case StaticData.eSkillType.AttUpType4:
            case StaticData.eSkillType.AttUpType5:
            case StaticData.eSkillType.AttUpType6:
                {
                    GamePlay.Instance.play_wave("turn");
                    // The six attribute skills map to attributes 0 to 5 in order.
                    GPlayer.Instance.BeginAttUpAttribute(idnr, skillNo - (int)StaticData.eSkillType.AttUpType1);
                }
                break;
        }
        return true;
    }
    void NoticSkill(int idnr)
    {
        StaticData.iStaff staff = StaticData.StaffInfo.Instance.GetInfo[idnr - 1];
        string text = Localization.Get(staff.SkillName);
        UIPanelNoticBox notic = GamePlay.Instance.GetPanel<UIPanelNoticBox>("PanelNoticSkill");
        notic.Show(text);
        GamePlay.Instance.play_wave("notic01");
    }
    /// <summary>
    /// Runs before NextStage raises the stage, and pays by the shown stage (the special world's
    /// StageNo), so the boss rates apply on every 10th and 100th stage.
    /// </summary>
    public void EnemyKilled()
    {
        if (m_mode == eBattleMode.Story)
        {
            int stageno = m_stageNo.Int + 1;
            bool getStone = false;

            int battlepoint = GPlayer.Instance.GetBattlePointOfReward(stageno);
            long point = GPlayer.Instance.GetCoinOfReward(stageno);

            point = GPlayer.Instance.GetLastObtainCoin(point, stageno % 10 == 0);
            battlepoint = GPlayer.Instance.GetLastObtainBattlePoint(battlepoint, stageno % 10 == 0);

            if (stageno % 100 == 0)
            {
                getStone = Random.Range(0, 100) < 50;
            }
            else if (stageno % 10 == 0)
            {
                getStone = Random.Range(0, 100) < 20;
            }
            else
            {
                getStone = Random.Range(0, 100) < 3;
            }

            m_coin.Long += point;

            m_battlePoint.Int += battlepoint;
            UpdateLabel();
            if (getStone && m_getStoneCount < 5)
            {
                m_getStoneCount += 1;
                GameObject obStone = GamePlay.Instance.CreateObjectOfPool("DropStone");
                obStone.SetActive(true);
                obStone.transform.localPosition = new Vector3(535, -321, 0);
            }
        }
        else
        {
            // Special rewards come from the current world entry, adjusted by the same GPlayer
            // bonuses.
            int stageno = m_specWrd.StageNo;
            int battlepoint = m_specWrd.Battlepoint;
            long point = m_specWrd.Coin;
            point = GPlayer.Instance.GetLastObtainCoin(point, stageno % 10 == 0);
            battlepoint = GPlayer.Instance.GetLastObtainBattlePoint(battlepoint, stageno % 10 == 0);

            m_coin.Long += point;
            m_battlePoint.Int += battlepoint;
            UpdateLabel();
        }       
    }
    /// <summary>
    /// Skill numbers take precedence over critical ones, then plain ones.
    /// </summary>
    public void ShowDamageText(long dmg, bool isCritical, bool isSkill)
    {
		GameObject obj = null;
        if (isSkill)
        {
            obj = m_poolTxtDamageNumSkill.GetObject();
        }
        else if(isCritical)
		{
			obj = m_poolTxtDamageNumCritical.GetObject();
		}
		else
		{
			obj = m_poolTxtDamageNum.GetObject();
		}
		obj.GetComponentInChildren<UILabel>().text = dmg.ToString();
    }
    void AddPuzzleTime(float fTime)
    {
        m_timerLimit += fTime;
        if(m_timerLimit > m_timerLimitMax)
            m_timerLimit = m_timerLimitMax;
        // The time light restarts only when idle, so back-to-back gains do not cut it short.
        if (m_animTimeLight.isPlaying == false)
        {
            m_animTimeLight.Stop();
            m_animTimeLight.Play();
        }
    }
    public void onClickPause(GameObject go)
    {
        UIPanelPause panel = GamePlay.Instance.GetPanel<UIPanelPause>("PanelPause");
        panel.Show();
    }
	void onClickPuzzleAction(GameObject go, bool isPress)
	{
        // Reacts to the press down only.
        if (!isPress)
            return;
        if (m_isStop || !m_isPuzzlePlay || m_timerDamaged > 0.0f || m_isRunning)
			return;

        int leftAtt = m_arrLPuzzle[0];
        int rightAtt = m_arrRPuzzle[0];
        int lockCnt = m_arrLockCnt[0];

		// touchAtt is the value on the pressed side; 0 or -1 means a wrong press.
		int touchAtt = (go == m_btnLeft) ? leftAtt : rightAtt;
		if (go == m_btnLeft && leftAtt > 0)
		{
			touchAtt = leftAtt;
		}
		else if (go == m_btnRight && rightAtt > 0)
		{
			touchAtt = rightAtt;
		}

        // With staff 3 at any level, a wrong press has a 15 in 100 chance to count as the row's
        // army and shows that staff's skill notice.
        if (touchAtt <= 0 && StaticData.StaffInfo.Instance.GetStaffLv(3) > 0 && UnityEngine.Random.Range(0, 100) < 15)
        {
            touchAtt = leftAtt > 0 ? leftAtt : rightAtt;
            NoticSkill(3);
        }
        if (touchAtt >= 1000)
        {
            touchAtt -= 1000;
        }
        // A wrong press forces the count to 0, so the row advances either way.
        lockCnt -= 1;
        if (touchAtt <= 0)
        {
            lockCnt = 0;
        }
        // After StopGame the lanes hold 10 rows, and the first cleared row drops them to 9. From
        // then on, each cleared row first appends one, back to the 10 that SetPuzzleTexture reads,
        // and then removes row 0.
        if (m_arrLPuzzle.Count < 10 && lockCnt <= 0)
		{
			AddPuzzleLine();
			SetPuzzleTexture();
		}
        m_arrLockCnt[0] = lockCnt;
		if (m_arrLPuzzle.Count >= 10 && lockCnt <= 0)
        {
            m_arrLPuzzle.RemoveAt(0);
            m_arrRPuzzle.RemoveAt(0);
            m_arrLockCnt.RemoveAt(0);

			m_animLeft.Stop();
			m_animRight.Stop();
			m_animLeft.Play();
			m_animRight.Play();
        }

        // Captured before this press can start fever, so the press that triggers fever still
        // counts as outside fever.
        var isFever = GPlayer.Instance.GetFeverTime() > 0;
        if (touchAtt > 0)
        {
            // 제대로 누름.
            if (lockCnt <= 0)
            {
                ++m_comboCount.Int;
                ++GameDefine.Define._comboCumulateCount.Int;
                if (m_comboCount.Int > GameDefine.Define._comboGreatestCount.Int)
                {
                    GameDefine.Define._comboGreatestCount.Int = m_comboCount.Int;
                }
                // Achievement progress is reported at every 1000 cumulative combos.
                if(GameDefine.Define._comboCumulateCount.Int % 1000 == 0)
                {
                    AchievementManager.Instance.IncrementAchievement(AchievementManager.Combo10000, GameDefine.Define._comboCumulateCount.Int, true);
                }

                if (GPlayer.Instance.GetFeverTime() <= 0.0f)
                {
                    m_feverPoint += GPlayer.Instance.GetLastFeverIncreasePoint();
                    // Reaching 100 starts fever and relays all ten lanes, which AddPuzzleLine
                    // fills on both sides while GPlayer reports fever time.
                    if (m_feverPoint >= 100.0f)
                    {
                        m_feverPoint = 0.0f;
                        m_feverMaxtime = GPlayer.Instance.BeginFeverMode();
                        m_arrLPuzzle.Clear();
                        m_arrRPuzzle.Clear();
                        m_arrLockCnt.Clear();
                        for (int n = 0; n < 10; ++n)
                        {
                            AddPuzzleLine();
                        }
                        SetPuzzleTexture();
                        m_obFever = GamePlay.Instance.SetEnableFeverFire(true);
                        m_feverGlow.SetActive(true);
                        m_animTimeLight.wrapMode = WrapMode.PingPong;
                        m_animTimeLight.Stop();
                        m_animTimeLight.Play();
                    }
                }
                m_obCombo.ShowCombo(m_comboCount.Int);
            }
            else
            {
                // A locked row stays, and its remaining count is shown on texture slot 1.
                if (leftAtt > 0) m_texLeft[1].SetLockCount(lockCnt);
                if (rightAtt > 0) m_texRight[1].SetLockCount(lockCnt);
            }
            if (isFever == false && m_mode == eBattleMode.Story)
            {
                // Outside fever in Story, each correct press adds 10% of the maximum, for example
                // 3 seconds of a 30-second maximum.
                AddPuzzleTime(m_timerLimitMax * 0.1f);               
            }
        }
        else
        {
            // 공격 실패.
            if (m_mode == eBattleMode.Story && m_comboCount.Int >= ComboBeadMax)
            {
                if(GameDefine.Define._beadCount.Int >= m_combobeadCnt.Int)
                {
                    UIPanelPuzzleCombo panel = GamePlay.Instance.GetPanel<UIPanelPuzzleCombo>("PanelPuzzleCombo");
                    panel.Show();
                }
                else
                {
                    ComboMiss();
                }
            }
            else
            {
                ComboMiss();
            }
            if (touchAtt <= 0 && GPlayer.Instance.timerIngoreAttFailTime <= 0.0f)
            {
                // Costs 1 second unless the fail-ignore buff runs, floored at 0.1 so that only
                // Update ends the round.
                m_timerLimit -= 1.0f;
                if (m_timerLimit < 0.1f)
                    m_timerLimit = 0.1f;
            }
        }
        // Attacks only when the row cleared; a skill can roll once the lockout is over, and the
        // stage is passed 1-based.
        if (touchAtt > 0 && lockCnt <= 0)
        {
            bool isSkill = false;
            if (m_timerIgnoreSkill <= 0.0f)
            {
                if(Random.Range(0.0f, 100.0f) < GPlayer.Instance.GetLastRunSkillPercent())
                {
                    isSkill = true;
                }
            }

            long dmg = GPlayer.Instance.PuzzleAttack(touchAtt, isSkill, m_comboCount.Int, m_stageNo.Int + 1);
            if (isSkill)
                RunSkill(touchAtt, dmg);
        }
        if (isFever == false)
        {
            // Counts toward GetTimeLine's Story drain rate.
            ++m_touchCount;
        }
	}
}
