/*
 * Runs the shop screen. It builds one slot object per shop row. The selected slot passes its row
 * to SetShopInfo, which stores it as m_current and decides which of the video, stone-buy or in-app
 * buttons to show. Rows 0 and 1 are ad-video slots with a 20-minute cooldown that Update redraws
 * once a second. Rows 2 to 5 are bought with stones: a confirmation dialog's callback changes the
 * saved game value, and BuyItemByStone then deducts the cost. Rows 6 to 9 raise in-app purchase
 * events. Each stone purchase ends by reselecting the current slot, so labels and button states
 * are recomputed.
 */
using UnityEngine;
using System;
using P31;
using System.Collections.Generic;

public class UIPanelShop : MonoBehaviour {
    [SerializeField] GameObject m_obContent;
    [SerializeField] GameObject m_obHaveItem;
    [SerializeField] GameObject m_btnBuy;
    [SerializeField] GameObject m_btnBuyStone;
    [SerializeField] GameObject m_btnVideo;
    [SerializeField] GameObject m_obAdRemove;
    [SerializeField] UIGrid m_grid;
    [SerializeField] UILabel m_strName;
    [SerializeField] UILabel m_strDesc;
    [SerializeField] UILabel m_strHaveNum;
    [SerializeField] UILabel m_strCost;
    [SerializeField] UILabel m_strBuyCost;
    [SerializeField] UILabel m_strRemainVideoTime;

    /// <summary>
    /// Slot objects in shop-row order. Entry 0 is the scene template m_obContent itself and the
    /// rest are its clones. The list is filled once and reused on later enables.
    /// </summary>
    private List<GameObject> m_arrContent = new List<GameObject>();
    /// <summary>
    /// Index of the selected shop row. Only SetShopInfo writes it, and the click handlers and
    /// purchase callbacks all read it.
    /// </summary>
    private int m_current = 0;
    /// <summary>
    /// Seconds since the last countdown redraw.
    /// </summary>
    private float m_timerVideo = 0f;

    void Awake() { 
        GameDefine.Define.Instance.AddClickEventListener(m_btnVideo,  new UIEventListener.VoidDelegate(onClickVideo));
        GameDefine.Define.Instance.AddClickEventListener(m_btnBuy,    new UIEventListener.VoidDelegate(onClickItemBuy));
        GameDefine.Define.Instance.AddClickEventListener(m_btnBuyStone, new UIEventListener.VoidDelegate(onClickItemBuyStone));
    }
    void Start() {
    }

    void OnEnable() {
        // Starting at 1 makes the first Update after opening redraw the countdown at once instead
        // of a second later.
        m_timerVideo = 1f;
        Show();
    }

    void Update() {
        m_timerVideo += Time.deltaTime;
        if(m_timerVideo >= 1f) {
            m_timerVideo = 0f;
            // Only the two video rows, 0 and 1, have a countdown to redraw.
            if(m_current <= 1) UpdateVideoTime();
        }
    }

    /// <summary>
    /// The label counts down from 20 minutes, and the slot is reset once 20 minutes have passed.
    /// Example: 605 seconds elapsed gives 595 remaining, shown as 09:55.
    /// </summary>
    private void UpdateVideoTime() {
        long videoLastTime = GameDefine.Define._videoLastTime.At(m_current);
        if(videoLastTime != 0) {
            TimeSpan deltaTime = GameDefine.Define.Instance.DeltaTime(videoLastTime, DateTime.Now.ToBinary());
            int remainSeconds = (int)TimeSpan.FromMinutes(20).TotalSeconds - (int)deltaTime.TotalSeconds;

            int minutes = remainSeconds / 60;
            // Once the cooldown has passed, remainSeconds is negative and the label keeps its last
            // text.
            int seconds = remainSeconds - (minutes * 60);
            if(remainSeconds >= 0) m_strRemainVideoTime.text = string.Format("{0:00}:{1:00}", minutes, seconds);

            // Setting the stored time back to 0 marks the video row as available again. The value
            // is saved and the slot reselected, so SetShopInfo re-enables the video button and
            // shows the WatchVideo text.
            if(deltaTime.TotalSeconds >= TimeSpan.FromMinutes(20).TotalSeconds) {
                GameDefine.Define._videoLastTime.SetAt(m_current, 0);
                
                GameDefine.Define.Instance.save_information("CggJc");
                UpdateCurrentSlot();
            }
        }
    }


