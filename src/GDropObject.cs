/*
 * A pooled pickup effect: each time it is enabled it restarts its animation, and it deactivates
 * itself after 3 seconds of unpaused time. When m_idnr is 0 it also adds one to the stone count,
 * saves it and plays a sound.
 */
using UnityEngine;
using EasyMotion2D;
using GameDefine;

public class GDropObject : GObject
{
    float m_timer;
    SpriteAnimation m_anim;

    void Awake()
    {
        m_anim = GetComponent<SpriteAnimation>();
    }
    void OnEnable()
    {
        m_timer = 0f;
        m_anim.Stop();
        m_anim.Play();
        if (m_idnr == 0)
        {
            GameDefine.Define._stoneCount.Int++;
            GameDefine.Define.Instance.save_information("CggIb", false);
            GamePlay.Instance.play_wave("holystone", false);
        }
    }
    void Start()
    {

    }

    void FixedUpdate()
    {
        if (Define._isPause == true)
            return;
        m_timer += Time.deltaTime;
        if (m_timer >= 3f)
        {
            gameObject.SetActive(false);
        }
    }
}
