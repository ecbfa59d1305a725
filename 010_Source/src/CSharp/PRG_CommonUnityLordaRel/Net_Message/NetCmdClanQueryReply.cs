/*
 * Reply carrying a clan name, a clan id and two int arrays, m_userId and m_money, which Exec
 * passes to INetCmdExec.OnNetCmdClanQueryReply. Each array goes on the wire as a WriteVarInt count
 * followed by that many Int32 values. On reading, ReadArraySize checks each count against the
 * bytes left before the array is allocated.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanQueryReply : DataPacket {


	public string m_clanname;
	public int m_clanId;
	public int[] m_userId;
	public int[] m_money;

	// Default constructor
	public NetCmdClanQueryReply() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanQueryReply); 
	}

	public override void Exec(INetCmdExec e)
	{
		e.OnNetCmdClanQueryReply(this);
	}

	public override void Deserialize(BinaryReader r)
	{
		m_clanname = (string)(ReadUtf8(r)); 
		m_clanId = r.ReadInt32();
		int arraySize1 = ReadArraySize(r, 4); 
		m_userId = new int[arraySize1];
		for(int i = 0; i < m_userId.Length; i++)
		{
			m_userId[i] = r.ReadInt32();
		}
		int arraySize2 = ReadArraySize(r, 4); 
		m_money = new int[arraySize2];
		for(int i = 0; i < m_money.Length; i++)
		{
			m_money[i] = r.ReadInt32();
		}
	}

	/// <summary>
	/// Throws InvalidDataException for a negative count, or for one needing more than the remaining
	/// bytes at minElementSize each. With 30 bytes left and minElementSize 4, a count of 7 (28
	/// bytes) passes and a count of 8 (32 bytes) throws. The long cast stops size * 4 from
	/// overflowing int.
	/// </summary>
	private int ReadArraySize(BinaryReader r, int minElementSize)
	{
		int size = (int)(ReadVarInt(r));
		long remaining = r.BaseStream.Length - r.BaseStream.Position;
		if(size < 0 || (long)size * minElementSize > remaining)
		{
			throw new InvalidDataException("Array size exceeds packet data");
		}
		return size;
	}

	protected override void Serialize(BinaryWriter w)
	{
		WriteUtf8(w, (string)(m_clanname)); 
		w.Write((int)m_clanId);
		// A null array is written as count 0, so after a round trip it comes back as an empty
		// array, not null.
		WriteVarInt(w, (int)(m_userId != null ? m_userId.Length : 0)); 
		if(m_userId != null){
		for(int i = 0; i < m_userId.Length; i++)
		{
			w.Write((int)(m_userId[i]));
		}
		}
		WriteVarInt(w, (int)(m_money != null ? m_money.Length : 0)); 
		if(m_money != null){
		for(int i = 0; i < m_money.Length; i++)
		{
			w.Write((int)(m_money[i]));
		}
		}
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanQueryReply";
		str += ": Clanname=[";
		str += (string)(m_clanname);
		str += "]";
		str += ", ClanId=[";
		str += string.Format("{0}", (int)(m_clanId));
		str += "]";
		str += ", UserId=[";
		for(int i = 0; i < (m_userId != null ? m_userId.Length : 0); i++)
		{
			if(i > 0)
			{
				str += ",";
			}
			str += string.Format("{0}:", i);
			str += string.Format("{0}", (int)(m_userId[i]));
		}
		str += "]";
		str += ", Money=[";
		for(int i = 0; i < (m_money != null ? m_money.Length : 0); i++)
		{
			if(i > 0)
			{
				str += ",";
			}
			str += string.Format("{0}:", i);
			str += string.Format("{0}", (int)(m_money[i]));
		}
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
