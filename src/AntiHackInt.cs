/*
 * Holds an int in two uint fields after XOR with a per-instance random key from 1 to 999, so no
 * single field holds the plain value; Int decodes on read and re-encodes on write.
 */
using UnityEngine;

public class AntiHackInt
{
	private uint m_foreInt;
	private uint m_backInt;
	private uint m_xorKey;

    private bool bIsInit;

    static System.Random _Random = new System.Random(System.DateTime.Now.Millisecond);

    public AntiHackInt(uint val = 0)
    {
        Init(val);
    }

    public void Init(uint value)
    {
        m_foreInt = 0;
        m_backInt = 0;
        m_xorKey = (uint)_Random.Next(1, 1000);

        uint temp = value ^ m_xorKey;
        // The high 16 bits go to the low half of m_foreInt and the low 16 bits to the high half of
        // m_backInt; the getter's shifts reverse this.
        m_foreInt = (temp & 0xFFFF0000) >> 16;
        m_backInt = (temp & 0x0000FFFF) << 16;
        bIsInit = true;
    }

	public int Int
	{
		get
		{
            if (!bIsInit)
                Init(0);
			uint _r_val = (m_foreInt << 16 | m_backInt >> 16) ^ m_xorKey;
			return (int)_r_val;
		}
		set
		{
            if (!bIsInit)
                Init((uint)value);
            uint temp = (uint)value ^ m_xorKey;
            m_foreInt = (temp & 0xFFFF0000) >> 16;
            m_backInt = (temp & 0x0000FFFF) << 16;
		}
	}
}
