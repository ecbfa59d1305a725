/*
 * Keeps int and long values in arrays guarded by an MD5 digest of their raw bytes. Both
 * constructors fill the slots with random numbers and record the digest, and each SetValue writes
 * one slot and then recomputes the digest over the whole array. GetValue rehashes the array and
 * kills the current process if the result differs from the stored digest, so any change made to
 * the array outside SetValue ends the program on the next read. The comparison helpers all read
 * through GetValue.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;

class CProtectedIntArray
{
    private int[] m_Ints;
    private byte[] m_MD5;

    internal CProtectedIntArray( int _Size )
    {
        m_Ints = new int[_Size];
		// Slots start with random non-negative values rather than zero, and the digest below
		// covers them.
		Random random = new Random ();
		for ( int i = 0 ; i < m_Ints .Length ; i++ ) {
			m_Ints[i] = random.Next ();
		}
		// Four bytes per int: a 3-slot array yields a 12-byte buffer for hashing.
		byte[] array = new byte[m_Ints.Length * 4];
		Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
		m_MD5 = CUtils.MD5Sum(array);
    }

    private bool Check(byte[] _Val1, byte[] _Val2)
    {
        // Returns false when either digest is null or the lengths differ, before comparing byte by
        // byte.
        if (_Val1 == null || _Val2 == null || _Val1.Length != _Val2.Length) { return false; }
        for (int i = 0; i < _Val1.Length; i++) { if (_Val1[i] != _Val2[i]) { return false; } }
        return true;
    }

    internal void SetValue(int _Idx, string _Value)
    {
        // Convert.ToInt32 throws on text that is not an int before anything is stored, so the slot
        // and the digest stay unchanged.
        m_Ints[_Idx] = Convert.ToInt32(_Value);
        byte[] array = new byte[m_Ints.Length * 4];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        m_MD5 = CUtils.MD5Sum(array);
    }

    internal void SetValue(int _Idx, int _Value)
    {
        m_Ints[_Idx] = _Value;
        byte[] array = new byte[m_Ints.Length * 4];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        m_MD5 = CUtils.MD5Sum(array);
    }

    internal int GetValue(int _Idx)
    {
        byte[] array = new byte[m_Ints.Length * 4];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        byte[] array2 = CUtils.MD5Sum(array);
        // The empty loop keeps this call from returning while the kill takes effect.
        if (!Check(array2, m_MD5)) { Process.GetCurrentProcess().Kill(); while (true) { }; }
        return m_Ints[_Idx];
    }

    /// <summary>
    /// Each comparison rehashes the full array through GetValue, so its cost grows with the array
    /// size.
    /// </summary>
    internal bool GT(int _Idx, int _Value)
    {
        return GetValue(_Idx) > _Value;
    }

    internal bool GTE(int _Idx, int _Value)
    {
        return GetValue(_Idx) >= _Value;
    }

    internal bool LT(int _Idx, int _Value)
    {
        return GetValue(_Idx) < _Value;
    }

    internal bool LTE(int _Idx, int _Value)
    {
        return GetValue(_Idx) <= _Value;
    }

    internal bool EQ(int _Idx, int _Value)
    {
        return GetValue(_Idx) == _Value;
    }
}

class CProtectedLongArray
{
    private long[] m_Ints;
    private byte[] m_MD5;

    internal CProtectedLongArray(int _Size)
    {
        m_Ints = new long[_Size];
		Random random = new Random ();
		for ( int i = 0 ; i < m_Ints .Length ; i++ ) {
			// random.Next gives only non-negative int values, so long slots start within that
			// range.
			m_Ints[i] = random.Next ();
		}
		// Eight bytes per long, so the digest spans the whole array.
		byte[] array = new byte[m_Ints.Length * 8];
		Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
		m_MD5 = CUtils.MD5Sum(array);
    }

    private bool Check(byte[] _Val1, byte[] _Val2)
    {
        if (_Val1 == null || _Val2 == null || _Val1.Length != _Val2.Length) { return false; }
        for (int i = 0; i < _Val1.Length; i++) { if (_Val1[i] != _Val2[i]) { return false; } }
        return true;
    }

    internal void SetValue(int _Idx, string _Value)
    {
        m_Ints[_Idx] = Convert.ToInt64(_Value);
        byte[] array = new byte[m_Ints.Length * 8];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        m_MD5 = CUtils.MD5Sum(array);
    }

    internal void SetValue(int _Idx, long _Value)
    {
        m_Ints[_Idx] = _Value;
        byte[] array = new byte[m_Ints.Length * 8];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        m_MD5 = CUtils.MD5Sum(array);
    }

    internal long GetValue(int _Idx)
    {
        byte[] array = new byte[m_Ints.Length * 8];
        Buffer.BlockCopy(m_Ints, 0, array, 0, array.Length);
        byte[] array2 = CUtils.MD5Sum(array);
        if (!Check(array2, m_MD5)) { Process.GetCurrentProcess().Kill(); while (true) { }; }
        return m_Ints[_Idx];
    }

    internal bool GT(int _Idx, long _Value)
    {
        return GetValue(_Idx) > _Value;
    }

    internal bool GTE(int _Idx, long _Value)
    {
        return GetValue(_Idx) >= _Value;
    }

    internal bool LT(int _Idx, long _Value)
    {
        return GetValue(_Idx) < _Value;
    }

    internal bool LTE(int _Idx, long _Value)
    {
        return GetValue(_Idx) <= _Value;
    }

    internal bool EQ(int _Idx, long _Value)
    {
        return GetValue(_Idx) == _Value;
    }
}
