/*
 * Drives one shop slot. initialize binds it to a shop row by index and fills its price and icon. A
 * click, or UIPanelShop sending SelectSlot, pushes that row into the shop panel's details and
 * moves the choose marker onto the slot.
 */
using UnityEngine;
using P31;

public class UIPanelShopContent : MonoBehaviour {
    [SerializeField] UISprite m_portrait;
    [SerializeField] UILabel m_strCost;
    [SerializeField] UILabel m_strDollar;

    private StaticData.iShop m_data = null;
    private int m_index = 0;

    void Awake() {
        GameDefine.Define.Instance.AddClickEventListener(gameObject, new UIEventListener.VoidDelegate(onClickPortrait));
    }
    void Start() {
    }
    public void initialize(int index) {
        m_index = index;
        m_data = StaticData.ShopInfo.Instance.GetInfo[index];

        // Rows below 6 show the stone cost, or the Free text when the cost is 0. Later rows hide
        // that and show the dollar price of in-app product index - 6.
        if(index < 6) {
            m_strDollar.gameObject.SetActive(false);
            m_strCost.transform.parent.gameObject.SetActive(true);
            m_strCost.text = (m_data.Cost.Int == 0) ? Localization.Get("Free") : m_data.Cost.Int.ToString();
        } else {
            m_strDollar.gameObject.SetActive(true);
            m_strDollar.text = "US$" + GameDefine.Define._arrInAppProducts[(index - 6)].cost.ToString();
            m_strCost.transform.parent.gameObject.SetActive(false);
        }
        // e.g. index 3 gives the sprite "shop_icon03".
        m_portrait.spriteName = "shop_icon" + m_index.ToString("D2");
    }

    public void SelectSlot() {
        // Does nothing until initialize has run.
        if(m_data == null) return;
        GameMain.Instance.panelMain.m_panelShop.SetShopInfo(m_index, m_data);
        GameMain.Instance.panelMain.SetChooseTransform(transform);
    }

    void onClickPortrait(GameObject go) {
        GameMain.Instance.play_wave("button02");
        SelectSlot();
    }
}
