/*
 * Wraps a single 32-bit integer, m_delay, as command 128; Serialize writes it, Deserialize reads
 * it back, Exec does nothing with it, and ToString prints it as Delay.
 */
using System;
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdGlobalGet : DataPacket
	{
		public int m_delay;
		
		public NetCmdGlobalGet()
		{
		}
		
		public override byte GetCommandId()
		{
			return 128;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
			m_delay = r.ReadInt32();
		}


		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_delay);
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdGlobalGet";
			s += ": Delay=["; s += String.Format("{0}", m_delay); s += "]";
			return s;
		}
	}
}
