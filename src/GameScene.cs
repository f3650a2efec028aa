using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the lobby (GameMain) and the battle (GamePlay) controllers share: popup panels made from
/// their prefabs, message boxes, the loading bar, sound effects and pools of effect prefabs.
/// </summary>
public class GameScene : MonoBehaviour
{
    [SerializeField]
    protected UISprite m_sprLoading;

    Dictionary<string, GameObject> m_panels = new Dictionary<string, GameObject>();
    Dictionary<string, MemoryPoolPrefabs> m_pools = new Dictionary<string, MemoryPoolPrefabs>();

    void OnEnable()
    {
        UnityAdsManager.UnityAdsVideoCompleted += OnVideoCompleted;
    }

    void OnDisable()
    {
        UnityAdsManager.UnityAdsVideoCompleted -= OnVideoCompleted;
    }

    /// <summary>A rewarded video has finished: the scene gives what the video at that index pays.</summary>
    protected virtual void OnVideoCompleted(bool isSuccess, int index)
    {
    }

    /// <summary>
    /// Creates the panel from its prefab the first time (named "name(Clone)"), activates it and
    /// returns its T. isTop brings it in front of the other panels.
    /// </summary>
    public T GetPanel<T>(string name, bool isTop = false) where T : Component
    {
        GameObject go;
        if (!m_panels.TryGetValue(name, out go) || go == null)
        {
            go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/" + name));
            go.transform.parent = transform;
            m_panels[name] = go;
        }
        if (isTop)
            go.transform.SetAsLastSibling();
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    /// <summary>Open popups; the notices that hide themselves off screen do not count.</summary>
    public int GetEnablePanelCount()
    {
        int count = 0;
        foreach (GameObject go in m_panels.Values)
        {
            UIPanelBasic panel;
            if (go != null && go.activeSelf && !(go.TryGetComponent(out panel) && (panel is UIPanelNoticBox || panel is UIPanelMissionComplete)))
                count++;
        }
        return count;
    }

    public void ShowOneButtonMessagebox(string text, GameDefine.Define.voidDelegate okCallback = null)
    {
        GetPanel<UIPanelMessageBox>("PanelMessageBox", true).Show(UIPanelMessageBox.eType.OneButto, text, okCallback);
    }

    public void ShowLoadingBar(bool show)
    {
        m_sprLoading.spriteName = "loading";
        m_sprLoading.gameObject.SetActive(show);
    }

    /// <summary>Plays a named effect, or with loop as the background music.</summary>
    public void play_wave(string name, bool loop = false)
    {
        if (loop)
            AudioManager.Instance.PlayBGA(name);
        else
            AudioManager.Instance.PlayEffect(name);
    }

    /// <summary>
    /// Takes an instance from the pool of that prefab, a resource path or the name of an effect
    /// under Prefabs/Effect; a returned or deactivated instance is reused.
    /// </summary>
    public GameObject CreateObjectOfPool(string name, Transform parent = null)
    {
        MemoryPoolPrefabs pool;
        if (!m_pools.TryGetValue(name, out pool))
        {
            pool = new GameObject("Pool " + System.IO.Path.GetFileName(name)).AddComponent<MemoryPoolPrefabs>();
            pool.transform.parent = transform;
            Destroy(pool.m_prefab);
            pool.m_prefab = (GameObject)Resources.Load(name.Contains("/") ? name : "Prefabs/Effect/" + name);
            m_pools[name] = pool;
        }
        GameObject go = pool.GetObject();
        if (parent != null)
            go.transform.parent = parent;
        return go;
    }
}
