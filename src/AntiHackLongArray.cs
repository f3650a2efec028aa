/*
 * Holds a fixed-length array of longs so no raw value sits in memory: each value is XORed with a
 * per-instance random key, and its two 32-bit halves go into separate ulong arrays. SetAt encodes
 * and At decodes, and the add, bulk and JSON methods go through them.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

// \brief 중요데이터의 Hack방지, long형 배열
public class AntiHackLongArray {
	
	public AntiHackLongArray(int arrCount) {
		m_foreInt = new ulong[arrCount];
		m_backInt = new ulong[arrCount];
		m_xorKey = (ulong)_Random.Next(1, 1000);
		for(int i = 0; i < arrCount; ++i) {
			m_foreInt[i] = 0;
			m_backInt[i] = 0;
			SetAt(i, 0);
		}
	}
	
	public void AddValue(int index, long val) {

		var refVal = At(index);
		SetAt(index, refVal + val);
	}
	
	public void SetAt(int index, long val) {	
		
		if(index < m_foreInt.Length) {	
	
			var xorVal = ((ulong)val) ^ m_xorKey;
			
			// The high half lands in the low bits of fore and the low half in the high bits of
			// back, e.g. xorVal 0x0000000500000007 gives fore 5 and back 0x0000000700000000.
			m_foreInt[index] = ((xorVal & 0xFFFFFFFF00000000) >> 32);
			m_backInt[index] = ((xorVal & 0x00000000FFFFFFFF) << 32);
		}
		else {
		}
	}
	
	public void SetAt(long[] arr) {
		if(arr.Length > 0) {
			for(int i = 0; i < arr.Length; ++i) {
				SetAt(i, arr[i]);
			}
		}
	}
	
	public long At(int index) {
		
		if(index >= m_foreInt.Length) {
			return 0;
		}
		
		// Shifting each part back and XORing with the same key restores the stored value.
		var xorVal = ((m_foreInt[index] << 32) | (m_backInt[index] >> 32)) ^ m_xorKey;
		return (long)xorVal;
	}
	
	public string ToJsonString() {
		List<long> retList = new List<long>();
		for(int i = 0; i < m_foreInt.Length; ++i) {
			retList.Add(At (i));
		}
		string retStr = Json.Serialize(retList.ToArray());
		return retStr;
	}
	
	
	public void SetArray(string strJsonArray) {
		
		// 기존정보 초기화
		if(strJsonArray == null || strJsonArray.Length < 2) {
			for(int i = 0; i < m_foreInt.Length; ++i) {
				// 기존정보 초기화 
				SetAt(i, 0);
			}	
			return ;
		}
		
		int index = 0;
		List<object> arrInfo =  (List<object>)Json.Deserialize(strJsonArray);

		// SetAt ignores entries past the array length, and slots with no entry keep their old
		// values.
		foreach(var val in arrInfo) {
			long iVal = System.Convert.ToInt64(val);
			SetAt(index++, iVal);
		}
	}
	
	public int GetSize() {
		return m_foreInt.Length;
	}
	
	public long[] ToLongArray() {
		long[] retArr = new long[m_foreInt.Length];
		
		for(int i = 0; i < retArr.Length; ++i) {
			retArr[i] = At(i);
		}
		
		return retArr;
	}
	
	ulong[] m_foreInt;
	ulong[] m_backInt;
	ulong m_xorKey;	
	
	static System.Random _Random = new System.Random(System.DateTime.Now.Millisecond);
}
