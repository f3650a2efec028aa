/*
 * Applies the AntiHackInt encoding to a fixed-size int array, with one key shared by all elements.
 * It adds JSON round-tripping through MiniJSON and a compaction that removes one element. Reads at
 * or past the end return 0, and writes there are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class AntiHackIntArray
{
    private uint[] m_foreInt;
    private uint[] m_backInt;
    private uint m_xorKey;
    static System.Random _Random = new System.Random(System.DateTime.Now.Millisecond);
    
    public AntiHackIntArray(int arrCount)
    {
        m_foreInt = new uint[arrCount];
        m_backInt = new uint[arrCount];
        m_xorKey = (uint)_Random.Next(1, 1000);
        for(int i = 0; i < arrCount; i++)
        {
            m_foreInt[i] = 0;
            m_backInt[i] = 0;
            SetAt(i, 0);
        }
    }
	
    public void AddValue(int index, int val)
    {
        int beforevalue = At(index);
        SetAt(index, beforevalue + val);
    }

    public void SetAt(int index, int val)
    {
        if(index < m_foreInt.Length)
        {
            uint temp = (uint)val ^ m_xorKey;
            m_foreInt[index] = (temp & 0xFFFF0000) >> 16;
            m_backInt[index] = (temp & 0x0000FFFF) << 16;
        }
    }
    /// <summary>
    /// Copies arr into the leading slots; elements beyond the array size fall to SetAt's bounds
    /// check.
    /// </summary>
    public void SetAt(int[] arr)
    {
        if (arr.Length > 0)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                SetAt(i, arr[i]);
            }
        }
    }

    public int At(int index)
    {
        if(index >= m_foreInt.Length)
            return 0;

        uint _r_val = (m_foreInt[index] << 16 | m_backInt[index] >> 16) ^ m_xorKey;
        return (int)_r_val;
    }

    public string ToJsonString()
    {
        List<int> data = new List<int>();
        for (int i = 0; i < m_foreInt.Length; i++)
            data.Add(At(i));
        string str = Json.Serialize(data.ToArray());
        return str;
    }

    public void SetArray(string strJsonArray)
    {
        // A null string or one shorter than two characters zeroes every slot instead of parsing.
        if (strJsonArray == null || strJsonArray.Length < 2)
        {
            for (int i = 0; i < m_foreInt.Length; i++)
                SetAt(i, 0);
            return;
        }
        
        int total = 0;
        List<object> list = (List<object>)Json.Deserialize(strJsonArray);
        foreach(object num in list)
        {
            int value = System.Convert.ToInt32(num);
            SetAt(total++, value);
        }
    }

    public int GetSize()
    {
        return m_foreInt.Length;
    }

    public int[] ToIntArray()
    {
        int[] arr = new int[m_foreInt.Length];
        for (int i = 0; i < arr.Length; i++)
            arr[i] = At(i);
        return arr;
    }
    
    /// <summary>
    /// Removes the element at emptyIndex and shifts later ones down, leaving the last slot 0: [5,
    /// 7, 9] with emptyIndex 1 becomes [5, 9, 0].
    /// </summary>
    public void SortEmpty(int emptyIndex)
    {
        List<int> arr = new List<int>();
        for (int i = 0; i < m_foreInt.Length; i++)
        {
            arr.Add(At(i));
            SetAt(i, 0);
        }
        arr.RemoveAt(emptyIndex);
        for (int i = 0; i < arr.Count; i++)
        {
            SetAt(i, arr[i]);
        }
    }
}
