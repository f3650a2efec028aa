/*
 * Confirms removal of the staff member in the selected staff slot. Show stores the stone cost,
 * shows the refund that a paid removal would return, and enables that option only when enough
 * stones are held. A plain removal only clears the slot. The paid option also refunds coin from
 * past upgrades and battle points from rebirths and spends the stones, and either way the staff
 * arrays are compacted, saved and the staff panel is redrawn from slot 0.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using StaticData;

public class UIPanelRemoveConfirm :UIPanelBasic 
{
    [SerializeField]
    private GameObject m_btbCancel;
    [SerializeField]
    private GameObject m_btnRemove;
    [SerializeField]
    private GameObject m_btnRemoveOfReward;

    [SerializeField]
    private UILabel m_strContent;
    [SerializeField]
    private UILabel m_strNum;
    [SerializeField]
    private UILabel m_strRemoveOfRewardCoin;
    [SerializeField]
    private UILabel m_strRemoveOfRewardBattlepoint;

    /// <summary>
    /// Stone price set by Show and checked again before any stones are spent.
    /// </summary>
    private ObscuredInt m_cost;

    
    void Awake ()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnRemove, onClickRemove);
        GameDefine.Define.Instance.AddClickEventListener(m_btbCancel, onClickCancel);
        GameDefine.Define.Instance.AddClickEventListener(m_btnRemoveOfReward, onClickRemoveOfReward);
    }

    void Start ()
    {
        
    }

    void OnDisable ()
    {
    }

    void Update()
    {
        UpdateBackSpaceKey();
    }

    public void Show(int cost, string strContent)
    {
        m_cost                  = cost;
        m_strContent.text       = strContent;
        m_strNum.text           = cost.ToString();

        // The paid removal is enabled only when the stones cover the cost.
        GameDefine.Define.Instance.SetButtonEnable(m_btnRemoveOfReward, (GameDefine.Define._stoneCount.Int >= m_cost));

        int current             = GameMain.Instance.panelMain.panelStaff.Current;
        int startLv             = GameDefine.Define._staffLv.At(current);
        int staffIndex          = GameDefine.Define._staffIdnr.At(current);
        int staffTLv            = GameDefine.Define._staffRebirthLv.At(current);
        // Refund labels change only for an occupied slot; otherwise they keep their previous text.
        if(staffIndex > 0)
        {
            iStaff db               = StaffInfo.Instance.GetInfo[staffIndex-1];
            long coin               = GetRefundCoin(db, startLv, staffTLv);
            int battlepoint         = GetRefundBattlepoint(db, staffTLv);

            m_strRemoveOfRewardCoin.text        = coin.ToString();
            m_strRemoveOfRewardBattlepoint.text = battlepoint.ToString();
        }

        OnIn();
    }

    /// <summary>
    /// Refund equals every upgrade cost paid from level 1 (the hired level) up to lv, priced at the
    /// staff's rebirth level.
    /// </summary>
    long GetRefundCoin(iStaff db, int lv, int tLv)
    {
        long refund         = 0;
        // Sums costs for levels 1..lv−1: a level 4 staff adds the costs at 1, 2 and 3, and level 1
        // or 0 gives 0.
        for (int i = 1; i < lv; i++) 
        {
            refund	+= db.GetUpgradeCost(i, tLv);
        }

        return refund;
    }

    int GetRefundBattlepoint(iStaff db, int tLv)
    {
        int refund         = 0;
        // Sums rebirth costs for 0..tLv−1; a staff never reborn returns no battle points.
        for (int i = 0; i < tLv; i++) 
        {
            refund	+= db.GetRebirthCost(i);
        }

        return refund;
    }

    void RemoveContent(bool isRemoveOfReward)
    {
        UIPanelStaff panel          = GameMain.Instance.panelMain.panelStaff;
        int current                 = panel.Current;
        // Levels are read before the arrays are cleared, because the refund needs them.
        int startLv                 = GameDefine.Define._staffLv.At(current);
        int index                   = GameDefine.Define._staffIdnr.At(current);
        int tLv                     = GameDefine.Define._staffRebirthLv.At(current);

        if(index > 0)
        {
            iStaff db                   = StaffInfo.Instance.GetInfo[index-1];

            // All three parallel arrays are cleared and compacted at the same index so they stay
            // aligned.
            GameDefine.Define._staffIdnr.SetAt(current, 0);
            GameDefine.Define._staffLv.SetAt(current, 0);
            GameDefine.Define._staffRebirthLv.SetAt(current, 0);

            GameDefine.Define._staffIdnr.SortEmpty(current);
            GameDefine.Define._staffLv.SortEmpty(current);
            GameDefine.Define._staffRebirthLv.SortEmpty(current);

            // The stone count is checked again before any refund is granted or stones are charged.
            if(isRemoveOfReward && GameDefine.Define._stoneCount.Int >= m_cost)
            {
                long coin       = GetRefundCoin(db, startLv, tLv);
                int battlepoint = GetRefundBattlepoint(db, tLv);

                GameDefine.Define._coin.Long += coin;
                GameDefine.Define._battlePoint.Int	+= battlepoint;
                GameDefine.Define._stoneCount.Int -= m_cost;

                GoogleAnalytics.SendEvent("GameAction", "DelOfStone");
            }

            GameDefine.Define.Instance.save_information();

            // Selection returns to slot 0, and the staff panel's Show is called by message to
            // redraw it.
            panel.Current               = 0;
            panel.SendMessage("Show");
            GameMain.Instance.panelMain.UpdateLable();
        }
    }

    void onClickRemove(GameObject go)
    {
        RemoveContent(false);
        OnOut();
    }

    void onClickCancel(GameObject go)
    {
        OnOut();
    }

    void onClickRemoveOfReward(GameObject go)
    {
        // Without enough stones the dialog just closes and nothing is removed.
        if(GameDefine.Define._stoneCount.Int >= m_cost)
        {
            RemoveContent(true);
        }
        OnOut();
    }
}
