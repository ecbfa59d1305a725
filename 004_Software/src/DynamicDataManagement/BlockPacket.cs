using System;

/// <summary>
/// Daten eines Blockes im Binärformat
/// </summary>
public class BlockPacket
{
	/// <summary>
	/// Plain container; nothing here checks Checksum or either length against Data.
	/// </summary>
	public int Version;
	public int Checksum;
	public byte[] Data;
	public int RawLength;
	public int CompressedLength;
	public byte CompressionType;
}
