/*
 * Drives the staff purchase screen: a grid of rows cloned from one template, a detail area for the
 * selected row and a buy button. Enabling the panel builds the rows once, fills each from the
 * static staff table and selects the first row. That row's SetStaffInfo call records the index
 * that later buy actions use. A buy click checks for a free slot and funds, then asks for
 * confirmation. The callback repeats those checks before spending currency, writing the slot
 * arrays and saving.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using GameDefine;

public class UIPanelStaffBuy : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnBuy;
    [SerializeField]
    private GameObject m_obContent;
    [SerializeField]
    private UIGrid m_grid;
    [SerializeField]
    private UILabel m_strName;
    [SerializeField]
    private UILabel m_strAttribute;
    [SerializeField]
    private UILabel m_strAttPoint;
    [SerializeField]
    private UILabel m_strRebirthPoint;
    [SerializeField]
    private UILabel m_strSkillName;
    [SerializeField]
    private UILabel m_strSkillDesc;
    [SerializeField]
    private UILabel m_strBuyCost;
    [SerializeField]
    private UISprite m_sprBuyCost;

    /// <summary>
    /// Row 0 is the template itself; the rest are clones created on the first Show.
    /// </summary>
    private List<GameObject> m_arrContent = new List<GameObject>();
    /// <summary>
    /// Index of the selected row in m_arrContent, set by SetStaffInfo.
    /// </summary>
    private int m_current;
    // Use this for initialization
    void Awake()
    {
        Define.Instance.AddClickEventListener(m_btnBuy, onClickBuy);
    }

    void Start()
    {
	
    }

    void OnEnable()
    {
        Show();
    }

    public void RemoveAllContent()
    {
        // Keeps the template and destroys only clones; clearing the list makes the next Show
        // rebuild every row.
        foreach(var ob in m_arrContent)
        {
            if(m_obContent != ob)
                GameObject.Destroy(ob);
        }
        m_arrContent.Clear();
    }

    void Show()
    {
        if(GameMain.Instance == null)
            return;
        PlayerPrefs.SetInt("NoticStaffFirst", 100);
        GameMain.Instance.panelMain.obNewNoticStaffBuy.SetActive(false);
        GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", true);
        // Rows are created only when the list is empty: one clone per staff entry after the first,
        // named by two-digit index such as 01, 02.
        if(m_arrContent.Count == 0)
        {
            m_arrContent.Add(m_obContent);
            for(int i = 1; i < StaticData.StaffInfo.Instance.GetInfo.Count; i++)
            {
                GameObject instance = (GameObject)GameObject.Instantiate(m_obContent);
                instance.name = i.ToString("D2");
                instance.transform.parent = m_obContent.transform.parent;
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                m_arrContent.Add(instance);
            }
        }

        int count = 0;
        for(int i = 0; i < StaticData.StaffInfo.Instance.GetInfo.Count; i++)
        {
            if(count < m_arrContent.Count)
            {
                UIPanelStaffBuyContent content = m_arrContent[count].GetComponent<UIPanelStaffBuyContent>();
                content.initialize(count++, StaticData.StaffInfo.Instance.GetInfo[i]);
            }
        }
        // Needs at least one row; selecting it fills the detail area and sets m_current to 0.
        m_arrContent[0].GetComponent<UIPanelStaffBuyContent>().SelectSlot();
        m_grid.repositionNow = true;
    }

    public void SetStaffInfo(int index, StaticData.iStaff db)
    {
        m_current = index;
        // Stored staff IDs are the table Index plus 1, so 0 can mark an empty slot.
        int staffLV = StaticData.StaffInfo.Instance.GetStaffLv(db.Index + 1);
        int rebirth = StaticData.StaffInfo.Instance.GetRebirthLv(db.Index + 1);
        m_strName.text = Localization.Get(db.NameDesc);
        m_strAttribute.text = Localization.Get("Attribute" + db.Attribute.ToString("D2"));
        // An unowned staff, level 0, shows the attack for level 1.
        m_strAttPoint.text = db.GetAttackPoint(staffLV < 1 ? 1 : staffLV, rebirth).ToString();
        m_strRebirthPoint.text = "+" + rebirth.ToString();
        m_strSkillName.text = Localization.Get(db.SkillName);
        m_strSkillDesc.text = db.GetSkillDesc();

        // Shown only for an unowned staff whose OpenFloor the best stage has reached: OpenFloor 50
        // with best stage 50 gives 49 < 50, so the button appears.
        m_btnBuy.SetActive(staffLV == 0 && db.OpenFloor.Int - 1 < Define._bestStageNo.Int);
        if (m_btnBuy.activeSelf)
        {
            m_strBuyCost.text = GetBuyCost(db).ToString();
            m_sprBuyCost.spriteName = db.PaidCost.Int > 0 ? "room_jem" : "room_battlepoint";
        }
    }

    /// <summary>
    /// A positive PaidCost is charged in gems; otherwise BuyCost is charged in battle points.
    /// </summary>
    int GetBuyCost(StaticData.iStaff db)
    {
        int cost = db.BuyCost.Int;
        if (db.PaidCost.Int > 0)
            cost = db.PaidCost.Int;
        return cost;
    }

    void UpdateDisplay()
    {
        // Re-initializes the selected row with its own data so it shows as owned after a purchase.
        UIPanelStaffBuyContent content = m_arrContent[m_current].GetComponent<UIPanelStaffBuyContent>();
        content.initialize(m_current, content.GetData());
        SetStaffInfo(m_current, content.GetData());
        GameMain.Instance.panelMain.UpdateLable();
    }

    void StaffBuyCallback()
    {
        // Runs after the confirm dialog, so slots and funds are checked again. A result of -1 is
        // read as no free slot.
        int freeSlot = -1;
        // Takes the first slot, within the purchased slot count, whose stored ID is 0 or less.
        for (int i = 0; i < Define._staffSlotCount.Int; i++)
        {
            if (Define._staffIdnr.At(i) <= 0)
            {
                freeSlot = i;
                break;
            }
        }
        if (freeSlot >= 0)
        {
            var db = m_arrContent[m_current].GetComponent<UIPanelStaffBuyContent>().GetData();
            int buyCost = GetBuyCost(db);
            // A negative PaidCost makes the purchase return without spending.
            if (db.PaidCost.Int == 0)
            {
                if (Define._battlePoint.Int < buyCost)
                    return;
                Define._battlePoint.Int -= buyCost;
            }
            else if(db.PaidCost.Int > 0)
            {
                if (Define._stoneCount.Int < buyCost)
                    return;
                Define._stoneCount.Int -= buyCost;
            }
            else
                return;

            GameMain.Instance.play_wave("upgrade", false);
            // The new staff starts at level 1 and rebirth 0; every purchase saves locally, and
            // only gem purchases also save to the server.
            Define._staffIdnr.SetAt(freeSlot, db.Index + 1);
            Define._staffLv.SetAt(freeSlot, 1);
            Define._staffRebirthLv.SetAt(freeSlot, 0);
            Define.Instance.save_information();

            if(db.PaidCost.Int > 0)
                GameMain.Instance.onDataSaveToServe(false, null);

            // The team bonus message opens 0.1 seconds later through Invoke.
            Invoke("NoticTeamBonusUp", 0.1f);
            UpdateDisplay();
        }
    }

    void NoticTeamBonusUp()
    {
        string att = StaticData.StaffInfo.Instance.GetTeamBonusAttPoint().ToString("F1");
        GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("TeamBonusMsg", att), null);
    }

    void onClickBuy(GameObject go)
    {
        // A result of -1 means no free slot, the same rule StaffBuyCallback uses.
        int freeSlot = -1;
        for (int i = 0; i < Define._staffSlotCount.Int; i++)
        {
            if (Define._staffIdnr.At(i) <= 0)
            {
                freeSlot = i;
                break;
            }
        }
        if (freeSlot < 0)
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughStaffSlot"), null);
            return;
        }
        var db = m_arrContent[m_current].GetComponent<UIPanelStaffBuyContent>().GetData();
        int buyCost = GetBuyCost(db);
        // Insufficient funds return silently here, unlike the missing-slot case, which shows a
        // message.
        if (db.PaidCost.Int == 0)
        {
            if (Define._battlePoint.Int < buyCost)
                return;
        }
        else if (db.PaidCost.Int > 0)
        {
            if (Define._stoneCount.Int < buyCost)
                return;
        }
        else
            return;
        GameMain.Instance.play_wave("button02", false);
        string name = Localization.Get(db.NameDesc);
        // StaffBuyCallback is passed as the callback that completes the purchase.
        GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("BuyConfirm", name), StaffBuyCallback, null);
    }
}
