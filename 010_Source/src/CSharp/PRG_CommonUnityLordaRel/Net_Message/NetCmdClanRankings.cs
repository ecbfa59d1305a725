/*
 * Request packet holding an offset and a count as two Int32 values in that order. Exec is empty,
 * so decoded ones reach no handler.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanRankings : DataPacket {


	public int m_offset;
	public int m_count;

	// Default constructor
	public NetCmdClanRankings() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanRankings); 
	}

	public override void Exec(INetCmdExec e)
	{
	}

	public override void Deserialize(BinaryReader r)
	{
		m_offset = r.ReadInt32();
		m_count = r.ReadInt32();
	}

	protected override void Serialize(BinaryWriter w)
	{
		// Nothing limits m_offset or m_count here; negative or large values are written as given.
		w.Write((int)m_offset);
		w.Write((int)m_count);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanRankings";
		str += ": Offset=[";
		str += string.Format("{0}", (int)(m_offset));
		str += "]";
		str += ", Count=[";
		str += string.Format("{0}", (int)(m_count));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
