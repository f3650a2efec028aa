// Stand-in for the EasyMotion2D sprite animation plugin. A clip plays for clipLength seconds, from
// Play or on enable; at its end the animation event named for it in clipEvents ("clip=Method"),
// or endEvent for any clip, is sent to the object, as the prefab's clip data would.
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteAnimationEvent
    {
        public float floatParameter;
    }

    public class SpriteRenderer : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class SpriteAnimation : MonoBehaviour
    {
        public float clipLength = 1f;
        public bool playAutomatically = true;
        public string endEvent;
        public string[] clipEvents = new string[0];

        string m_clip;
        float m_time = -1f;

        public string clip { get { return m_clip; } }
        public bool isPlaying { get { return m_time >= 0f; } }

        void OnEnable() { if (playAutomatically) Play(); }

        public void Play() { Play(string.Empty); }
        public void Play(string name) { m_clip = name; m_time = 0f; }
        public void Stop() { m_time = -1f; }
        public void StopAll() { Stop(); }

        void Update()
        {
            if (m_time < 0f) return;
            m_time += Time.deltaTime;
            if (m_time < clipLength) return;
            m_time = -1f;
            string ev = endEvent;
            foreach (string pair in clipEvents)
                if (pair.StartsWith(m_clip + "=")) ev = pair.Substring(m_clip.Length + 1);
            if (!string.IsNullOrEmpty(ev)) SendMessage(ev, new SpriteAnimationEvent());
        }
    }
}
