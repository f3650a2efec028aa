using UnityEngine;

/// <summary>
/// Shakes an object sideways around its rest position: speed swings a second, amplitude fading to
/// zero over count swings.
/// </summary>
public class ObjectShake : MonoBehaviour
{
    GameObject m_target;
    Vector3 m_origin;
    float m_speed;
    float m_amplitude;
    float m_duration;
    float m_timer;

    public void SetShakeObject(GameObject go)
    {
        m_target = go;
    }

    public void SetOriginPosition(Vector3 pos)
    {
        m_origin = pos;
    }

    public void PlayObjectShake(float speed, float amplitude, int count)
    {
        m_speed = speed;
        m_amplitude = amplitude;
        m_duration = m_timer = count / speed;
    }

    void Update()
    {
        if (m_timer <= 0.0f || m_target == null)
            return;
        m_timer -= Time.deltaTime;
        float offset = m_timer > 0.0f ? m_amplitude * (m_timer / m_duration) * (float)System.Math.Sin(m_timer * m_speed * 2.0 * System.Math.PI) : 0.0f;
        m_target.transform.localPosition = m_origin + new Vector3(offset, 0.0f, 0.0f);
    }
}
