/*
 * Carries two integer keys plus an old and a new string value. Serialize and Deserialize use the
 * same field order: two Int32 keys, then the two strings through WriteUtf8 and ReadUtf8.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanPropSet : DataPacket {


	public int m_propKey;
	public int m_propKey2;
	public string m_oldVal;
	public string m_newVal;

	// Default constructor
	public NetCmdClanPropSet() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanPropSet); 
	}

	/// <summary>
	/// Empty, so NetCmdDeserializer can decode a packet of this kind, but calling Exec on it
	/// reaches no INetCmdExec handler.
	/// </summary>
	public override void Exec(INetCmdExec e)
	{
	}

	public override void Deserialize(BinaryReader r)
	{
		m_propKey = r.ReadInt32();
		m_propKey2 = r.ReadInt32();
		m_oldVal = (string)(ReadUtf8(r)); 
		m_newVal = (string)(ReadUtf8(r)); 
	}

	/// <summary>
	/// Must mirror Deserialize exactly: the keys first, then the old value, then the new value.
	/// </summary>
	protected override void Serialize(BinaryWriter w)
	{
		w.Write((int)m_propKey);
		w.Write((int)m_propKey2);
		WriteUtf8(w, (string)(m_oldVal)); 
		WriteUtf8(w, (string)(m_newVal)); 
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanPropSet";
		str += ": PropKey=[";
		str += string.Format("{0}", (int)(m_propKey));
		str += "]";
		str += ", PropKey2=[";
		str += string.Format("{0}", (int)(m_propKey2));
		str += "]";
		str += ", OldVal=[";
		str += (string)(m_oldVal);
		str += "]";
		str += ", NewVal=[";
		str += (string)(m_newVal);
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
