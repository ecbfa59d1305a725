/*
 * Packet 159 carries a reward id, a user id and a UTF-8 username, and Exec passes it to
 * OnNetCmdVoucherRedeemReply.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdVoucherRedeemReply : DataPacket
	{
		public int m_rewardId ;
		public int m_userId ;
		public string m_username ;

		public NetCmdVoucherRedeemReply()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 159;
		}
		
		public override void Exec(INetCmdExec e)
		{
			e.OnNetCmdVoucherRedeemReply(this);
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_rewardId = r.ReadInt32();
			m_userId = r.ReadInt32();
			// The username comes after the two fixed 4-byte ints, so this read order must mirror
			// Serialize.
			m_username = ReadUtf8(r);
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_rewardId);
			w.Write(m_userId);
			WriteUtf8(w, m_username);
		}
		
		public override string ToString()
		{
			string s = "NetCmdVoucherRedeemReply";
			s += ": RewardId=["; s += string.Format("{0}", m_rewardId); s += "]";
			s += ", UserId=["; s += string.Format("{0}", m_userId); s += "]";
			// A null username prints as Username=[].
			s += ", Username=["; s += m_username; s += "]";
			return s;
		}
	}
	
}
