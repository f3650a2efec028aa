/*
 * One row of the staff purchase grid, showing a staff entry's portrait, cost and unlock stage and
 * forwarding clicks to the purchase panel. The row keeps its staff data and position, so
 * SelectSlot can hand both to UIPanelStaffBuy.SetStaffInfo and move the shared selection marker
 * onto the row.
 */
using UnityEngine;
using MiniJSON;
using GameDefine;

public class UIPanelStaffBuyContent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnSlot;
    [SerializeField]
    private GameObject m_obBuy;
    [SerializeField]
    private UISprite m_portrait;
    [SerializeField]
    private UISprite m_portraitNone;
    [SerializeField]
    private UILabel m_strLv;
    [SerializeField]
    private UILabel m_strCost;
    [SerializeField]
    private UISprite m_sprCost;
    [SerializeField]
    private UILabel m_strGrade;
    [SerializeField]
    private GameObject m_obGrade;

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
    }

    public StaticData.iStaff GetData()
    {
        return m_data;
    }

    int GetBuyCost(StaticData.iStaff db)
    {
        int cost = db.BuyCost.Int;
        if (db.PaidCost.Int > 0)
            cost = db.PaidCost.Int;
        return cost;
    }

    public void initialize(int index, StaticData.iStaff db)
    {
        m_data = db;
        m_index = index;
        int staffLV = StaticData.StaffInfo.Instance.GetStaffLv(m_data.Index + 1);
        int rebirth = StaticData.StaffInfo.Instance.GetRebirthLv(m_data.Index + 1);
        // The portrait shows once the staff is owned, opens at stage 1, or the best stage has
        // reached its OpenFloor; otherwise the locked variant shows.
        m_portrait.gameObject.SetActive(staffLV > 0 || db.OpenFloor.Int == 1 || db.OpenFloor.Int - 1 < Define._bestStageNo.Int);
        m_portraitNone.gameObject.SetActive(!m_portrait.gameObject.activeSelf);
        m_strLv.gameObject.SetActive(staffLV > 0);
        m_obBuy.SetActive(!m_strLv.gameObject.activeSelf);
        m_strGrade.text = m_data.Rare.Int.ToString();
        if (m_portrait.gameObject.activeSelf)
        {
            m_obGrade.SetActive(true);
            m_strCost.text = GetBuyCost(m_data).ToString();
            m_sprCost.spriteName = m_data.PaidCost.Int > 0 ? "room_jem" : "room_battlepoint";
            m_sprCost.MakePixelPerfect();
            // Table Index is 0-based and padded to two digits: Index 3 gives puzzle_monster03,
            // while the level lookups above use Index plus 1.
            m_portrait.spriteName = string.Format("puzzle_monster{0:00}", m_data.Index);
        }
        else
        {
            m_portraitNone.spriteName = string.Format("puzzle_monster{0:00}_00", m_data.Index);
            // A locked row keeps the level label visible to show the unlock stage, and hides cost
            // and grade.
            m_strLv.gameObject.SetActive(true);
            m_obBuy.SetActive(false);
            m_obGrade.SetActive(false);
        }

        // Owned rows read Have; locked rows read STAGE plus the OpenFloor number.
        m_strLv.text = staffLV > 0 ? Localization.Get("Have") : "STAGE " + db.OpenFloor.Int;
    }

    public void UpgradeAnim()
    {
        // m_anim is fetched in Start, so this must not run before Start.
        m_anim.Stop();
        m_anim.Play();
    }

    public void SelectSlot()
    {
        GameMain.Instance.panelMain.panelStaffBuy.SetStaffInfo(m_index, m_data);
        GameMain.Instance.panelMain.SetChooseTransform(transform);
    }

    void onClickPortrait(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);
        SelectSlot();
    }
}
