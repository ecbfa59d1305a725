/*
 * Carries a friend-search result: a var-int count, that many 4-byte user ids, then the query id
 * being answered, and Exec routes it to OnNetCmdFriendFindReply.
 */
namespace MinoMex.Server {
	public class NetCmdFriendFindReply : DataPacket {
		public int[] m_userId;
		public int m_queryId;
		
		public NetCmdFriendFindReply() { }

		public override byte GetCommandId() { return 153; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdFriendFindReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			{ int n=ReadVarInt(r);
			  // A negative count is rejected; zero yields an empty array, never null.
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<int> l=new System.Collections.Generic.List<int>();
			  for (int i=0;i<n;++i) {
			    l.Add(r.ReadInt32());
			  }
			  m_userId=l.ToArray();
			}
			m_queryId=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			// A null m_userId is written as count 0, so it comes back as an empty array.
			WriteVarInt(w, m_userId==null?0:m_userId.Length);
			if (m_userId!=null) {
				for (int i=0;i<m_userId.Length;++i) {
					w.Write(m_userId[i]);
				}
			}
			w.Write(m_queryId);
		}

		public override string ToString()
		{
			string t="NetCmdFriendFindReply";
			t+=": UserId=[";
			for (int i=0;i<(m_userId==null?0:m_userId.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				// Entries print as index:value, e.g. [0:7,1:12].
				t+= string.Format("{0}:",i);
				t+= string.Format("{0}",m_userId[i]);
			}
			t+="]";
			t+=", QueryId=[";
			t+= string.Format("{0}",m_queryId);
			t+="]";
			return t;
		}
	};
}
