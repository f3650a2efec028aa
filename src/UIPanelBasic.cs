/*
 * Base for popup panels. OnIn resets the intro animation's scale to one and replays it; OnOut
 * shrinks it to zero scale and then deactivates the panel's GameObject. Subclasses call
 * isClickBackSpaceKey or UpdateBackSpaceKey from their own per-frame code to close on Escape or Q.
 */
using UnityEngine;

public class UIPanelBasic : MonoBehaviour {

    public UnityEngine.Animation m_popupIntro = null;

    protected bool m_once = false;

	void Awake () {
    }
    // Use this for initialization
    void Start () {
	}

    void OnEnable()
    {
    }

    public virtual void OnIn()
    {

        if (m_popupIntro != null)
        {
            m_popupIntro.transform.localScale = Vector3.one;
            // Stopping before Play makes a panel reopened mid-animation restart its intro from the
            // beginning.
            m_popupIntro.Stop();
            m_popupIntro.Play();
        }
    }

    public virtual void OnOut()
    {
        if ( m_popupIntro != null  )
        {
            m_popupIntro.transform.localScale = Vector3.zero;
        }


        this.gameObject.SetActive( false );
    }


    protected bool isClickBackSpaceKey()
    {

        bool isClick = (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Q));

        // While a hook object is set, back presses are ignored.
        if (UIEventListener._HookObject != null)
        {
            isClick = false;
        }

        return isClick;
    }

    protected void UpdateBackSpaceKey()
    {
        //バックスペースキーで閉じます
        if (isClickBackSpaceKey())
        {
            UIPanelMessageBox _messageBox = FindObjectOfType<UIPanelMessageBox>();

            // Closes only when no message box exists or it is inactive, so Escape does not close
            // this panel underneath an open message box.
            if (_messageBox == null || _messageBox.gameObject.activeSelf == false)
            {
                OnOut();
            }
        }

    }

}
