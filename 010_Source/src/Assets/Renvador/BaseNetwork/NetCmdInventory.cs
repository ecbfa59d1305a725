/*
 * Command 48 carries no payload: Serialize writes nothing and Deserialize reads nothing, so only
 * the command id identifies it, and Exec leaves it unhandled.
 */
using System.IO;

namespace MinoMex.Server
{
	public class NetCmdInventory : DataPacket
	{
		public NetCmdInventory()
		{
		}
		
		public override byte GetCommandId()
		{
			return 48;
		}

		public override void Exec(INetCmdExec e)
		{
		}


		public override void Deserialize(BinaryReader r)
		{
		}


		protected override void Serialize(BinaryWriter w)
		{
		}

		public override string ToString()
		{
			// Automatically generated
			string s = "NetCmdInventory";
			return s;
		}
	}
}