    /// <summary>
    /// Opens the slot chooser and creates the slot objects on first use. It then re-initializes
    /// every slot with its index so costs and prices are current, and selects slot 0 so the detail
    /// labels are filled.
    /// </summary>
    private void Show() {
        if(GameMain.Instance == null) return;
        GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", true);

        if(m_arrContent.Count == 0) {
            m_arrContent.Add(m_obContent);

            // Starts at 1 because the template already serves as slot 0. Clones are named by
            // two-digit index, e.g. "07".
            for(int i = 1; i < StaticData.ShopInfo.Instance.GetInfo.Count; i++) {
                GameObject go = (GameObject)Instantiate(m_obContent);
                go.name = i.ToString("D2");
                go.transform.parent = m_obContent.transform.parent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                m_arrContent.Add(go);
            }
        }

        for(int i = 0; i < m_arrContent.Count; i++) {
            UIPanelShopContent obContent = m_arrContent[i].GetComponent<UIPanelShopContent>();
            obContent.initialize(i);
        }

        m_arrContent[0].GetComponent<UIPanelShopContent>().SelectSlot();
        // Clones are created at the origin, so the grid is asked to lay the slots out again.
        m_grid.repositionNow = true;
    }

    /// <summary>
    /// Called from a slot's SelectSlot. Rows above 1 are items: a db.Index below 6 gets the
    /// stone-buy button, and the rest get the in-app button priced from product db.Index - 6 (Index
    /// 7 uses product 1). Rows 0 and 1 show only the video button.
    /// </summary>
    public void SetShopInfo(int index, StaticData.iShop db) {
        m_current = index;

        m_strName.text = Localization.Get(db.Name);
        m_strDesc.text = Localization.Get(db.Desc);

        // The owned-count panel is shown only for row 5, the row whose purchase adds combo beads.
        m_obHaveItem.SetActive(m_current == 5);
        if(index > 1) {
            int beadCount = GameDefine.Define._beadCount.Int;
            string strBeadCount = Localization.Get("Count", beadCount);
            m_strHaveNum.text = strBeadCount;
            m_strCost.text = db.Cost.Int.ToString();

            m_btnVideo.SetActive(false);
            m_btnBuy.SetActive(db.Index < 6);
            m_btnBuyStone.SetActive(db.Index >= 6);

            // Shown while _isPurchase is zero or below.
            m_obAdRemove.SetActive(GameDefine.Define._isPurchase <= 0);

            if(m_btnBuyStone.activeSelf) {
                m_strBuyCost.text = "$" + GameDefine.Define._arrInAppProducts[(db.Index - 6)].cost;
            }

            if(m_btnBuy.activeSelf) {
                // Rows 2 and 3 use _buff entries 0 and 1, and the button works only while that
                // entry is 0. Row 4 is enabled only while stamina is below 100. Row 5 is always
                // enabled.
                if(m_current >= 2 && m_current <= 3) {
                    GameDefine.Define.Instance.SetButtonEnable(m_btnBuy, GameDefine.Define._buff.At(m_current - 2) == 0);
                } else
                if(m_current == 4) {
                    GameDefine.Define.Instance.SetButtonEnable(m_btnBuy, GameDefine.Define._stamina.Int < 100);
                } else
                if(m_current == 5) {
                    GameDefine.Define.Instance.SetButtonEnable(m_btnBuy, true);
                }
            }
        } else {
            long videoLastTime = GameDefine.Define._videoLastTime.At(index);
            m_btnVideo.SetActive(true);
            m_btnBuy.SetActive(false);
            m_btnBuyStone.SetActive(false);

            bool enable = true;
            // Row 1 is disabled at full stamina even with no cooldown. Otherwise any stored video
            // time means the cooldown is still running.
            if(index == 1 && GameDefine.Define._stamina.Int >= 100) {
                enable = false;
            } else 
            if(videoLastTime != 0) {
                enable = false;
            }

            GameDefine.Define.Instance.SetButtonEnable(m_btnVideo, enable);
            // Uses the same countdown arithmetic as UpdateVideoTime, so the label is right before
            // the first Update redraw.
            if(videoLastTime != 0) {
                TimeSpan deltaTime = GameDefine.Define.Instance.DeltaTime(videoLastTime, DateTime.Now.ToBinary());
                int remainSeconds = (int)TimeSpan.FromMinutes(20).TotalSeconds - (int)deltaTime.TotalSeconds;

                int minutes = remainSeconds / 60;
                int seconds = remainSeconds - (minutes * 60);
                if(remainSeconds >= 0) m_strRemainVideoTime.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            } else {
                m_strRemainVideoTime.text = Localization.Get("WatchVideo");
            }
        }
    }
    /// <summary>
    /// The ad callbacks undo the loading bar and music pause set up in onClickVideo. The failure
    /// path also shows the NotVideoAds message.
    /// </summary>
    private void ShowUnityAdsVideoSuccess() {
        GameMain.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
    }
    private void ShowUnityAdsVideoFailed() {
        GameMain.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
        GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotVideoAds"), null);
    }

