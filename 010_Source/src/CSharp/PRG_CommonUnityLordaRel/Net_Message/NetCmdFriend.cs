/*
 * Request packet of a user id and a one-byte status, five bytes on the wire, whose Exec is empty.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdFriend : DataPacket {

	// Status constants
	public const int Status_Unfriend = 0;
	public const int Status_Friend = 1;
	public const int Status_Blocked = 2;


	public int m_userId;
	/// <summary>
	/// Read and written as one raw byte. Nothing checks it against the Status_ constants, and
	/// ToString prints the number, not the constant name.
	/// </summary>
	public byte m_status;

	// Default constructor
	public NetCmdFriend() 
	{
	}

	public override byte GetCommandId()
	{
		return (byte)(NetCmdId.Friend); 
	}

	public override void Exec(INetCmdExec e)
	{
	}

	public override void Deserialize(BinaryReader r)
	{
		m_userId = r.ReadInt32();
		m_status = r.ReadByte();
	}

	protected override void Serialize(BinaryWriter w)
	{
		w.Write((int)m_userId);
		w.Write((byte)m_status);
	}



	// ToString
	public override string ToString()
	{
		string str = "NetCmdFriend";
		str += ": UserId=[";
		str += string.Format("{0}", (int)(m_userId));
		str += "]";
		str += ", Status=[";
		str += string.Format("{0}", (byte)(m_status));
		str += "]";
		return str;
	}

};

} // namespace Server
} // namespace MinoMex
