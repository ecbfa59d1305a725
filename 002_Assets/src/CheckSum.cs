/// <summary>
/// Holds ints together with an MD5 of their raw bytes. Construction fills every slot with a random
/// value and hashes the array; each SetValue rewrites one slot and rehashes the whole array.
/// GetValue, and the comparison helpers built on it, rehash before reading, and on a mismatch with
/// the stored hash they kill the current process instead of returning the value.
/// </summary>
internal class CProtectedIntArray
{
    internal CProtectedIntArray(int _Size)
    {
        m_Ints = new int[_Size];

        for (int i = 0; i < m_Ints.Length; i++)
        {
            // Unity's int Range excludes the upper bound, so values run from int.MinValue to
            // int.MaxValue - 1.
            m_Ints[i] = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }
        // _Size ints become _Size * 4 bytes for hashing.
        byte[] data = new byte[m_Ints.Length * 4];
        System.Buffer.BlockCopy(m_Ints, 0, data, 0, data.Length);
        m_MD5 = CUtils.MD5Sum(data);
    }

    /// <summary>
    /// Compares byte by byte over the length of _Val1; null on either side counts as a mismatch.
    /// </summary>
    private bool Check(byte[] _Val1, byte[] _Val2)
    {
        if (_Val1 == null || _Val2 == null)
        {
            return false;
        }

        for (int i = 0; i < _Val1.Length; ++i)
        {
            if (_Val1[i] != _Val2[i])
            {
                return false;
            }
        }

        return true;
    }

    internal void SetValue(int _Idx, string _Value)
    {
        // Convert.ToInt32 throws on non-numeric or out-of-range text, which leaves both the slot
        // and the hash unchanged; a null string stores 0.
        m_Ints[_Idx] = System.Convert.ToInt32(_Value);
        byte[] data = new byte[m_Ints.Length * 4];
        System.Buffer.BlockCopy(m_Ints, 0, data, 0, data.Length);

        m_MD5 = CUtils.MD5Sum(data);
    }

    internal void SetValue(int _Idx, int _Value)
    {
        m_Ints[_Idx] = _Value;
        byte[] data = new byte[m_Ints.Length * 4];
        System.Buffer.BlockCopy(m_Ints, 0, data, 0, data.Length);

        m_MD5 = CUtils.MD5Sum(data);
    }

    internal int GetValue(int _Idx)
    {
        byte[] data = new byte[m_Ints.Length * 4];
        System.Buffer.BlockCopy(m_Ints, 0, data, 0, data.Length);
        byte[] md5 = CUtils.MD5Sum(data);

        if (!Check(md5, m_MD5))
        {
            // Termination comes first; the quit call and the 0 are reached only if Kill does not
            // end execution.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            CUnityUtils.ApplicationQuit();

            return 0;
        }

        return m_Ints[_Idx];
    }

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

    int[] m_Ints;
    byte[] m_MD5;
    static string _Salt;
}