    /// <summary>
    /// Re-runs SelectSlot on the current slot object, which calls back into SetShopInfo to refresh
    /// the labels and buttons.
    /// </summary>
    public void UpdateCurrentSlot() {
        m_arrContent[m_current].SendMessage("SelectSlot");
    }
    /// <summary>
    /// Stores now as the start time of buff entry m_current - 2 (row 2 gives 0, row 3 gives 1) and
    /// then charges stones. The buff is set first so the reselect inside BuyItemByStone sees it and
    /// disables the buy button.
    /// </summary>
    void BuffBuyCallback() {
        GameDefine.Define._buff.SetAt(m_current - 2, DateTime.Now.ToBinary());
        GameDefine.Define.Instance.save_information("CggIn");
        GameMain.Instance.panelMain.ActiveBuff();

        BuyItemByStone();

        GoogleAnalytics.SendEvent("BuyItem", (m_current == 2) ? "Coin2x" : "BattlePoints2x");
    }

    /// <summary>
    /// Fills stamina to 100 and clears its timestamp, saving both, before charging stones.
    /// </summary>
    void StaminaBuyCallback() {
        GameDefine.Define._stamina.Int = 100;
        GameDefine.Define._staminaLastTime = 0;
        GameDefine.Define.Instance.save_information("CggJa");
        GameDefine.Define.Instance.save_information("CggJb");
        
        BuyItemByStone();

        GoogleAnalytics.SendEvent("BuyItem", "Stamina");
    }

    /// <summary>
    /// Each confirmed bead purchase adds three beads.
    /// </summary>
    void ComboBeedBuyCallback() {
        GameDefine.Define._beadCount.Int += 3;
        GameDefine.Define.Instance.save_information("CggJg");
        
        BuyItemByStone();

        GoogleAnalytics.SendEvent("BuyItem", "ComboBead");
    }

    /// <summary>
    /// Shared end of every stone purchase: subtracts the row's cost from the stones, saves, sends
    /// data to the server, reselects the slot and refreshes the main panel's labels.
    /// </summary>
    void BuyItemByStone() {
        StaticData.iShop db = StaticData.ShopInfo.Instance.GetInfo[m_current];
        GameMain.Instance.play_wave("upgrade");
        GameDefine.Define._stoneCount.Int -= db.Cost.Int;
        GameDefine.Define.Instance.save_information("CggIb");

        GameMain.Instance.onDataSaveToServe();
        m_arrContent[m_current].SendMessage("SelectSlot");

        GameMain.Instance.panelMain.UpdateLable();
    }

    void onClickVideo(GameObject go) {
        // With no network connection, no ad is requested.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotNetwork"), null);
            return;
        }

        GameMain.Instance.ShowLoadingBar(true);
        AudioManager.Instance.PauseBGA();

        // The current row index is handed to the ad manager together with the success and failure
        // callbacks.
        UnityAdsManager.Instance.ShowAdsVedio(m_current, ShowUnityAdsVideoSuccess, ShowUnityAdsVideoFailed);
    }
    void onClickItemBuy(GameObject go) {
        StaticData.iShop db = StaticData.ShopInfo.Instance.GetInfo[m_current];
        // Returns without a message for row 0 or when the stones do not cover the cost. Rows 2 to
        // 5 then have their own guard (buff already set, stamina full) before the confirmation
        // dialog, whose OK callback makes the purchase. Rows with no case below do nothing.
        if(m_current < 1 || GameDefine.Define._stoneCount.Int < db.Cost.Int) return;

        switch(m_current) {
            case 2 :
            case 3 :
                if(GameDefine.Define._buff.At(m_current - 2) != 0) return;
                GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("BuyProduct"), BuffBuyCallback, null);
                break;
            case 4 :
                if(GameDefine.Define._stamina.Int >= 100) return;
                GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("BuyProduct"), StaminaBuyCallback, null);
                break;
            case 5 :
                GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("BuyProduct"), ComboBeedBuyCallback, null);
                break;
        }
    }

    void onClickItemBuyStone(GameObject go) {
        if(GameDefine.Define.Instance.isExistInAppHackingTool()) {
            GameMain.Instance.ShowOneButtonMessagebox("Hacking tools are found!", null);
            return;
        }

        // Rows 6 to 9 map to purchase events 0 to 3, the same offset used for the in-app price
        // labels.
        switch(m_current) {
            case 6 : GameMain.Instance.SendPurchaseEvent(0); break;
            case 7 : GameMain.Instance.SendPurchaseEvent(1); break;
            case 8 : GameMain.Instance.SendPurchaseEvent(2); break;
            case 9 : GameMain.Instance.SendPurchaseEvent(3); break;
        }
    }
}
