/*
 * Shows rewarded video ads from four networks. It picks one at random from a weighted list and
 * falls back to another entry when the chosen network has nothing ready. The success and failure
 * callbacks given to ShowAdsVedio are kept in shared fields. The SDK events subscribed in OnEnable
 * resolve them through SuccessResult or onFailedVideo, which both clear them. A failing network is
 * locked by storing the current time in PlayerPrefs, and CreateVideoAdsList lifts locks older than
 * six hours. FixedUpdate fails a requested video whose start event has not arrived within about
 * ten seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
    /// <summary>
    /// Raised only from SuccessResult, with true and the index given to ShowAdsVedio.
    /// </summary>
    public static event Action<bool, int> UnityAdsVideoCompleted;
    public enum eType
    {
        UnityAds,
        Chartboost,
        Vungle,
        AdColony,
    }
    private const string Key_ListVideoAds = "Dgga";
    /// <summary>
    /// Each lock key holds DateTime.ToBinary as a string. While the key exists, that network is
    /// left out of a rebuilt list.
    /// </summary>
    private const string Key_LockUnityAds = "DggA";
    private const string Key_LockChartboost = "DggB";
    private const string Key_LockVungle = "DggC";
    private const string Key_LockAdColony = "DggD";

    /// <summary>
    /// These belong to the request in progress. Each Show method overwrites them, so only the
    /// latest request's callbacks can run.
    /// </summary>
    private VoidDelegate UnityAdsVideoFailed;
    private VoidDelegate UnityAdsVideoSuccess;

    static UnityAdsManager m_instance;
    public static UnityAdsManager Instance { get { return m_instance; } }
    public delegate void VoidDelegate();
    List<eType> m_arrAds = new List<eType>();

    bool m_isEnable;
    /// <summary>
    /// Kept so that fallback retries and the completed event carry the caller's original index.
    /// </summary>
    int m_videoIndex;
    string m_strUnityAdsIdnr;
    string m_strAdcolonyIdnr, m_strAdcolonyZone;
	/// <summary>
	/// Chartboost reports completion and closing separately. This flag carries completion over to
	/// the close handler, which decides the outcome.
	/// </summary>
	private bool m_isSuccessChartboost=false;
	private string m_strChartboostAppID,m_strChartboostSignature;

    private void Awake()
    {
        m_instance = this;

		this.m_strUnityAdsIdnr = "UNITY_ADS_GAME_ID";
		this.m_strAdcolonyIdnr = "ADCOLONY_APP_ID";
		this.m_strAdcolonyZone = "ADCOLONY_ZONE_ID";
		this.m_strChartboostAppID = "CHARTBOOST_APP_ID";
		this.m_strChartboostSignature = "CHARTBOOST_APP_SIGNATURE";

        // Keeps the manager and its subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }
    private void Start()
    {
        // 인터넷이 연결되어 있어야 한다
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // With no connection the SDKs are never initialized and m_isEnable stays false.
            // Deactivating also runs OnDisable, which removes the handlers.
            gameObject.SetActive(false);
            return;
        }
        m_isEnable = true;

        Advertisement.Initialize(m_strUnityAdsIdnr);
        Vungle.init("VUNGLE_ANDROID_APP_ID", "VUNGLE_IOS_APP_ID", string.Empty);
        AdColony.Configure("1.01", m_strAdcolonyIdnr, new string[] { m_strAdcolonyZone });
        ChartboostSDK.Chartboost.CreateWithAppId(m_strChartboostAppID, m_strChartboostSignature);
    }
    private void OnEnable()
    {
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideoChartboost;
        ChartboostSDK.Chartboost.didFailToLoadInPlay += didFailToLoadInPlayChartboost;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideoChartboost;

        Vungle.onAdFinishedEvent += onAdFinishedEventVungle;
        Vungle.onAdStartedEvent += onAdStartedEventVungle;

        // AdColony handlers are assigned rather than added, so they replace any other handler;
        // OnDisable sets them back to null.
        AdColony.OnVideoFinished = AdColonyVideoFinished;
        AdColony.OnVideoStarted = AdColonyVideoStarted;
    }
    private void OnDisable()
    {
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideoChartboost;
        ChartboostSDK.Chartboost.didFailToLoadInPlay -= didFailToLoadInPlayChartboost;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideoChartboost;

        Vungle.onAdFinishedEvent -= onAdFinishedEventVungle;
        Vungle.onAdStartedEvent -= onAdStartedEventVungle;

        AdColony.OnVideoFinished = null;
        AdColony.OnVideoStarted = null;
    }

    float m_timerStart;
    long m_startTime;
    /// <summary>
    /// m_timerStart limits the timeout check to about once per second. A non-zero m_startTime means
    /// a video was requested but its start event has not yet cleared it.
    /// </summary>
    private void FixedUpdate()
    {
        m_timerStart += Time.deltaTime;
        if (m_timerStart >= 1f)
        {
            m_timerStart = 0f;
            // 비디오가 시작된 후 시청 중일 때
            if (m_startTime != 0)
            {
                TimeSpan gap = GameDefine.Define.Instance.DeltaTime(m_startTime, DateTime.Now.ToBinary());
                if (gap.TotalSeconds >= 10)
                {
                    // Reset before failing so the timeout fires only once per request.
                    m_startTime = 0;
                    // 비디오 강제 중지
                    onFailedVideo();
                }
            }
        }
    }
    
    /// <summary>
    /// First lifts any lock older than 21600 seconds (6 hours). It then appends 5 Unity Ads entries
    /// and 2 each for Chartboost, Vungle and AdColony, skipping locked networks. With nothing
    /// locked, Unity Ads gets 5 of 11 picks. It is called only when the list is empty, so entries
    /// do not pile up.
    /// </summary>
    void CreateVideoAdsList()
    {
        int lock_time = 21600;
        string[] keys = new string[] { Key_LockUnityAds, Key_LockChartboost, Key_LockVungle, Key_LockAdColony };

        for (int i = 0; i < 4; ++i)
        {
            if( PlayerPrefs.HasKey(keys[i]) )
            {
                DateTime now_time = DateTime.Now;
                DateTime before_time = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(keys[i])));
                TimeSpan elapsed = now_time.Subtract(before_time);
                if( elapsed.TotalSeconds >= lock_time )
                {
                    PlayerPrefs.DeleteKey(keys[i]);
                }
            }
        }

        for (int i = 0; i < 5; ++i)
        {
            // 잠김상태가 아니라면, 유니티 애즈
            if ( !PlayerPrefs.HasKey(Key_LockUnityAds) )
            {
                m_arrAds.Add(eType.UnityAds);
            }
        }
        for (int i = 0; i < 2; ++i)
        {
            // 잠김상태가 아니라면, 차트부스트
            if ( !PlayerPrefs.HasKey(Key_LockChartboost) )
            {
                m_arrAds.Add(eType.Chartboost);
            }

            // 잠김상태가 아니라면, 벙글
            if ( !PlayerPrefs.HasKey(Key_LockVungle) )
            {
                m_arrAds.Add(eType.Vungle);
            }

            // 잠김상태가 아니라면, 에드컬러니
            if ( !PlayerPrefs.HasKey(Key_LockAdColony) )
            {
                m_arrAds.Add(eType.AdColony);
            }
        }
    }
    /// <summary>
    /// Without a connection it returns without calling either callback. Otherwise each call uses up
    /// one random entry, rebuilding the list when it is empty. If the rebuilt list is still empty
    /// because every network is locked, the failure callback runs and a message box appears on
    /// GameMain, or on GamePlay when GameMain is absent.
    /// </summary>
    public void ShowAdsVedio(int index, VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;
        m_videoIndex = index;
        if (m_isEnable == false)
        {
            onFailedVideo();
            return;
        }

        // 광고 보기 아이템 리스트가 없다면
        if (m_arrAds.Count <= 0)
        {
            CreateVideoAdsList();
        }

        // 생성된 리스트를 낱개로 쪼개어 가며 광고를 시도해본다
        if (m_arrAds.Count > 0)
        {
            // 광고 리스트 중 노출 할 광고를 랜덤으로 선택한다
            int idx = UnityEngine.Random.Range(0, m_arrAds.Count);
            eType type = m_arrAds[idx];
            // Removing the pick means a retry tries another entry. Entries of a network locked
            // during this request can still be drawn, and the Show method then checks availability
            // again.
            m_arrAds.RemoveAt(idx);

            switch (type)
            {
                case eType.UnityAds: ShowUnityAds(funcSuccess, funcFailed); break;
                case eType.Chartboost: ShowChartboostAds(funcSuccess, funcFailed); break;
                case eType.Vungle: ShowVungleAds(funcSuccess, funcFailed); break;
                case eType.AdColony: ShowAdColonyAds(funcSuccess, funcFailed); break;
            }
        }

        // 보여줄 수 있는 광고가 없어서 비디오를 출력하지 못하였음
        else if( GameMain.Instance != null )
        {
            onFailedVideo();
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("VideoAdsTomorrow"), null);
        }
        else
        {
            onFailedVideo();
            GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("VideoAdsTomorrow"), null);
        }
    }
    /// <summary>
    /// Unity Ads reports its result through resultCallback, so no start timeout is armed. If it is
    /// not ready, Unity Ads is locked and another entry is tried, or the request fails when no
    /// entries remain. It returns true only when Show was called directly, even if a retry later
    /// succeeds.
    /// </summary>
    public bool ShowUnityAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        m_startTime = 0;
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;

        if (Advertisement.IsReady())
        {
            var options = new ShowOptions { resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    SuccessResult();
                }
                // 시청 중 close버튼을 누르거나 광고가 실패한 경우
                else
                {
                    onFailedVideo();
                }
            }};

            Advertisement.Show("rewardedVideo", options);
            return true;
        }
        else
        {
            PlayerPrefs.SetString(Key_LockUnityAds, DateTime.Now.ToBinary().ToString());

            if (m_arrAds.Count > 0)
            {
                // Recursion ends because each pass through ShowAdsVedio removes one entry.
                ShowAdsVedio(m_videoIndex, funcSuccess, funcFailed);
            }
            else
            {
                onFailedVideo();
            }
        }
        return false;
    }
    /// <summary>
    /// No availability check is made here. A load failure arrives through
    /// didFailToLoadRewardedVideo, and total silence is caught by the 10-second timeout.
    /// </summary>
    public void ShowChartboostAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        m_startTime = DateTime.Now.ToBinary();
        m_isSuccessChartboost = false;
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;
        ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
    }
    public void ShowVungleAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        // Callbacks are stored here only when a video is available; otherwise the fallback call
        // stores them.
        if (Vungle.isAdvertAvailable())
        {
            m_startTime = DateTime.Now.ToBinary();
            UnityAdsVideoFailed = funcFailed;
            UnityAdsVideoSuccess = funcSuccess;
            Dictionary<string, object> options = new Dictionary<string, object>();
            options["incentivized"] = true;

            Vungle.playAdWithOptions(options);
        }
        else
        {
            PlayerPrefs.SetString(Key_LockVungle, DateTime.Now.ToBinary().ToString());

            if (m_arrAds.Count > 0)
            {
                ShowAdsVedio(m_videoIndex, funcSuccess, funcFailed);
            }
            else
            {
                onFailedVideo();
            }
        }
    }
    public void ShowAdColonyAds(VoidDelegate funcSuccess, VoidDelegate funcFailed)
    {
        UnityAdsVideoFailed = funcFailed;
        UnityAdsVideoSuccess = funcSuccess;
        if (AdColony.IsVideoAvailable (m_strAdcolonyZone)) {
            m_startTime = DateTime.Now.ToBinary ();
            AdColony.ShowVideoAd (m_strAdcolonyZone);
        } else {
            PlayerPrefs.SetString (Key_LockAdColony, DateTime.Now.ToBinary ().ToString ());
            if (m_arrAds.Count > 0) {
                ShowAdsVedio (m_videoIndex, funcSuccess, funcFailed);
            } else {
                onFailedVideo ();
            }
        }
    }
    /// <summary>
    /// Both callbacks are cleared, so a later SDK event or timeout for the same request cannot run
    /// the caller's callbacks again.
    /// </summary>
    void onFailedVideo()
    {
        if (UnityAdsVideoFailed != null)
            UnityAdsVideoFailed();
        UnityAdsVideoFailed = null;
        UnityAdsVideoSuccess = null;
    }
	/// <summary>
	/// The video is showing, so the start timeout is disarmed.
	/// </summary>
	void didDisplayRewardedVideoChartboost(ChartboostSDK.CBLocation location) {
		m_startTime = 0L;
	}
    /// <summary>
    /// The outcome is decided on close, using the flag set by didCompleteRewardedVideo during
    /// playback.
    /// </summary>
    void didCloseRewardedVideoChartboost(ChartboostSDK.CBLocation location)
    {
        if (m_isSuccessChartboost)
        {
            SuccessResult();
        }
        else
        {
            onFailedVideo();
        }
    }
    /// <summary>
    /// A load failure locks Chartboost for six hours and fails the request.
    /// </summary>
    void didFailToLoadRewardedVideo(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        m_isSuccessChartboost = false;
        PlayerPrefs.SetString(Key_LockChartboost, DateTime.Now.ToBinary().ToString());

        onFailedVideo();
    }
    void didFailToLoadInPlayChartboost(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        m_isSuccessChartboost = false;
        PlayerPrefs.SetString(Key_LockChartboost, DateTime.Now.ToBinary().ToString());

        onFailedVideo();
    }
    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int code)
    {
        m_isSuccessChartboost = true;
    }
    void onAdStartedEventVungle()
    {
        m_startTime = 0;
    }
    /// <summary>
    /// A view that was not completed also locks Vungle. A Chartboost close without completion does
    /// not lock Chartboost.
    /// </summary>
    void onAdFinishedEventVungle(AdFinishedEventArgs args)
    {
        if (args.IsCompletedView)
        {
            SuccessResult();
        }
        else
        {
            PlayerPrefs.SetString(Key_LockVungle, DateTime.Now.ToBinary().ToString());

            onFailedVideo();
        }
    }
    void AdColonyVideoStarted()
    {
        m_startTime = 0;
    }
    /// <summary>
    /// An ad that was not shown locks AdColony before the request fails.
    /// </summary>
    void AdColonyVideoFinished( bool ad_was_shown )
    {
        if( !ad_was_shown )
        {
            PlayerPrefs.SetString(Key_LockAdColony, DateTime.Now.ToBinary().ToString());

            onFailedVideo();
        }
        else
        {
            SuccessResult();
        }
    }
    /// <summary>
    /// Runs the caller's success callback before clearing both callbacks. It then raises
    /// UnityAdsVideoCompleted and hides the loading bar on GameMain if it exists, otherwise on
    /// GamePlay.
    /// </summary>
    void SuccessResult()
    {
		if (UnityAdsVideoSuccess != null)
            UnityAdsVideoSuccess();
        UnityAdsVideoFailed = null;
        UnityAdsVideoSuccess = null;
        if (UnityAdsVideoCompleted != null)
            UnityAdsVideoCompleted(true, m_videoIndex);
		if (GameMain.Instance != null) {
			GameMain.Instance.ShowLoadingBar (false);
		} else {
			GamePlay.Instance.ShowLoadingBar (false);
		}
    }
}
