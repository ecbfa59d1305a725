// Stand-in for the game server's copy of one save block of a player (sync V4), kept exactly as the client sent it.
public class CServerBlock
{
	public int m_Version;
	public int m_Checksum;
	public byte m_Compression;
	public int m_RawLength;
	public byte[] m_Data;
}
