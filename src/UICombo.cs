/*
 * Writes the combo count to its label, leaving it empty for zero or negative counts.
 */
using UnityEngine;

/// <summary>The combo counter; 0 hides it.</summary>
public class UICombo : MonoBehaviour
{
    [SerializeField]
    UILabel m_strCombo;

    public void ShowCombo(int combo)
    {
        m_strCombo.text = combo > 0 ? combo.ToString() : string.Empty;
    }
}
