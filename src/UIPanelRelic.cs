/*
 * Runs the relic room: a grid of slot items, a detail area for the selected relic, and buttons to
 * buy a random relic, upgrade the selected one, or remove it. Show builds the slot items once by
 * cloning a template, refreshes each one, selects the first and sets the buy price. Slot items
 * call SetRelicInfo when picked, which records the current index that the upgrade and remove
 * handlers use. Relic ids and levels live in parallel saved arrays indexed by slot, where id 0
 * means empty and id n refers to table entry n−1, and buying slots appends four items through
 * CreateNewSlot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using StaticData;
using GameActionLockList;

public class UIPanelRelic : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnRemove;
    [SerializeField]
    private GameObject m_btnBuy;
    [SerializeField]
    private GameObject m_btnUpgrade;
    [SerializeField]
    private GameObject m_obContent;
    [SerializeField]
    private UIGrid m_grid;

    [SerializeField]
    private UILabel m_strName;
    [SerializeField]
    private UILabel m_strDesc;
    
    [SerializeField]
    private UILabel m_strBuyCost;
    [SerializeField]
    private UILabel m_strUpgradeCost;
    [SerializeField]
    private UISprite m_sprUpgradeCost;

    /// <summary>
    /// Slot index of the relic shown in the detail area; SetRelicInfo sets it and a purchase resets
    /// it to 0.
    /// </summary>
    private int m_current;
    /// <summary>
    /// Slot items in grid order; entry 0 is the template object itself.
    /// </summary>
    private List<GameObject> m_arrContent	= new List<GameObject>();
    
    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnRemove, onClickRelicRemove);
        GameDefine.Define.Instance.AddClickEventListener(m_btnBuy, onClickRelicBuy);
        GameDefine.Define.Instance.AddClickEventListener(m_btnUpgrade, onClickRelicUpgrade);
    }

    void Start ()
    {
	}

    void OnEnable()
    {
        // Refreshes every time the panel is enabled.
        Show();
    }

    void Show()
    {
        if(GameMain.Instance == null)
            return;

        // The detail area is cleared first and stays blank unless the first slot holds a relic,
        // because SelectSlot does nothing otherwise.
        m_strName.text      = string.Empty;
        m_strDesc.text      = string.Empty;
        m_strUpgradeCost.text = "0";
        m_btnUpgrade.SetActive(false);
        GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", (GameDefine.Define._relicIdnr.At(0)>0));
        GameMain.Instance.panelMain.obNewNoticRelic.SetActive(false);

        // One extra item beyond the owned slots serves as the add-slot button until the cap of 28:
        // 12 slots give 13 items, while 28 slots give 28.
        int slotCount		= GameDefine.Define._relicSlotCount.Int;
        if(slotCount < 28)
            slotCount++;

        // Items are created only on the first call; later calls reuse them, and CreateNewSlot
        // appends any new ones.
        if(m_arrContent.Count == 0)
        {
            m_arrContent.Add(m_obContent);
            for (int i = 1; i < slotCount; i++)
            {
                GameObject ob		= (GameObject)GameObject.Instantiate(m_obContent);
                ob.name				= i.ToString("D2");
                ob.transform.parent = m_obContent.transform.parent;
                ob.transform.localScale = Vector3.one;
                ob.transform.localPosition = Vector3.zero;
                m_arrContent.Add(ob);
            }
        }

        // initialize reads this item's slot from the saved id and level arrays.
        for (int i = 0; i < slotCount; i++) 
        {
            UIPanelRelicContent content     = m_arrContent[i].GetComponent<UIPanelRelicContent>();
            content.initialize(i);
        }

        m_arrContent[0].GetComponent<UIPanelRelicContent>().SelectSlot();

        m_grid.repositionNow = true;

        // When every relic in the table is owned, buying is disabled.
        if(RelicInfo.Instance.GetRelicHaveCount() >= RelicInfo.Instance.GetInfo.Count)
        {
            m_strBuyCost.text = "Max";
            GameDefine.Define.Instance.SetButtonEnable(m_btnBuy, false);
        }
        else
        {
            m_strBuyCost.text = GetBuyCost(RelicInfo.Instance.GetRelicHaveCount()).ToString();
            GameDefine.Define.Instance.SetButtonEnable(m_btnBuy, true);
        }
    }

    public void CreateNewSlot()
    {
        // The old last item was the add button; re-initializing it after the slot count grows
        // turns it into a normal slot.
        UIPanelRelicContent content     = m_arrContent[m_arrContent.Count-1].GetComponent<UIPanelRelicContent>();
        content.initialize(m_arrContent.Count-1);

        // Four new items: with 12 slots growing to 16, items 13–15 become slots and item 16
        // becomes the new add button.
        for (int i = 0; i < 4; i++) 
        {
            GameObject ob		= (GameObject)GameObject.Instantiate(m_obContent);
            ob.name				= m_arrContent.Count.ToString("D2");
            ob.transform.parent = m_obContent.transform.parent;
            ob.transform.localScale = Vector3.one;
            ob.transform.localPosition = Vector3.zero;
            m_arrContent.Add(ob);

            content     = m_arrContent[m_arrContent.Count-1].GetComponent<UIPanelRelicContent>();
            content.initialize(m_arrContent.Count-1);
        }

        // At the cap no more slots can be bought, so the trailing add button is hidden: with 28
        // slots, item 28 is hidden.
        if(GameDefine.Define._relicSlotCount.Int >= 28)
        {
            m_arrContent[m_arrContent.Count-1].SetActive(false);
        }

        m_grid.repositionNow = true;
    }

    public void SetRelicInfo(int index, int lv, iRelic db)
    {
        m_current           = index;
        m_strName.text      = Localization.Get(db.Name);
        float value         = RelicInfo.Instance.GetPoint(db.Index, lv);
        
        m_strDesc.text		= Localization.Get("RelicDesc" + db.Index.ToString("D2"), value.ToString("F1"));
        
        m_btnUpgrade.SetActive(true);
        GameDefine.Define.Instance.SetButtonEnable(m_btnUpgrade, lv>0 && lv < db.MaxLv.Int);

        // At max level the cost reads Max; otherwise it shows the cost for the current level, and
        // upgrading needs a level above 0.
        if(lv >= db.MaxLv.Int)
        {
            m_strUpgradeCost.text		= "Max";
            GameDefine.Define.Instance.SetButtonEnable(m_btnUpgrade, false);
        }
        else
        {
            m_strUpgradeCost.text		= db.GetUpgradeCost(lv).ToString();
            GameDefine.Define.Instance.SetButtonEnable(m_btnUpgrade, lv > 0);
        }

        // Cost type 0 shows the battle point icon; any other value shows the coin icon.
        m_sprUpgradeCost.spriteName	= (db.UpCostType == 0) ? "room_battlepoint" : "room_coin";
    }

    /// <summary>
    /// Price of the next relic when x are owned: with n = x + 1, cost = 40n² − 40n + 100, so 0
    /// owned costs 100, 1 costs 180 and 2 costs 340.
    /// </summary>
    int GetBuyCost(int x)
    {
        x++;
        int cost = (40 * (x * x)) - (40 * x) + 100;

        return cost;
    }
	
    void RelicRemoveOKCallback()
    {
        // Clears the slot in both parallel arrays, then calls SortEmpty on each with the same
        // index so ids and levels stay aligned.
        GameDefine.Define._relicIdnr.SetAt(m_current, 0);
        GameDefine.Define._relicLv.SetAt(m_current, 0);

        GameDefine.Define._relicIdnr.SortEmpty(m_current);
        GameDefine.Define._relicLv.SortEmpty(m_current);
        
        GameDefine.Define.Instance.save_information("CggIj", false);
        GameDefine.Define.Instance.save_information("CggIk", false);
        Show();
    }

    void onClickRelicRemove(GameObject go)
    {
        // The remove confirmation appears only for an occupied slot.
        int index		= GameDefine.Define._relicIdnr.At(m_current);
        if(index > 0)
        {
            iRelic db       = RelicInfo.Instance.GetInfo[index-1];
            string name		= Localization.Get(db.Name);
            GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("RemoveConfirm", name), RelicRemoveOKCallback);
        }
    }

    void onClickRelicBuy(GameObject go)
    {
        // Checked in order: enough battle points, then a free slot, then a random draw.
        int cost		= GetBuyCost(RelicInfo.Instance.GetRelicHaveCount());
        if(GameDefine.Define._battlePoint.Int < cost) // battlepoint 부족
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughBattlepoint"));
            return;
        }

        if(RelicInfo.Instance.GetRelicHaveCount() >= GameDefine.Define._relicSlotCount.Int)
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughRelicSlot"));
            return;
        }

        // CreateRandom returns a 1-based table index; when it is 0 or less nothing is drawn and
        // nothing is charged.
        int takeIndex           = RelicInfo.Instance.CreateRandom();
        if(takeIndex > 0)
        {
            GameMain.Instance.play_wave("upgrade");

            iRelic db			= RelicInfo.Instance.GetInfo[takeIndex-1];
            string name			= Localization.Get(db.Name);
            
            // The owned count and the cost are applied only after a successful draw, and then
            // saved in one call.
            GameDefine.Define._relicHaveCount.Int++;
            GameDefine.Define._battlePoint.Int -= cost;
            GameDefine.Define.Instance.save_information();
            
            GameMain.Instance.panelMain.UpdateLable();
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("TakeRelic", name));

            m_current = 0;
            Show();
        }
    }

    void onClickRelicUpgrade(GameObject go)
    {
        // An empty slot cannot be upgraded.
        if(GameDefine.Define._relicIdnr.At(m_current) <= 0)
            return;

        int index           = GameDefine.Define._relicIdnr.At(m_current);
        iRelic db           = RelicInfo.Instance.GetInfo[index-1];
        
        // The cost is checked against the matching currency; a cost type other than 0 or 1 is
        // neither checked nor charged.
        long costValue		= db.GetUpgradeCost(GameDefine.Define._relicLv.At(m_current));
        if(db.UpCostType == 0) // battlepoint
        {
            if(GameDefine.Define._battlePoint.Int < (int)costValue)
            {
                GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughBattlepoint"));
                return;
            }
        }
        else if(db.UpCostType == 1) // coin
        {
            if(GameDefine.Define._coin.Long < costValue)
            {
                GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughCoin"));
                return;
            }
        }

        // The level rises before the charge, and both are saved together below.
        GameDefine.Define._relicLv.AddValue(m_current, 1);

        if(db.UpCostType == 0) // battlepoint
            GameDefine.Define._battlePoint.Int -= (int)costValue;
        else if(db.UpCostType == 1) // coin
            GameDefine.Define._coin.Long -= costValue;

        GameDefine.Define.Instance.save_information();

        // The item, the detail area and the animation are refreshed from the new level.
        UIPanelRelicContent content     = m_arrContent[m_current].GetComponent<UIPanelRelicContent>();
        content.initialize(m_current);

        SetRelicInfo(m_current, GameDefine.Define._relicLv.At(m_current), db);
        m_arrContent[m_current].GetComponent<UIPanelRelicContent>().UpgradeAnim();

        // A pooled effect is parented to the upgraded slot item.
        GameObject obUpgradeEff         = GameMain.Instance.CreateObjectOfPool("UpgradeSlotEff", m_arrContent[m_current].transform);
        OnceAnimation eff               = obUpgradeEff.GetComponent<OnceAnimation>();

        eff.initialize(false);

        GameMain.Instance.panelMain.UpdateLable();
        GameMain.Instance.play_wave("upgrade");
    }
}
