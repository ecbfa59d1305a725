/// <summary>
/// Table-driven reflected CRC-32. The register starts at all ones, each byte is folded in through
/// the shared table, and the result is the register inverted.
/// </summary>
public class CCrc32
{
	private static uint[] s_Table;
	private uint m_Crc = 0xFFFFFFFF;

	public CCrc32()
	{
		// The table is built once, on the first construction, and every later instance shares it.
		if (s_Table == null)
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
			s_Table = table;
		}
	}

	public void update(byte[] _Data)
	{
		update(_Data, _Data.Length);
	}

	public void update(byte[] _Data, int _Length)
	{
		for (int i = 0; i < _Length; i++)
		{
			m_Crc = s_Table[(m_Crc ^ _Data[i]) & 0xFF] ^ (m_Crc >> 8);
		}
	}

	/// <summary>
	/// Reading does not reset the register, so further update calls continue the same checksum.
	/// With no data fed in the result is 0, because 0xFFFFFFFF ^ 0xFFFFFFFF is 0.
	/// </summary>
	public long getCrc()
	{
		return m_Crc ^ 0xFFFFFFFF;
	}
}
