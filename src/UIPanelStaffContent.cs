/*
 * One slot in the owned staff list. A slot below the purchased slot count shows the staff stored
 * at that position in the Define slot arrays, with level, rebirth level and a progress bar. A slot
 * at or past the count is a button that buys another slot with stones. Clicking opens the buy
 * confirmation for such a slot and otherwise selects the staff in the staff panel.
 */
using UnityEngine;
using MiniJSON;
using GameDefine;

public class UIPanelStaffContent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnSlot;
    [SerializeField]
    private GameObject m_obAdd;
    [SerializeField]
    private UISprite m_portrait;
    [SerializeField]
    private UILabel m_strLv;
    [SerializeField]
    private UILabel m_strTranscendLv;
    [SerializeField]
    private UILabel m_strGrade;
    [SerializeField]
    private GameObject m_obGrade;
    [SerializeField]
    private UISprite m_progressUpgrade;
    [SerializeField]
    private UILabel m_strSlotBuyCost;

    private StaticData.iStaff m_data;
    private int m_index;

    private Animation m_anim;

    // Use this for initialization
    void Awake()
    {
        Define.Instance.AddClickEventListener(m_btnSlot, onClickPortrait);
    }

    void Start()
    {
        m_anim = GetComponent<Animation>();
        // The selection marker child, if present, starts hidden.
        Transform chose = transform.FindChild("Chose");
        if (chose != null)
            chose.gameObject.SetActive(false);
    }

    public StaticData.iStaff GetData()
    {
        return m_data;
    }

    /// <summary>
    /// Reduces a non-negative value to 0 through 9: 23 gives 3.
    /// </summary>
    public int FloorDec1(int kb)
    {
        while (kb >= 10)
            kb -= 10;
        return kb;
    }

    /// <summary>
    /// Reduces a positive value to 1 through 10, so exact multiples of ten give 10: 30 gives 10, 25
    /// gives 5.
    /// </summary>
    public int FloorDec2(int kb)
    {
        while (kb > 10)
            kb -= 10;
        return kb;
    }

    public void initialize(int index)
    {
        m_index = index;
        if (index < Define._staffSlotCount.Int)
        {
            m_obAdd.SetActive(false);
            int id = Define._staffIdnr.At(m_index);
            int lv = Define._staffLv.At(m_index);
            int tlv = Define._staffRebirthLv.At(m_index);
            m_obGrade.SetActive(lv > 0);
            m_progressUpgrade.gameObject.SetActive(lv > 0);
            if (id > 0)
            {
                // The stored ID is table Index plus 1, hence the minus 1 here and in the sprite
                // name.
                m_data = StaticData.StaffInfo.Instance.GetInfo[id - 1];
                int maxlv = m_data.GetMaxLv(tlv);
                m_strLv.text = string.Format("Lv{0}/{1}", lv, maxlv);
                m_strTranscendLv.text = "+"+tlv;
                m_strGrade.text = m_data.Rare.Int.ToString();
                // Progress within the current block of ten levels: level 23 of max 30 gives 3 / 10
                // = 0.3, and at max level the bar is full.
                m_progressUpgrade.fillAmount = (lv >= maxlv) ? 1.0f : (float)FloorDec1(lv) / FloorDec2(maxlv);
                m_portrait.gameObject.SetActive(true);
                m_portrait.spriteName = string.Format("puzzle_monster{0:00}", id - 1);
            }
            else
            {
                m_portrait.gameObject.SetActive(false);
            }
        }
        else
        {
            m_portrait.gameObject.SetActive(false);
            m_obAdd.SetActive(true);
            m_obGrade.SetActive(false);
            m_progressUpgrade.gameObject.SetActive(false);
            m_strSlotBuyCost.text = GetBuySlotCost().ToString();
        }
    }

    public void SelectSlot()
    {
        // m_data is set only by an initialize that found a staff, and the ID is read again so that
        // a slot which is now empty is not selected.
        if (m_data == null)
            return;
        int staffid = Define._staffIdnr.At(m_index);
        if (staffid > 0)
        {
            int lv = Define._staffLv.At(m_index);
            int tlv = Define._staffRebirthLv.At(m_index);
            GameMain.Instance.panelMain.panelStaff.SetStaffInfo(m_index, lv, tlv, m_data);
            GameMain.Instance.panelMain.SetChooseTransform(transform);
        }
    }

    int GetBuySlotCost()
    {
        // 100 stones with 5 slots, rising by 100 per extra slot: 7 slots cost 300.
        return 100 + (Define._staffSlotCount.Int - 5) * 100;
    }

    void SlotBuyOKCallback()
    {
        // The cost is taken before the slot count grows, so it matches the price shown in the
        // confirmation.
        int cost = GetBuySlotCost();
        if (Define._stoneCount.Int < cost)
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotEnoughStone"), null);
            return;
        }
        GameMain.Instance.play_wave("turn", false);
        Define._stoneCount.Int -= cost;
        Define._staffSlotCount.Int++;
        Define.Instance.save_information();
        // Order: local save, new slot creation, label refresh, then server save.
        GameMain.Instance.panelMain.panelStaff.CreateNewSlot();

        GameMain.Instance.panelMain.UpdateLable();
        GameMain.Instance.onDataSaveToServe(false, null);
    }

    public void UpgradeAnim()
    {
        m_anim.Stop();
        m_anim.Play();
    }

    void onClickPortrait(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);
        if (m_obAdd.activeSelf)
        {
            int cost = GetBuySlotCost();
            string msg = Localization.Get("SlotBuy", 1);
            UIPanelBuyConfirm buypanel = GameMain.Instance.GetPanel<UIPanelBuyConfirm>("PanelBuyConfirm", true);
            buypanel.Show(cost.ToString(), Localization.Get("BuyConfirm", msg), SlotBuyOKCallback, null);
        }
        else
            SelectSlot();
    }
}
