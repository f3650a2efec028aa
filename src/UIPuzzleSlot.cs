using UnityEngine;

/// <summary>One cell of a lane: its food or monster sprite and the taps left on a locked cell.</summary>
public class UIPuzzleSlot : MonoBehaviour
{
    [SerializeField]
    UISprite m_sprFood;
    [SerializeField]
    UILabel m_strLockCount;

    public void SetFoodIcon(string spriteName, int lockCount)
    {
        m_sprFood.spriteName = spriteName;
        SetLockCount(lockCount);
    }

    /// <summary>0 hides the number.</summary>
    public void SetLockCount(int lockCount)
    {
        m_strLockCount.text = lockCount > 0 ? lockCount.ToString() : string.Empty;
    }
}
