/*
 * Packet 158 carries one UTF-8 string key. Its Exec is empty. NetCmdVoucherRedeemReply uses the
 * next id, 159.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdVoucherRedeem : DataPacket
	{
		public string m_key ;

		public NetCmdVoucherRedeem()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 158;
		}
		
		public override void Exec(INetCmdExec e)
		{
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_key = ReadUtf8(r);
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			WriteUtf8(w, m_key);
		}
		
		public override string ToString()
		{
			string s = "NetCmdVoucherRedeem";
			// A null key prints as Key=[].
			s += ": Key=["; s += m_key; s += "]";
			return s;
		}
	}
	
}
