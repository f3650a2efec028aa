using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of instances of one prefab: GetObject hands out an inactive one or a new copy, rearmed,
/// and RefundObject takes it back by deactivating it.
/// </summary>
public class MemoryPoolPrefabs : MonoBehaviour
{
    public GameObject m_prefab;

    List<GameObject> m_objects = new List<GameObject>();

    public GameObject GetObject()
    {
        GameObject go = m_objects.Find(o => o != null && !o.activeSelf);
        if (go == null)
        {
            go = (GameObject)Instantiate(m_prefab);
            go.transform.parent = transform;
            m_objects.Add(go);
        }
        go.SetActive(true);
        // An effect is rearmed on every hand-out: one that came back keeps the spent life that sent
        // it back, and would return again at its first update.
        OnceAnimation once;
        if (go.TryGetComponent(out once))
        {
            once.m_useMemPool = this;
            once.initialize();
        }
        return go;
    }

    public void RefundObject(GameObject go)
    {
        go.SetActive(false);
    }
}
