/*
 * Lists other games. Show only sets a flag, and the next fixed step builds the list from
 * GameLogo's info list when that list has entries. The build clones the contents template into the
 * grid and initializes each item with its app id, image URL and title. Later Shows find the list
 * already built and skip the build. Each fixed step also handles the back key through the base
 * class.
 */
using UnityEngine;

public class UIPanelMoreGame : UIPanelBasic
{
    public UIGrid m_grid;
    public UIPanelMoreGameContents m_contents;
    public GameObject m_BtnExit;

    bool m_isLoaded = false;
    System.Collections.Generic.List<GameObject> m_arrList = new System.Collections.Generic.List<GameObject>();
    
	void Awake ()
    {
        m_isLoaded = false;
        GameDefine.Define.Instance.AddClickEventListener(m_BtnExit, onClickExit);
	}
	
	void Start ()
    {
	}

    public void Show()
    {
        m_isLoaded = true;
    }

    void FixedUpdate()
    {
        if (m_isLoaded)
        {
            m_isLoaded = false;
            // The flag is cleared even when the info list is empty, so nothing is built until Show
            // is called again.
            if (GameLogo._arrGameMoreInfos.Count > 0 && m_arrList.Count == 0)
            {
                SetChildContents();
            }
        }

        UpdateBackSpaceKey();
    }

    void SetChildContents()
    {
        m_contents.gameObject.SetActive(true);
        m_arrList.Add(m_contents.gameObject);
        // The template is item 0. The clones are named "01", "02" and so on and placed under the
        // grid.
        for (int i = 1; i < GameLogo._arrGameMoreInfos.Count; i++)
        {
            GameObject go = GameObject.Instantiate(m_contents.gameObject) as GameObject;
            go.name = i.ToString("D2");
            go.transform.parent = m_grid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            m_arrList.Add(go);
        }

        for (int i = 0; i < m_arrList.Count; i++)
        {
            GameDefine.iGameMoreInfo info = GameLogo._arrGameMoreInfos[i];
            UIPanelMoreGameContents content = m_arrList[i].GetComponent<UIPanelMoreGameContents>();
            if (content != null)
            {
                content.initialize(info.AppID, info.ImageURL, info.Title);
            }
        }
        // Lets the grid lay out the new items.
        m_grid.repositionNow = true;
    }

    void onClickExit(GameObject go)
    {
        OnOut();
    }
}
