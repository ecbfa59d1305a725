/*
 * Reply counterpart of NetCmdClanPropSet, carrying the two keys, one resulting string value and a
 * success byte; Exec hands the decoded packet to INetCmdExec.OnNetCmdClanPropSetReply.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanPropSetReply : DataPacket {


	public int m_propKey;
	public int m_propKey2;
	public string m_propVal;
	public byte m_success;

	// Default constructor
	public NetCmdClanPropSetReply() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanPropSetReply); 
	}

	public override void Exec(INetCmdExec e)
	{
		// Dispatch point. NetCmdExecDefault implements this handler as an empty virtual method, so
		// nothing happens unless a subclass overrides it.
		e.OnNetCmdClanPropSetReply(this);
	}

	public override void Deserialize(BinaryReader r)
	{
		m_propKey = r.ReadInt32();
		m_propKey2 = r.ReadInt32();
		m_propVal = (string)(ReadUtf8(r)); 
		// m_success is read as one raw byte after the string, and ToString prints its numeric
		// value.
		m_success = r.ReadByte();
	}

	protected override void Serialize(BinaryWriter w)
	{
		w.Write((int)m_propKey);
		w.Write((int)m_propKey2);
		WriteUtf8(w, (string)(m_propVal)); 
		w.Write((byte)m_success);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanPropSetReply";
		str += ": PropKey=[";
		str += string.Format("{0}", (int)(m_propKey));
		str += "]";
		str += ", PropKey2=[";
		str += string.Format("{0}", (int)(m_propKey2));
		str += "]";
		str += ", PropVal=[";
		str += (string)(m_propVal);
		str += "]";
		str += ", Success=[";
		str += string.Format("{0}", (byte)(m_success));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
