/*
 * Carries three int lists (friends, on-list and blocked) in a fixed order, each encoded as a
 * var-int count followed by that many 4-byte ints, and Exec routes it to OnNetCmdFriendReply.
 * Deserialize reads the lists in the same order Serialize writes them, so reordering either side,
 * or the fields in one, misaligns every later list.
 */
namespace MinoMex.Server {
	public class NetCmdFriendReply : DataPacket {
		public int[] m_friends;
		public int[] m_onList;
		public int[] m_blocked;
		
		public NetCmdFriendReply() { }

		public override byte GetCommandId() { return 155; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdFriendReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			{ int n=ReadVarInt(r);
			  // Each list checks its own count: a negative value throws InvalidDataException and
			  // nothing after it is read.
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<int> l=new System.Collections.Generic.List<int>();
			  for (int i=0;i<n;++i) {
			    l.Add(r.ReadInt32());
			  }
			  m_friends=l.ToArray();
			}
			{ int n=ReadVarInt(r);
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<int> l=new System.Collections.Generic.List<int>();
			  for (int i=0;i<n;++i) {
			    l.Add(r.ReadInt32());
			  }
			  m_onList=l.ToArray();
			}
			{ int n=ReadVarInt(r);
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<int> l=new System.Collections.Generic.List<int>();
			  for (int i=0;i<n;++i) {
			    l.Add(r.ReadInt32());
			  }
			  m_blocked=l.ToArray();
			}
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			// Null lists are written as count 0, so the receiver gets empty arrays, never null,
			// for any of the three.
			WriteVarInt(w, m_friends==null?0:m_friends.Length);
			if (m_friends!=null) {
				for (int i=0;i<m_friends.Length;++i) {
					w.Write(m_friends[i]);
				}
			}
			WriteVarInt(w, m_onList==null?0:m_onList.Length);
			if (m_onList!=null) {
				for (int i=0;i<m_onList.Length;++i) {
					w.Write(m_onList[i]);
				}
			}
			WriteVarInt(w, m_blocked==null?0:m_blocked.Length);
			if (m_blocked!=null) {
				for (int i=0;i<m_blocked.Length;++i) {
					w.Write(m_blocked[i]);
				}
			}
		}

		public override string ToString()
		{
			string t="NetCmdFriendReply";
			t+=": Friends=[";
			// Each list prints as index:value pairs, e.g. friends 4 and 9 give Friends=[0:4,1:9];
			// a null or empty list prints [].
			for (int i=0;i<(m_friends==null?0:m_friends.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				t+= string.Format("{0}:",i);
				t+= string.Format("{0}",m_friends[i]);
			}
			t+="]";
			t+=", OnList=[";
			for (int i=0;i<(m_onList==null?0:m_onList.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				t+= string.Format("{0}:",i);
				t+= string.Format("{0}",m_onList[i]);
			}
			t+="]";
			t+=", Blocked=[";
			for (int i=0;i<(m_blocked==null?0:m_blocked.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				t+= string.Format("{0}:",i);
				t+= string.Format("{0}",m_blocked[i]);
			}
			t+="]";
			return t;
		}
	};
}
