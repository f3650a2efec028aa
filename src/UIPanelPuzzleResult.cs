/*
 * Shows the end-of-run result screen and applies its rewards. Show adds a skip bonus when the run
 * began at or past the skip point, credits coin and battle points, and updates best records. It
 * posts a new best stage to the leaderboard and achievement, saves, and then opens the panel. The
 * last rewards are kept in static fields so CompleteVideoResult can grant half of them again after
 * a rewarded video, and a saved timestamp with a 900-second cooldown decides when the video button
 * is offered. The share button takes a screenshot, and the screenshot-taken event opens the photo
 * share panel.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using StaticData;
using GameActionLockList;
using Prime31;
using GameDefine;

public class UIPanelPuzzleResult : UIPanelBasic 
{
    [SerializeField]
    private GameObject m_btnExit;
    [SerializeField]
    private GameObject m_btnShare;
    [SerializeField]
    private GameObject m_btnVideo;
    [SerializeField]
    private UILabel	m_strStage;
    [SerializeField]
    private UILabel	m_strCoin;
    [SerializeField]
    private UILabel	m_strBattlePoint;
    [SerializeField]
    private UILabel	m_strBestStage;
    [SerializeField]
    private GameObject[] m_obNewRecord;
    [SerializeField]
    private UILabel m_strSkipReward;

    /// <summary>
    /// Static so the values outlive this panel instance; CompleteVideoResult reads them to size the
    /// video bonus.
    /// </summary>
    public static ObscuredLong _LastGetCoin			= 0;
    public static ObscuredInt _LastGetBattlepoint	= 0;
    /// <summary>
    /// Set while a screenshot is pending so repeated share taps don't start another; cleared when
    /// the image arrives and when Show runs.
    /// </summary>
    private bool m_isShot;
    
    void Awake()
    {
        Define.Instance.AddClickEventListener(m_btnExit, onClickButton);
        Define.Instance.AddClickEventListener(m_btnShare, onClickButton);
        Define.Instance.AddClickEventListener(m_btnVideo, onClickButton);
    }
    
    void Start ()
    {
    }

    void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled panel does not
        // react to screenshots.
        GalleryScreenshot.OnScreenshotTaken += ScreenshotTaken;
        GalleryScreenshot.OnScreenshotSaved += ScreenshotSaved;
    }

    void OnDisable()
    {
        GalleryScreenshot.OnScreenshotTaken -= ScreenshotTaken;
        GalleryScreenshot.OnScreenshotSaved -= ScreenshotSaved;
    }

    void CheckSpecialWorldNotic(int lastStage)
    {
        // Only a run that passes the stored best can open a special world, so Show calls this
        // before it writes the new best.
        if(lastStage > GameDefine.Define._bestStageNo.Int)
        {
            foreach (var item in SpecialWorldInfo.Instance.GetOpenStage) 
            {
                // Takes the first key, in enumeration order, that this run crossed: with best 40
                // and last 55, a key of 50 qualifies, and the break ignores any later key.
                if(GameDefine.Define._bestStageNo.Int < item.Key &&
                   lastStage >= item.Key)
                {
                    string worldName = Localization.Get("SpecialWorld" + item.Value.WorldNo.ToString("D2"));
                    GameMain._ResultNotic = Localization.Get("SpecialStageOpen", worldName);
                    break;
                }
            }
        }
    }

    void CheckResultVideoTime()
    {
        GameDefine.Define.Instance.SetButtonEnable(m_btnVideo, true);

        // A zero timestamp means no cooldown is running.
        if(GameDefine.Define._resultVideoLastTime != 0)
        {
            // Timestamps are stored as DateTime.ToBinary values.
            TimeSpan span = GameDefine.Define.Instance.DeltaTime(GameDefine.Define._resultVideoLastTime, DateTime.Now.ToBinary());
            // After 900 seconds (15 minutes) the cooldown ends and the cleared stamp is saved.
            if(span.TotalSeconds >= 900.0)
            {
                GameDefine.Define._resultVideoLastTime = 0;
                GameDefine.Define.Instance.save_information("CggJi", false);
            }
        }
    }

    public void CompleteVideoResult()
    {
        GamePlay.Instance.play_wave("notic00", false);
        // Half of the last reward, rounded half up: 25 gives 12.5 + 0.5 = 13, while 24 gives 12.5,
        // which truncates to 12.
        long addCoin = (long)((long)_LastGetCoin * 0.5 + 0.5);
        int addBattlepoint = (int)((int)_LastGetBattlepoint * 0.5 + 0.5);

        GameDefine.Define._coin.Long += addCoin;
        GameDefine.Define._battlePoint.Int += addBattlepoint;

        // Starts the cooldown that CheckResultVideoTime checks.
        GameDefine.Define._resultVideoLastTime = DateTime.Now.ToBinary();

        GameDefine.Define.Instance.save_information("CggIa", false);
        GameDefine.Define.Instance.save_information("CggIc", false);
        GameDefine.Define.Instance.save_information("CggJi", false);

        GameDefine.Define.Instance.SetButtonEnable(m_btnVideo, false);

        // Labels show the run's reward plus the bonus, e.g. 25 + 13 = 38.
        m_strCoin.text		= ((long)_LastGetCoin + addCoin).ToString();
        m_strBattlePoint.text = ((int)_LastGetBattlepoint + addBattlepoint).ToString();
    }

    public void Show(int startStage, int stage, long coin, int battlePoint)
    {
        m_isShot = false;
        CheckResultVideoTime();
        // The skip bonus applies only to runs started at the first skip point or later.
        m_strSkipReward.gameObject.SetActive(startStage >= UIPanelModeSelect.MaxSkip);
        
        if(m_strSkipReward.gameObject.activeSelf)
        {
            // Number of stages this run cleared from its starting stage.
            int count	= (stage - startStage);
            long aCoin = 0;
            int aBattlePoint = 0;
            // Sums what stages 1..startStage would have paid, flagging every tenth stage to the
            // obtain helpers.
            for (int i = 0; i < startStage; i++) 
            {
                long c = GPlayer.Instance.GetCoinOfReward(i+1);
                int b = GPlayer.Instance.GetBattlePointOfReward(i+1);
                aCoin += GPlayer.Instance.GetLastObtainCoin(c, ((i+1) % 10) == 0);
                aBattlePoint += GPlayer.Instance.GetLastObtainBattlePoint(b, ((i+1) % 10 == 0));
            }

            // The bonus share is 2% per stage cleared, capped at 90%: 30 stages give 0.6, and 50
            // stages would give 1.0, which is cut to 0.9.
            double percent = count * 0.02;

            if(percent > 0.9)
                percent = 0.9;
            coin += (long)(aCoin * percent);
            battlePoint += (int)(aBattlePoint * percent);
            // The shown percent is rounded: 0.6 shows as 60.
            m_strSkipReward.text = Localization.Get("SkipReward", (int)(percent * 100f + 0.5f));
        }

        bool adfree = false;
        
        if(!adfree)
        {
            GameDefine.Define._coin.Long += coin;
            GameDefine.Define._battlePoint.Int += battlePoint;
        }
        
        // Old bests are captured before any update so the new-record markers compare against them.
        int bestStage			= GameDefine.Define._bestStageNo.Int;
        int bestBattlePoint		= GameDefine.Define._bestBattlePoint.Int;
        long bestCoin				= GameDefine.Define._bestCoin.Long;
        CheckSpecialWorldNotic(stage);
        
        bool isNewBestStage	= false;
        if(stage > GameDefine.Define._bestStageNo.Int)
        {
            GameDefine.Define._bestStageNo.Int	= stage;
            isNewBestStage		= true;
            // The leaderboard and achievement are updated only when this run sets a new best
            // stage.
            PlayGameServices.submitScore(GoogleAchievementIds.PlayGameServices_leaderboard_global_ranking, stage);

			AchievementManager.Instance.IncrementAchievement(GoogleAchievementIds.achievement_challenger, stage, true);
        }
        
        if(coin > GameDefine.Define._bestCoin.Long)
            GameDefine.Define._bestCoin.Long	= coin;
        
        if(battlePoint > GameDefine.Define._bestBattlePoint.Int)
            GameDefine.Define._bestBattlePoint.Int = battlePoint;
        
        m_strStage.text		= stage.ToString();
        m_strCoin.text		= coin.ToString();
        m_strBattlePoint.text = battlePoint.ToString();
        m_strBestStage.text =  GameDefine.Define._bestStageNo.Int.ToString() + " " + Localization.Get("Stage");

        // Markers in fixed order: stage, coin, battle points, so the array needs at least three
        // entries.
        m_obNewRecord[0].SetActive(stage > bestStage);
        m_obNewRecord[1].SetActive(coin > bestCoin);
        m_obNewRecord[2].SetActive(battlePoint > bestBattlePoint);

        GameDefine.Define.Instance.save_information();
        
        // Stored after the skip bonus is added, so the video bonus is half of the full shown
        // result.
        _LastGetCoin		= coin;
        _LastGetBattlepoint	= battlePoint;
        // The video is offered only when there is no new best stage and no cooldown is running;
        // otherwise share takes its place.
        m_btnVideo.SetActive(!isNewBestStage && GameDefine.Define._resultVideoLastTime == 0);
        m_btnShare.SetActive(!m_btnVideo.activeSelf);
        
        // A new best stage also flags the data for automatic saving.
        if(isNewBestStage)
            GameMain._AutoSaveData = true;

        OnIn();
    }

    void ScreenshotTaken(Texture2D image) 
    { 
        m_isShot = false;
        UIPanelPhotoShare panel = GamePlay.Instance.GetPanel<UIPanelPhotoShare>("PanelPhotoShare");
        panel.Show(image);
    }
    
    void ScreenshotSaved(string path) 
    { 
    }

    /// <summary>
    /// Both ad callbacks hide the loading bar and resume the music paused before the ad; the
    /// failure path also shows a message.
    /// </summary>
    void ShowUnityAdsVideoSuccess()
    {
        GamePlay.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
    }
    
    void ShowUnityAdsVideoFailed()
    {
        GamePlay.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
        GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("NotVideoAds"));
    }

    void Update()
    {
        if(isClickBackSpaceKey())
            onClickButton(m_btnExit);
    }

    void onClickButton(GameObject go)
    {
        if(go == m_btnExit)
        {
            AutoFade.LoadLevel("GameMain", 0.5f, 0.01f, Color.black);
        }
        else if(go == m_btnShare)
        {
            if(!m_isShot)
            {
                GamePlay.Instance.play_wave("shutter", false);
                m_isShot = true;
                GalleryScreenshot.SaveScreenshot("KillWr", null);
            }
        }
        else if(go == m_btnVideo)
        {
            bool debugVideo = false;
            if(debugVideo)
            {
                GamePlay.Instance.SendMessage("onVideoComplete", OnVideoCallbackState.RESULT);
            }
            else
            {
                // Without a network the ad is not requested, and nothing is paused or shown
                // loading.
                if(Application.internetReachability == NetworkReachability.NotReachable)
                {
                    GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotNetwork"));
                    return;
                }

                GamePlay.Instance.ShowLoadingBar(true);
                AudioManager.Instance.PauseBGA();
                // Tagged with RESULT; the success and failure callbacks given here only restore
                // the UI.
                UnityAdsManager.Instance.ShowAdsVedio(OnVideoCallbackState.RESULT, 
                                                      ShowUnityAdsVideoSuccess, 
                                                      ShowUnityAdsVideoFailed);
            }
        }
    }
}
