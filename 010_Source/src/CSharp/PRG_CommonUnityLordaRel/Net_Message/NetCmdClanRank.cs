/*
 * Request packet of two Int32 fields, a user id and a clan rank, written and read in that order
 * for a fixed eight-byte payload; Exec is empty.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanRank : DataPacket {


	public int m_userId;
	public int m_clanRank;

	// Default constructor
	public NetCmdClanRank() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanRank); 
	}

	public override void Exec(INetCmdExec e)
	{
	}

	/// <summary>
	/// The size is fixed, so no length checks are needed; a shorter payload makes ReadInt32 throw
	/// EndOfStreamException.
	/// </summary>
	public override void Deserialize(BinaryReader r)
	{
		m_userId = r.ReadInt32();
		m_clanRank = r.ReadInt32();
	}

	protected override void Serialize(BinaryWriter w)
	{
		w.Write((int)m_userId);
		w.Write((int)m_clanRank);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanRank";
		str += ": UserId=[";
		str += string.Format("{0}", (int)(m_userId));
		str += "]";
		str += ", ClanRank=[";
		str += string.Format("{0}", (int)(m_clanRank));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
