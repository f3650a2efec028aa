// Stand-in for the anti-cheat toolkit's obscured values: the value is kept XOR-ed with a random
// key in memory, as the game's own AntiHackInt does, and converts to and from the plain type.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        static readonly Random s_random = new Random();
        int m_key, m_hidden;
        public static implicit operator ObscuredInt(int value) { int key = s_random.Next(1, 1000); return new ObscuredInt { m_key = key, m_hidden = value ^ key }; }
        public static implicit operator int(ObscuredInt value) { return value.m_hidden ^ value.m_key; }
    }

    public struct ObscuredLong
    {
        static readonly Random s_random = new Random();
        long m_key, m_hidden;
        public static implicit operator ObscuredLong(long value) { long key = s_random.Next(1, 1000); return new ObscuredLong { m_key = key, m_hidden = value ^ key }; }
        public static implicit operator long(ObscuredLong value) { return value.m_hidden ^ value.m_key; }
    }

    public struct ObscuredFloat
    {
        static readonly Random s_random = new Random();
        int m_key, m_hidden;
        public static implicit operator ObscuredFloat(float value) { int key = s_random.Next(1, 1000); return new ObscuredFloat { m_key = key, m_hidden = BitConverter.SingleToInt32Bits(value) ^ key }; }
        public static implicit operator float(ObscuredFloat value) { return BitConverter.Int32BitsToSingle(value.m_hidden ^ value.m_key); }
    }
}
