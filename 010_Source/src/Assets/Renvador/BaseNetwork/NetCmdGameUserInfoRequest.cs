/*
 * Asks for game user info for one game, identified by m_gameId and sent as a single 4-byte
 * integer; Serialize and Deserialize handle nothing else, and Exec leaves the packet unhandled.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGameUserInfoRequest : DataPacket
	{
		public int m_gameId;
		
		public NetCmdGameUserInfoRequest()
		{
		}
		
		public override byte GetCommandId()
		{
			return 113;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_gameId = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_gameId);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGameUserInfoRequest";
			s += ": GameId=["; s += String.Format("{0}", m_gameId); s += "]";
			return s;
		}
	}
}
