/*
 * Exposes a static Instance returning m_this, which starts as null.
 */
using UnityEngine;

public class StoreKitEventListener : MonoBehaviour
{
    static StoreKitEventListener m_this = null;

    public static StoreKitEventListener Instance{
        get{
            return m_this;
        }
    }
}
