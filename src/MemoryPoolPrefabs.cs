using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of instances of one prefab: GetObject hands out an inactive one or a new copy, and
/// RefundObject takes it back by deactivating it.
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
        OnceAnimation once;
        if (go.TryGetComponent(out once))
            once.m_useMemPool = this;
        return go;
    }

    public void RefundObject(GameObject go)
    {
        go.SetActive(false);
    }
}
