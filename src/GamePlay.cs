using UnityEngine;

/// <summary>
/// The battle scene's controller: the puzzle panel, its popups, effect and enemy pools, the fever
/// fire and the result screen's video bonus.
/// </summary>
public class GamePlay : GameScene
{
    static GamePlay m_instance;
    public static GamePlay Instance { get { return m_instance; } }

    public UIPanelPuzzle panelMain;

    [SerializeField]
    GameObject m_obFeverFire;

    void Awake()
    {
        m_instance = this;
        ShowLoadingBar(false);
        m_obFeverFire.SetActive(false);
    }

    void Start()
    {
        AudioManager.Instance.PlayBGA("battle");
    }

    protected override void OnVideoCompleted(bool isSuccess, int index)
    {
        if (isSuccess)
            onVideoComplete(index);
    }

    void onVideoComplete(int state)
    {
        if (state == OnVideoCallbackState.RESULT)
            GetPanel<UIPanelPuzzleResult>("PanelPuzzleResult").CompleteVideoResult();
    }

    /// <summary>A floating text that tells a missed tap was defended.</summary>
    public void CreateCurseDefenseEffect(string text)
    {
        CreateObjectOfPool("CurseDefense").GetComponentInChildren<UILabel>().text = text;
    }

    public GameObject SetEnableFeverFire(bool enable)
    {
        m_obFeverFire.SetActive(enable);
        return m_obFeverFire;
    }
}
