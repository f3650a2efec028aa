/*
 * Plays a one-shot effect (sprite animation, legacy Animation or child particle systems) and
 * removes it once it ends. initialize restarts everything, and an end event or the m_lifetime
 * timer sets m_life to -1. On its next frame Update then returns the object to m_useMemPool,
 * destroys it or deactivates it. Awake records particle sizes in a flat list that
 * UpdateParticleSize reads back in the same order to rescale them. onEndAnimation is cleared on
 * every enable, so callers must subscribe after activating the object.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyMotion2D;

public class OnceAnimation : MonoBehaviour
{
    #region Delegate function

    /// <summary>
    /// Callbacks receive the effect object's name.
    /// </summary>
    public delegate void onAnimationDelegate(string strName);

    #endregion

    #region Public variables

    public onAnimationDelegate onEndAnimation;
    public onAnimationDelegate onEventAnimation;
    /// <summary>
    /// Copied as localPosition each frame while alive; cleared on disable.
    /// </summary>
    public GameObject m_obFollowObject;
    /// <summary>
    /// When set, finished objects go back to this pool instead of being destroyed or deactivated.
    /// </summary>
    public MemoryPoolPrefabs m_useMemPool;

    #endregion

    #region Private variables

    [SerializeField]
    bool m_isDestory = true;

    [SerializeField]
    bool m_isIgnoreDisable = false;

    [SerializeField]
    AudioClip m_clip = null;

    [SerializeField]
    float m_lifetime = 0.0f;

    /// <summary>
    /// initialize sets this to 0, and only a negative value makes Update remove the object.
    /// </summary>
    int m_life = 1;   // > 0인 경우, OnDisable로 들어가지 않게 함

    /// <summary>
    /// Alpha drop per second, set by the AlphaBlend event; zero means no fading.
    /// </summary>
    float m_alphaBlendFactor;

    SpriteAnimation m_anim;
    Animation m_animUI;
    EasyMotion2D.SpriteRenderer m_renderer;

    float m_timerLife;

    #endregion

    #region Unity event functions

    /// <summary>
    /// Flat list holding, for each particle system, its startSize, then lengthScale and
    /// velocityScale when it has a renderer. UpdateParticleSize reads it back in the same order, so
    /// the child particle systems must stay the same as at Awake. Two systems with renderers give
    /// six entries.
    /// </summary>
    private List<float> initialSizes = new List<float>();
    void Awake()
    {
        ParticleSystem[] arParticle = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in arParticle)
        {
            initialSizes.Add(ps.startSize);

            ParticleSystemRenderer psr = ps.GetComponent<ParticleSystemRenderer>();
            if (psr)
            {
                initialSizes.Add(psr.lengthScale);
                initialSizes.Add(psr.velocityScale);
            }
        }
    }

    void Start()
    {
        // initialize uses these cached references; if it runs before Start they are null and no
        // animation is restarted.
        m_anim = GetComponent< SpriteAnimation >();
        m_renderer = GetComponent< EasyMotion2D.SpriteRenderer >();

        m_animUI = this.GetComponent<Animation>();
    }

    void OnEnable()
    {
        // Subscribers are dropped on every enable, so a pooled object starts with none; register
        // after activation.
        onEndAnimation = null;

        if (m_renderer != null)
            m_renderer.color = Color.white;
    }

    void OnDisable()
    {
        m_obFollowObject = null;
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Must be called on each reuse, because m_life stays -1 after removal and Update would
    /// otherwise remove the object again on its next frame.
    /// </summary>
    public void initialize(bool isDestory = false)
    {
        m_isDestory = isDestory;
        m_life      = 0;
        m_timerLife = 0.0f;

        if ( m_anim != null )
        {
            m_anim.StopAll();
            m_anim.Play();
        }
        else if (m_animUI != null)
        {
            m_animUI.Stop();
            m_animUI.Play();
        }

        // Particle System이 함께 들어 있는 경우의 처리
        ParticleSystem[] arParticle = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach ( ParticleSystem particle in arParticle )
        {
            particle.Stop();
            particle.Play();
        }
    }

    void Update()
    {
        // With m_lifetime 2, once the summed frame times reach 2 the timer resets and the callback
        // fires. With m_isIgnoreDisable set, it fires every 2 seconds and the object stays.
        if (m_lifetime > 0.0f)
        {
            m_timerLife += Time.deltaTime;
            if (m_timerLife >= m_lifetime)
            {
                m_timerLife = 0.0f;
                if (!m_isIgnoreDisable)
                    m_life = -1;

                if (onEndAnimation != null) onEndAnimation(gameObject.name);
            }
        }
        
        if (m_life < 0)
        {
            // Removal order: pool first, then destroy, then deactivate.
            if(m_useMemPool != null) {
                m_useMemPool.RefundObject(this.gameObject);
            }else if (m_isDestory) {
                DestroyImmediate(gameObject);
            }else {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (m_alphaBlendFactor > 0.0f && m_renderer != null)
            {
                // A factor of 0.5 fades full alpha to zero in two seconds.
                m_renderer.color.a -= ( 1.0f * Time.deltaTime ) * m_alphaBlendFactor;
            }

            if (m_obFollowObject != null)
            {
                // Only the local position is copied, so it matches in world space only under the
                // same parent.
                transform.localPosition = m_obFollowObject.transform.localPosition;
            }
        }
    }

    #endregion

    #region Event functions by animation

    /// <summary>
    /// Called by sprite animation events through the method name.
    /// </summary>
    void EventAnimation(SpriteAnimationEvent evt)
    {
        if (onEventAnimation != null) onEventAnimation(gameObject.name);
    }

    void PlaySound ( SpriteAnimationEvent evt )
    {
        if(m_clip != null) {
            AudioManager.Instance.PlayAudioClip(m_clip);
        }
    }

    void AlphaBlend(SpriteAnimationEvent evt)
    {
        m_alphaBlendFactor = evt.floatParameter;
    }

    void EndAnimation (SpriteAnimationEvent evt )
    {
        if (!m_isIgnoreDisable) 
            m_life = -1;

        if (onEndAnimation != null) onEndAnimation(gameObject.name);
    }

    /// <summary>
    /// Parameterless variant for legacy Animation clip events.
    /// </summary>
    void EndAnimationUI()
    {
        if (!m_isIgnoreDisable)
            m_life = -1;

        if (onEndAnimation != null) onEndAnimation(gameObject.name);
    }


    #endregion

    #region Send SendMessage functions

    void OnceAnimationEvent(SpriteAnimationEvent evt)
    {
        // Requires an object tagged GameState, which receives the effect's name.
        GameObject gamestate = GameObject.FindWithTag("GameState");

        gamestate.SendMessage("OnceAnimationEvent", this.gameObject.name);
    }

    #endregion

    #region 

    /// <summary>
    /// Scales by the localScale magnitude, not by one axis: scale (1,1,1) has magnitude about
    /// 1.732, so a recorded startSize of 0.5 becomes about 0.87.
    /// </summary>
    public void UpdateParticleSize()
    {
        int i = 0;
        ParticleSystem[] arParticle = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in arParticle)
        {
            ps.startSize = initialSizes[i++] * gameObject.transform.localScale.magnitude;

            ParticleSystemRenderer psr = ps.GetComponent<ParticleSystemRenderer>();
            if (psr)
            {
                psr.lengthScale = initialSizes[i++] * gameObject.transform.localScale.magnitude;
                psr.velocityScale = initialSizes[i++] * gameObject.transform.localScale.magnitude;
            }
        }
    }

    #endregion
    
}
