/// <summary>
/// Converts a block's bytes from a source version to a destination version.
/// </summary>
public interface IBlockConverter
{
	byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion);
}
