/*
 * Base component supplying the m_idnr number that subclasses read.
 */
using UnityEngine;

public class GObject : MonoBehaviour
{
    public int m_idnr = 0;
    void Awake()
    {

    }
    void Start()
    {
        
    }
    void OnEnable()
    {
        
    }
}
