/*
 * Packet 18 carries a user id, a stat type id and a one-byte duration. The constants list the
 * duration values the field can take. Exec is empty, so the packet is never dispatched here.
 */
using System.IO;

using MinoMex.Server;

namespace MinoMex.Server
{
	public class NetCmdUserStat : DataPacket
	{
		/// <summary>
		/// Every duration constant is even except Duration_Previous (1), so adding it to another
		/// never collides with a listed value; for example, Day plus Previous gives 3.
		/// </summary>
		public const int Duration_Hour = 0;
		public const int Duration_Day = 2;
		public const int Duration_Week = 4;
		public const int Duration_Month = 6;
		public const int Duration_Year = 8;
		public const int Duration_All = 10;
		public const int Duration_Previous = 1;

		public int m_userId ;
		public int m_typeId ;
		/// <summary>
		/// The constants are ints but this field is a byte, so assigning one needs a cast. All
		/// listed values fit.
		/// </summary>
		public byte m_duration ;

		public NetCmdUserStat()
			: base()
		{
		}

		public override byte GetCommandId()
		{
			return 18;
		}
		
		public override void Exec(INetCmdExec e)
		{
		}
		
		public override void Deserialize(BinaryReader r )
		{
			m_userId = r.ReadInt32();
			m_typeId = r.ReadInt32();
			// The duration is read as one byte, so the encoded packet is 4+4+1 = 9 bytes.
			m_duration = r.ReadByte();
		}
		
		protected override void Serialize(BinaryWriter w)
		{
			w.Write(m_userId);
			w.Write(m_typeId);
			w.Write(m_duration);
		}
		
		public override string ToString()
		{
			string s = "NetCmdUserStat";
			s += ": UserId=["; s += string.Format("{0}", m_userId); s += "]";
			s += ", TypeId=["; s += string.Format("{0}", m_typeId); s += "]";
			s += ", Duration=["; s += string.Format("{0}", m_duration); s += "]";
			return s;
		}
	}
	
}
