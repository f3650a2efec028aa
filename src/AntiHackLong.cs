/// <summary>
/// The long twin of AntiHackInt: value XOR key, the high 32 bits kept in the low half of m_foreLong
/// and the low 32 bits in the high half of m_backLong.
/// </summary>
public class AntiHackLong
{
    private ulong m_foreLong;
    private ulong m_backLong;
    private ulong m_xorKey;

    static System.Random _Random = new System.Random(System.DateTime.Now.Millisecond);

    public AntiHackLong(long val = 0)
    {
        // The key is 1 to 999, so it is never 0.
        m_xorKey = (ulong)_Random.Next(1, 1000);
        Long = val;
    }

    public long Long
    {
        get
        {
            return (long)((m_foreLong << 32 | m_backLong >> 32) ^ m_xorKey);
        }
        set
        {
            ulong temp = (ulong)value ^ m_xorKey;
            m_foreLong = (temp & 0xFFFFFFFF00000000) >> 32;
            m_backLong = (temp & 0x00000000FFFFFFFF) << 32;
        }
    }
}
