/// <summary>
/// Singleton front for CRC-32 checksums of byte arrays, array prefixes or UTF-8 encoded strings.
/// Each call uses a fresh CCrc32, so calls share no state.
/// </summary>
public class CChecksumCalculator : CSingleton<CChecksumCalculator>
{
	public static CChecksumCalculator Instance
	{
		get { return GetInstance(); }
	}

	public uint ComputeChecksum(byte[] _Data)
	{
		return ComputeChecksum(_Data, _Data.Length);
	}

	/// <summary>
	/// _Length must not exceed _Data.Length, because update indexes every byte below it.
	/// </summary>
	public uint ComputeChecksum(byte[] _Data, int _Length)
	{
		CCrc32 crc = new CCrc32();
		crc.update(_Data, _Length);
		return (uint)crc.getCrc();
	}

	public uint ComputeChecksum(string _Text)
	{
		return ComputeChecksum(System.Text.Encoding.UTF8.GetBytes(_Text));
	}
}
