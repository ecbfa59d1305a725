/*
 * Reply holding an offset and three arrays (int values, int clan ids and clan name strings), which
 * Exec passes to INetCmdExec.OnNetCmdClanRankingsReply. Every array goes out as a WriteVarInt
 * count followed by its elements, and Deserialize reads them back in the same order. ReadArraySize
 * checks each count against the remaining bytes before allocation.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdClanRankingsReply : DataPacket {


	/// <summary>
	/// Copied through unchanged; nothing here relates it to the array indexes.
	/// </summary>
	public int m_offset;
	public int[] m_value;
	public int[] m_clanId;
	public string[] m_clanname;

	// Default constructor
	public NetCmdClanRankingsReply() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.ClanRankingsReply); 
	}

	public override void Exec(INetCmdExec e)
	{
		e.OnNetCmdClanRankingsReply(this);
	}

	public override void Deserialize(BinaryReader r)
	{
		m_offset = r.ReadInt32();
		int arraySize3 = ReadArraySize(r, 4); 
		m_value = new int[arraySize3];
		for(int i = 0; i < m_value.Length; i++)
		{
			m_value[i] = r.ReadInt32();
		}
		int arraySize4 = ReadArraySize(r, 4); 
		m_clanId = new int[arraySize4];
		for(int i = 0; i < m_clanId.Length; i++)
		{
			m_clanId[i] = r.ReadInt32();
		}
		// Strings are checked at a minimum of one byte each. With 20 bytes left, a count of 50
		// throws while a count of 20 passes, yet the individual ReadUtf8 calls may still run out
		// of data later.
		int arraySize5 = ReadArraySize(r, 1); 
		m_clanname = new string[arraySize5];
		for(int i = 0; i < m_clanname.Length; i++)
		{
			m_clanname[i] = (string)(ReadUtf8(r)); 
		}
	}

	/// <summary>
	/// Same check as in NetCmdClanQueryReply: a negative count, or a count times minElementSize
	/// above the remaining length, throws InvalidDataException.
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
		w.Write((int)m_offset);
		WriteVarInt(w, (int)(m_value != null ? m_value.Length : 0)); 
		if(m_value != null){
		for(int i = 0; i < m_value.Length; i++)
		{
			w.Write((int)(m_value[i]));
		}
		}
		WriteVarInt(w, (int)(m_clanId != null ? m_clanId.Length : 0)); 
		if(m_clanId != null){
		for(int i = 0; i < m_clanId.Length; i++)
		{
			w.Write((int)(m_clanId[i]));
		}
		}
		// Each array's count is written separately, so three arrays of different lengths are
		// encoded and decoded without complaint.
		WriteVarInt(w, (int)(m_clanname != null ? m_clanname.Length : 0)); 
		if(m_clanname != null){
		for(int i = 0; i < m_clanname.Length; i++)
		{
			WriteUtf8(w, (string)(m_clanname[i])); 
		}
		}
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdClanRankingsReply";
		str += ": Offset=[";
		str += string.Format("{0}", (int)(m_offset));
		str += "]";
		str += ", Value=[";
		for(int i = 0; i < (m_value != null ? m_value.Length : 0); i++)
		{
			if(i > 0)
			{
				str += ",";
			}
			str += string.Format("{0}:", i);
			str += string.Format("{0}", (int)(m_value[i]));
		}
		str += "]";
		str += ", ClanId=[";
		for(int i = 0; i < (m_clanId != null ? m_clanId.Length : 0); i++)
		{
			if(i > 0)
			{
				str += ",";
			}
			str += string.Format("{0}:", i);
			str += string.Format("{0}", (int)(m_clanId[i]));
		}
		str += "]";
		str += ", Clanname=[";
		// A null name entry appends nothing, leaving only its index, for example 0:,1:Alpha.
		for(int i = 0; i < (m_clanname != null ? m_clanname.Length : 0); i++)
		{
			if(i > 0)
			{
				str += ",";
			}
			str += string.Format("{0}:", i);
			str += (string)(m_clanname[i]);
		}
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
