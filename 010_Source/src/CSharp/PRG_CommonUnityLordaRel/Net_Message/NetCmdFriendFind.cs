/*
 * Request packet of a query string, a sort string, a limit and a query id. Both strings are
 * written through WriteUtf8 ahead of the two Int32 fields, and Exec is empty.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdFriendFind : DataPacket {


	public string m_query;
	public string m_sort;
	public int m_limit;
	public int m_queryId;

	// Default constructor
	public NetCmdFriendFind() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.FriendFind); 
	}

	public override void Exec(INetCmdExec e)
	{
	}

	public override void Deserialize(BinaryReader r)
	{
		// The two strings must be read before the integers, mirroring Serialize, because the
		// string lengths decide where m_limit starts.
		m_query = (string)(ReadUtf8(r)); 
		m_sort = (string)(ReadUtf8(r)); 
		m_limit = r.ReadInt32();
		m_queryId = r.ReadInt32();
	}

	protected override void Serialize(BinaryWriter w)
	{
		WriteUtf8(w, (string)(m_query)); 
		WriteUtf8(w, (string)(m_sort)); 
		w.Write((int)m_limit);
		w.Write((int)m_queryId);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdFriendFind";
		str += ": Query=[";
		str += (string)(m_query);
		str += "]";
		str += ", Sort=[";
		str += (string)(m_sort);
		str += "]";
		str += ", Limit=[";
		str += string.Format("{0}", (int)(m_limit));
		str += "]";
		str += ", QueryId=[";
		str += string.Format("{0}", (int)(m_queryId));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
