/*
 * Request packet holding a clan name and a clan id, written through WriteUtf8 first and as an
 * Int32 second. Exec is empty, so a decoded one reaches no handler.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanQuery : DataPacket {


	public string m_clanname;
	public int m_clanId;

	// Default constructor
	public NetCmdClanQuery() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanQuery); 
	}

	public override void Exec(INetCmdExec e)
	{
	}

	public override void Deserialize(BinaryReader r)
	{
		m_clanname = (string)(ReadUtf8(r)); 
		m_clanId = r.ReadInt32();
	}

	protected override void Serialize(BinaryWriter w)
	{
		// Both fields are written every time; neither is optional on the wire.
		WriteUtf8(w, (string)(m_clanname)); 
		w.Write((int)m_clanId);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanQuery";
		str += ": Clanname=[";
		str += (string)(m_clanname);
		str += "]";
		str += ", ClanId=[";
		str += string.Format("{0}", (int)(m_clanId));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
