using System;
using System.Collections.Generic;
using UnityEngine;
using GameDefine;

/// <summary>
/// The lobby scene's controller: the main panel, popups and message boxes, the queue of notices,
/// uploads of the save data, in-app purchases and the shop's video rewards.
/// </summary>
public class GameMain : GameScene
{
    static GameMain m_instance;
    public static GameMain Instance { get { return m_instance; } }

    /// <summary>Lights the relic tab's marker on the next lobby opening; set when a relic is added.</summary>
    public static bool _RelicNotic;
    /// <summary>Set after a new best stage: the next lobby opening uploads the save data.</summary>
    public static bool _AutoSaveData;
    public static bool _isSaveRun;
    /// <summary>A result screen's notice, shown once when the lobby opens.</summary>
    public static string _ResultNotic;

    /// <summary>Gems that the shop's first video gives.</summary>
    const int VideoRewardStone = 5;

    public UIPanelMain panelMain;
    public Transform panelForeground;

    List<string> m_arrNotic = new List<string>();

    void Awake()
    {
        m_instance = this;
        ShowLoadingBar(false);
        if (!string.IsNullOrEmpty(_ResultNotic))
        {
            AddNoticType(_ResultNotic);
            _ResultNotic = null;
        }
    }

    void Start()
    {
        AudioManager.Instance.PlayBGA("lobby");
        panelMain.EnableQueryInventory(false);
        InAppBilling.QueryInventory(owned => panelMain.EnableQueryInventory(owned.Count > 0));

        if (_AutoSaveData && Define.Instance.isSignedGameCenter())
        {
            _AutoSaveData = false;
            onDataSaveToServe();
        }
    }

    public void ShowTwoButtonMessagebox(string text, Define.voidDelegate okCallback, Define.voidDelegate noCallback = null)
    {
        GetPanel<UIPanelMessageBox>("PanelMessageBox", true).Show(UIPanelMessageBox.eType.TowButto, text, okCallback, noCallback);
    }

    public GameObject CreateObjectOfPool(string name, Vector3 position, Transform parent)
    {
        GameObject go = CreateObjectOfPool(name, parent);
        go.transform.position = position;
        return go;
    }

    public void AddNoticType(string text)
    {
        m_arrNotic.Add(text);
    }

    /// <summary>
    /// Shows the next notice a moment later, once the popup that asks for it has closed.
    /// </summary>
    public void ShowNextNoticMessage()
    {
        Invoke("ShowNotic", 0.1f);
    }

    /// <summary>
    /// The next queued notice; when none is left, the pages of the first boss event whose stage the
    /// player has reached and that has not been shown yet.
    /// </summary>
    void ShowNotic()
    {
        if (m_arrNotic.Count > 0)
        {
            string text = m_arrNotic[0];
            m_arrNotic.RemoveAt(0);
            ShowOneButtonMessagebox(text, ShowNextNoticMessage);
            return;
        }

        List<StaticData.iBossEvent> pages = new List<StaticData.iBossEvent>();
        foreach (StaticData.iBossEvent page in StaticData.BossEventInfo.Instance.GetInfo)
        {
            bool isNew = Define._bestStageNo.Int >= page.StageNo && !PlayerPrefs.HasKey(page.Key);
            if (isNew && (pages.Count == 0 || pages[0].EventNo == page.EventNo))
                pages.Add(page);
        }
        if (pages.Count > 0)
            GetPanel<UIPanelBossMessage>("PanelBossMessage").Show(pages);
    }

    /// <summary>
    /// Uploads the compressed save data under the signed-in player; isLoading shows the loading bar
    /// while it runs. The callback gets the outcome.
    /// </summary>
    public void onDataSaveToServe(bool isLoading = false, Define.boolDelegate callback = null)
    {
        if (_isSaveRun || !Define.Instance.isSignedGameCenter())
        {
            if (callback != null)
                callback(false);
            return;
        }
        _isSaveRun = true;
        if (isLoading)
            ShowLoadingBar(true);
        string data = Define.GetCompressed(Define.Instance.GetSaveData());
        Server.Instance.ReqSaveGameData(Define.Instance.GetGameCenterIdnr(), data, (is_success, error_code, response) =>
        {
            _isSaveRun = false;
            if (isLoading && this != null)
                ShowLoadingBar(false);
            if (callback != null)
                callback(is_success);
        });
    }

    /// <summary>Buys gem pack productIndex (shop rows 6 to 9) from the store.</summary>
    public void SendPurchaseEvent(int productIndex)
    {
        InAppProduct product = Define._arrInAppProducts[productIndex];
        ShowLoadingBar(true);
        InAppBilling.Purchase(product.productId, (isPaid, message) =>
        {
            ShowLoadingBar(false);
            if (isPaid)
                GiveProduct(product.productId);
            else
                ShowOneButtonMessagebox(message);
        });
    }

    /// <summary>Gives the gems of every paid pack that has not been consumed yet.</summary>
    public void ConsumeQueryInventoryProduct()
    {
        InAppBilling.QueryInventory(owned =>
        {
            owned.ForEach(GiveProduct);
            ShowLoadingBar(false);
        });
    }

    void GiveProduct(string productId)
    {
        if (!InAppBilling.Consume(productId))
            return;
        InAppProduct product = Array.Find(Define._arrInAppProducts, p => p.productId == productId);
        Define._stoneCount.Int += product.stone;
        Define._isPurchase = 1;
        Define.Instance.save_information();
        panelMain.UpdateLable();
    }

    /// <summary>The shop's videos: slot 0 gives gems, slot 1 fills stamina; both start the cooldown.</summary>
    protected override void OnVideoCompleted(bool isSuccess, int index)
    {
        if (!isSuccess || index > 1)
            return;
        if (index == 0)
        {
            Define._stoneCount.Int += VideoRewardStone;
        }
        else
        {
            Define._stamina.Int = 100;
            Define._staminaLastTime = 0;
        }
        Define._videoLastTime.SetAt(index, DateTime.Now.ToBinary());
        Define.Instance.save_information();
        panelMain.UpdateLable();
        panelMain.m_panelShop.UpdateCurrentSlot();
    }
}
