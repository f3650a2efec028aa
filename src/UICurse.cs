using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A boss stage's curse: BlockFood makes the cells of one team member need two taps, NuclearMatter
/// turns the empty side of each row into a curse cell. Other stages have none.
/// </summary>
public class UICurse : MonoBehaviour
{
    public enum eType
    {
        None,
        BlockFood,
        NuclearMatter,
    }

    [SerializeField]
    UISprite m_sprCurse;

    eType m_type;
    int m_blockFood;

    public void Initialize(bool isBoss)
    {
        m_type = isBoss ? (Random.Range(0, 2) == 0 ? eType.BlockFood : eType.NuclearMatter) : eType.None;
        if (m_type == eType.BlockFood)
        {
            // The blocked food is the cell code (staff id) of a random team member.
            List<int> team = new List<int>();
            for (int i = 0; i < GameDefine.Define._staffIdnr.GetSize(); i++)
            {
                if (GameDefine.Define._staffIdnr.At(i) > 0)
                    team.Add(GameDefine.Define._staffIdnr.At(i));
            }
            m_blockFood = team[Random.Range(0, team.Count)];
        }
        m_sprCurse.spriteName = m_type == eType.None ? string.Empty : "curse_" + m_type;
    }

    public eType GetCurseType()
    {
        return m_type;
    }

    public int GetBlockFood()
    {
        return m_blockFood;
    }
}
