/*
 * Drives one slot item in the relic grid. initialize reads the saved id and level for its index
 * and shows the relic portrait and level, an empty slot, or the add-slot button when the index is
 * past the owned slot count. Clicking an add button asks to buy four more slots with stones.
 * Clicking a slot selects it and pushes its data to the relic panel.
 */
using UnityEngine;
using StaticData;
using GameActionLockList;


public class UIPanelRelicContent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnSlot;

    [SerializeField]
    private GameObject m_obAdd;

    [SerializeField]
    private UISprite m_portrait;
    [SerializeField]
    private UILabel m_strLv;

    private iRelic m_data;
    private int m_index;
    private Animation m_anim;

    void Awake ()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnSlot, onClickPortrait);
    }

    void Start()
    {
        // Hides the child named Chose if it exists.
        Transform chose = transform.FindChild("Chose");
        if(chose != null)
        {
            chose.gameObject.SetActive(false);
        }

        m_anim = GetComponent<Animation>();
    }
    
    public iRelic GetData()
    {
        return m_data;
    }
    
	public void initialize (int index)
    {
        m_index             = index;

        int idnr            = GameDefine.Define._relicIdnr.At(m_index);
        int level           = GameDefine.Define._relicLv.At(m_index);

        // Indexes below the owned slot count are real slots; higher indexes show the add button.
        if(index < GameDefine.Define._relicSlotCount.Int)
        {
            m_obAdd.SetActive(false);

            if(idnr > 0)
            {
                // Ids are 1-based into the table while icon names are 0-based: id 3 uses
                // relic_icon02.
                m_data          = RelicInfo.Instance.GetInfo[idnr-1];
                m_strLv.text	= "Lv" + level;
                m_portrait.gameObject.SetActive(true);
                m_portrait.spriteName   = string.Format("relic_icon{0:00}", idnr-1);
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
        }

        // The level label is shown only when an id is set.
        m_strLv.gameObject.SetActive(idnr > 0);
	}

    public void SelectSlot()
    {
        // Only initialize sets m_data, and only for an occupied slot, so an item that was never
        // filled does nothing.
        if(m_data == null)
            return;

        int idnr            = GameDefine.Define._relicIdnr.At(m_index);
        
        if(idnr > 0)
        {
            int level           = GameDefine.Define._relicLv.At(m_index);
            GameMain.Instance.panelMain.panelRelic.SetRelicInfo(m_index, level, m_data);
            GameMain.Instance.panelMain.SetChooseTransform(transform);
        }
    }

    int GetBuySlotCost()
    {
        // The stone price rises 100 for every four slots above 12: 12 slots cost 100, 16 cost 200
        // and 24 cost 400.
        return 100 + ((GameDefine.Define._relicSlotCount.Int-12)/4)*100;
    }

    public void UpgradeAnim()
    {
        m_anim.Stop();
        m_anim.Play();
    }
    
    void SlotBuyOKCallback()
    {
        // The price is read again at confirm time from the current slot count.
        int cost		= GetBuySlotCost();
        if(GameDefine.Define._stoneCount.Int < cost) // Stone 부족
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotEnoughStone"));
            return;
        }
        
        // Below the cap of 28 slots, stones are spent, four slots are added and saved locally and
        // to the server, and the relic panel appends matching items.
        if(GameDefine.Define._relicSlotCount.Int < 28)
        {
            GameMain.Instance.play_wave("turn");
            
            GameDefine.Define._stoneCount.Int -= cost;
            GameDefine.Define._relicSlotCount.Int += 4;
            
            GameDefine.Define.Instance.save_information();
            
            GameMain.Instance.panelMain.panelRelic.CreateNewSlot();
            GameMain.Instance.panelMain.UpdateLable();
            GameMain.Instance.onDataSaveToServe(false);
        }
    }

    void onClickPortrait(GameObject go)
    {
        GameMain.Instance.play_wave("button02");
        
        // An active add object marks this item as the buy-slot button.
        if(m_obAdd.activeSelf)
        {
            int cost		= GetBuySlotCost();
            string content	= Localization.Get("SlotBuy", 4);
            
            UIPanelBuyConfirm confirm = GameMain.Instance.GetPanel<UIPanelBuyConfirm>("PanelBuyConfirm");
            confirm.Show(cost.ToString(), Localization.Get("BuyConfirm", content), SlotBuyOKCallback);
        }
        else
        {
            SelectSlot();
        }
    }
}
