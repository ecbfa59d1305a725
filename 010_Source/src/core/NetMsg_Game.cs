/*
 * Defines game-session packets for creating, reserving, listing, joining and leaving games, frame
 * and CRC reports, state transfer, speed, stage votes, item actions, plugin data and debug
 * pausing. Each class pairs a field list with a one-byte command id, a Deserialize that reads the
 * fields in exactly the order Serialize writes them, and a ToString that renders them as
 * Name=[value]. Exec either forwards the packet to the matching On... method of the INetCmdExec it
 * is given or is left empty, in which case receiving that packet calls no handler. Arrays go out
 * as a var-int count followed by their elements, and a null array is written as count 0, so it
 * reads back as an empty array.
 */
using System;

namespace MinoMex.Server {
	/// <summary>
	/// Reports a checksum for one frame as two 4-byte ints, frame first; Exec is empty, so a
	/// received one calls no handler.
	/// </summary>
	public class NetCmdGameCrc : DataPacket {
		public int m_frame;
		public int m_crc;
		
		public NetCmdGameCrc() { }

		public override byte GetCommandId() { return 108; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			// Frame is read before crc; Serialize writes in the same order, 8 bytes in all.
			m_frame=r.ReadInt32();
			m_crc=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_frame);
			w.Write(m_crc);
		}

		public override string ToString()
		{
			string t="NetCmdGameCrc";
			t+=": Frame=[";
			t+= string.Format("{0}",m_frame);
			t+="]";
			t+=", Crc=[";
			t+= string.Format("{0}",m_crc);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Field order on the wire is name, game id, options, max users, mode, own team, then the
	/// player-info blob; Deserialize and Serialize must keep that order in step.
	/// </summary>
	public class NetCmdGameCreate : DataPacket {
		public string m_gamename;
		public int m_gameId;
		public string m_options;
		/// <summary>
		/// One byte on the wire, so at most 255.
		/// </summary>
		public byte m_maxUsers;
		public byte m_mode;
		public byte m_ownTeam;
		public byte[] m_playerInfo;
		
		public NetCmdGameCreate() { }

		public override byte GetCommandId() { return 100; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_gamename=ReadUtf8(r);
			m_gameId=r.ReadInt32();
			m_options=ReadUtf8(r);
			m_maxUsers=r.ReadByte();
			m_mode=r.ReadByte();
			m_ownTeam=r.ReadByte();
			m_playerInfo=ReadBlob(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			WriteUtf8(w,m_gamename);
			w.Write(m_gameId);
			WriteUtf8(w,m_options);
			w.Write(m_maxUsers);
			w.Write(m_mode);
			w.Write(m_ownTeam);
			WriteBlob(w,m_playerInfo);
		}

		public override string ToString()
		{
			string t="NetCmdGameCreate";
			t+=": Gamename=[";
			// Appending a null string adds nothing, so a null name prints as Gamename=[].
			t+= m_gamename;
			t+="]";
			t+=", GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			t+=", Options=[";
			t+= m_options;
			t+="]";
			t+=", MaxUsers=[";
			t+= string.Format("{0}",m_maxUsers);
			t+="]";
			t+=", Mode=[";
			t+= string.Format("{0}",m_mode);
			t+="]";
			t+=", OwnTeam=[";
			t+= string.Format("{0}",m_ownTeam);
			t+="]";
			t+=", PlayerInfo=[";
			// Only the blob's length is printed, e.g. PlayerInfo=[12 bytes], and a null blob
			// prints as 0 bytes.
			t+= string.Format("{0} bytes",(m_playerInfo==null)?0:m_playerInfo.Length);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Sends a pause state as a 4-byte int; the State_ constants name its values, but any int is
	/// written and read unchecked.
	/// </summary>
	public class NetCmdGameDebugPause : DataPacket {
		public int m_state;

		public const int State_Running = 0;
		public const int State_SingleStep = 1;
		public const int State_Paused = 2;
		
		public NetCmdGameDebugPause() { }

		public override byte GetCommandId() { return 121; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			// No range check: a value outside 0 to 2 is stored as is.
			m_state=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_state);
		}

		public override string ToString()
		{
			string t="NetCmdGameDebugPause";
			t+=": State=[";
			t+= string.Format("{0}",m_state);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Same single-int layout as NetCmdGameDebugPause under id 122, and unlike it Exec forwards to
	/// OnNetCmdGameDebugPauseReply.
	/// </summary>
	public class NetCmdGameDebugPauseReply : DataPacket {
		public int m_state;
		
		public NetCmdGameDebugPauseReply() { }

		public override byte GetCommandId() { return 122; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameDebugPauseReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_state=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_state);
		}

		public override string ToString()
		{
			string t="NetCmdGameDebugPauseReply";
			t+=": State=[";
			t+= string.Format("{0}",m_state);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries only a frame number as a 4-byte int and is forwarded to OnNetCmdGameFrame.
	/// </summary>
	public class NetCmdGameFrame : DataPacket {
		public int m_frame;
		
		public NetCmdGameFrame() { }

		public override byte GetCommandId() { return 107; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameFrame(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_frame=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_frame);
		}

		public override string ToString()
		{
			string t="NetCmdGameFrame";
			t+=": Frame=[";
			t+= string.Format("{0}",m_frame);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries one game's id, name and options plus four single-byte fields, so user counts, stage
	/// and mode each stay within 0 to 255.
	/// </summary>
	public class NetCmdGameInfo : DataPacket {
		public int m_gameId;
		public string m_gamename;
		public string m_options;
		public byte m_numUsers;
		public byte m_maxUsers;
		public byte m_stage;
		public byte m_mode;

		/// <summary>
		/// Named values for m_mode: 0 for sync, 1 for async; the byte field itself accepts any
		/// value.
		/// </summary>
		public const int Mode_Sync = 0;
		public const int Mode_Async = 1;
		
		public NetCmdGameInfo() { }

		public override byte GetCommandId() { return 97; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameInfo(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			// Order is id, name, options, then the four bytes, differing from NetCmdGameCreate
			// where the name comes before the id.
			m_gameId=r.ReadInt32();
			m_gamename=ReadUtf8(r);
			m_options=ReadUtf8(r);
			m_numUsers=r.ReadByte();
			m_maxUsers=r.ReadByte();
			m_stage=r.ReadByte();
			m_mode=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_gameId);
			WriteUtf8(w,m_gamename);
			WriteUtf8(w,m_options);
			w.Write(m_numUsers);
			w.Write(m_maxUsers);
			w.Write(m_stage);
			w.Write(m_mode);
		}

		public override string ToString()
		{
			string t="NetCmdGameInfo";
			t+=": GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			t+=", Gamename=[";
			t+= m_gamename;
			t+="]";
			t+=", Options=[";
			t+= m_options;
			t+="]";
			t+=", NumUsers=[";
			t+= string.Format("{0}",m_numUsers);
			t+="]";
			t+=", MaxUsers=[";
			t+= string.Format("{0}",m_maxUsers);
			t+="]";
			t+=", Stage=[";
			t+= string.Format("{0}",m_stage);
			t+="]";
			t+=", Mode=[";
			t+= string.Format("{0}",m_mode);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries only the id of a game, 4 bytes, and is forwarded to OnNetCmdGameInfoDeleted.
	/// </summary>
	public class NetCmdGameInfoDeleted : DataPacket {
		public int m_gameId;
		
		public NetCmdGameInfoDeleted() { }

		public override byte GetCommandId() { return 98; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameInfoDeleted(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_gameId=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_gameId);
		}

		public override string ToString()
		{
			string t="NetCmdGameInfoDeleted";
			t+=": GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// One byte named enabled; Exec is empty and ExecLocal has no body, so handling it through
	/// either path does nothing.
	/// </summary>
	public class NetCmdGameInfoRequest : DataPacket {
		public byte m_enabled;
		
		public NetCmdGameInfoRequest() { }

		public override byte GetCommandId() { return 96; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			// Any byte value is stored; no check limits it to 0 or 1.
			m_enabled=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_enabled);
		}

		public override string ToString()
		{
			string t="NetCmdGameInfoRequest";
			t+=": Enabled=[";
			t+= string.Format("{0}",m_enabled);
			t+="]";
			return t;
		}

		
		public override void ExecLocal(NetCmdProcessorLocal proc)
		{
			// Default impl for locally executable command (NetCmdGameInfoRequest)
			
		}	

	};
	/// <summary>
	/// Layout is a subscribe byte, a var-int count of 4-byte indexes, then a UTF-8 string; a
	/// negative count aborts the read with InvalidDataException before the string.
	/// </summary>
	public class NetCmdGameInventory : DataPacket {
		public byte m_subscribe;
		public int[] m_index;
		public string m_regex;
		
		public NetCmdGameInventory() { }

		public override byte GetCommandId() { return 118; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_subscribe=r.ReadByte();
			{ int n=ReadVarInt(r);
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<int> l=new System.Collections.Generic.List<int>();
			  for (int i=0;i<n;++i) {
			    l.Add(r.ReadInt32());
			  }
			  m_index=l.ToArray();
			}
			m_regex=ReadUtf8(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_subscribe);
			// A null m_index is written as count 0 and reads back as an empty array.
			WriteVarInt(w, m_index==null?0:m_index.Length);
			if (m_index!=null) {
				for (int i=0;i<m_index.Length;++i) {
					w.Write(m_index[i]);
				}
			}
			// m_regex follows the index list, so it can only be located after the whole list has
			// been read or written.
			WriteUtf8(w,m_regex);
		}

		public override string ToString()
		{
			string t="NetCmdGameInventory";
			t+=": Subscribe=[";
			t+= string.Format("{0}",m_subscribe);
			t+="]";
			t+=", Index=[";
			// Prints e.g. Index=[0:3,1:5] for indexes 3 and 5, followed by the raw m_regex text.
			for (int i=0;i<(m_index==null?0:m_index.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				t+= string.Format("{0}:",i);
				t+= string.Format("{0}",m_index[i]);
			}
			t+="]";
			t+=", Regex=[";
			t+= m_regex;
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Three 4-byte ints in the order index, count, use-by; Exec is empty.
	/// </summary>
	public class NetCmdGameItemConsume : DataPacket {
		public int m_index;
		public int m_count;
		public int m_useBy;
		
		public NetCmdGameItemConsume() { }

		public override byte GetCommandId() { return 124; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_index=r.ReadInt32();
			m_count=r.ReadInt32();
			m_useBy=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_index);
			w.Write(m_count);
			w.Write(m_useBy);
		}

		public override string ToString()
		{
			string t="NetCmdGameItemConsume";
			t+=": Index=[";
			t+= string.Format("{0}",m_index);
			t+="]";
			t+=", Count=[";
			t+= string.Format("{0}",m_count);
			t+="]";
			t+=", UseBy=[";
			t+= string.Format("{0}",m_useBy);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Two 4-byte ints, index then next-to, eight bytes of payload in all; Exec is empty.
	/// </summary>
	public class NetCmdGameItemDrop : DataPacket {
		public int m_index;
		public int m_nextTo;
		
		public NetCmdGameItemDrop() { }

		public override byte GetCommandId() { return 123; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_index=r.ReadInt32();
			m_nextTo=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_index);
			w.Write(m_nextTo);
		}

		public override string ToString()
		{
			string t="NetCmdGameItemDrop";
			t+=": Index=[";
			t+= string.Format("{0}",m_index);
			t+="]";
			t+=", NextTo=[";
			t+= string.Format("{0}",m_nextTo);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries a game id, an own-team byte and a player-info blob, the same trailing pair
	/// NetCmdGameCreate ends with.
	/// </summary>
	public class NetCmdGameJoin : DataPacket {
		public int m_gameId;
		public byte m_ownTeam;
		public byte[] m_playerInfo;
		
		public NetCmdGameJoin() { }

		public override byte GetCommandId() { return 101; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_gameId=r.ReadInt32();
			m_ownTeam=r.ReadByte();
			m_playerInfo=ReadBlob(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_gameId);
			w.Write(m_ownTeam);
			WriteBlob(w,m_playerInfo);
		}

		public override string ToString()
		{
			string t="NetCmdGameJoin";
			t+=": GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			t+=", OwnTeam=[";
			t+= string.Format("{0}",m_ownTeam);
			t+="]";
			t+=", PlayerInfo=[";
			t+= string.Format("{0} bytes",(m_playerInfo==null)?0:m_playerInfo.Length);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Forwarded to OnNetCmdGameJoinReply; m_failureCode selects among the constants below, and the
	/// strings and blob follow it on the wire.
	/// </summary>
	public class NetCmdGameJoinReply : DataPacket {
		public int m_gameId;
		public int m_sessionId;
		public byte m_failureCode;
		public string m_failureMsg;
		public string m_options;
		public byte m_ownTeam;
		public byte[] m_playerInfo;

		/// <summary>
		/// Failure codes 0 to 4; they are ints compared against the byte m_failureCode, so each
		/// fits in one byte.
		/// </summary>
		public const int Success = 0;
		public const int Failure_UnknownGame = 1;
		public const int Failure_GameFull = 2;
		public const int Failure_NoServersOnline = 3;
		public const int Failure_BlockedByStage = 4;

		/// <summary>
		/// The enum reuses Success for 0 and adds 5, one past Failure_BlockedByStage, so numbering
		/// continues without clashing with the int constants.
		/// </summary>
		public enum ResultCode
		{
			NO_FAILURE = Success,
			ALREADY_JOINED_ANOTHER_GAME = 5
		}
		
		public NetCmdGameJoinReply() { }

		public override byte GetCommandId() { return 102; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameJoinReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			// Order is game id, session id, failure code, failure text, options, own team, player
			// info; reordering any one shifts every later field.
			m_gameId=r.ReadInt32();
			m_sessionId=r.ReadInt32();
			// The failure code sits between the ids and the strings; it is read as a raw byte with
			// no check against the known codes.
			m_failureCode=r.ReadByte();
			m_failureMsg=ReadUtf8(r);
			m_options=ReadUtf8(r);
			m_ownTeam=r.ReadByte();
			m_playerInfo=ReadBlob(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_gameId);
			w.Write(m_sessionId);
			w.Write(m_failureCode);
			WriteUtf8(w,m_failureMsg);
			WriteUtf8(w,m_options);
			w.Write(m_ownTeam);
			WriteBlob(w,m_playerInfo);
		}

		public override string ToString()
		{
			string t="NetCmdGameJoinReply";
			t+=": GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			t+=", SessionId=[";
			t+= string.Format("{0}",m_sessionId);
			t+="]";
			t+=", FailureCode=[";
			t+= string.Format("{0}",m_failureCode);
			t+="]";
			t+=", FailureMsg=[";
			t+= m_failureMsg;
			t+="]";
			t+=", Options=[";
			t+= m_options;
			t+="]";
			t+=", OwnTeam=[";
			t+= string.Format("{0}",m_ownTeam);
			t+="]";
			t+=", PlayerInfo=[";
			t+= string.Format("{0} bytes",(m_playerInfo==null)?0:m_playerInfo.Length);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Names a user, the frame the kick applies on and a one-byte reason, forwarded to
	/// OnNetCmdGameKick.
	/// </summary>
	public class NetCmdGameKick : DataPacket {
		public int m_userId;
		public int m_onFrame;
		public byte m_reason;

		/// <summary>
		/// Reason codes 1 to 3 for m_reason; 0 has no named constant here.
		/// </summary>
		public const int Desync = 1;
		public const int TooSlow = 2;
		public const int Cheat = 3;
		
		public NetCmdGameKick() { }

		public override byte GetCommandId() { return 112; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameKick(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_userId=r.ReadInt32();
			m_onFrame=r.ReadInt32();
			// Reason is read unchecked, so a byte outside 1 to 3 is kept as is.
			m_reason=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_userId);
			w.Write(m_onFrame);
			w.Write(m_reason);
		}

		public override string ToString()
		{
			string t="NetCmdGameKick";
			t+=": UserId=[";
			t+= string.Format("{0}",m_userId);
			t+="]";
			t+=", OnFrame=[";
			t+= string.Format("{0}",m_onFrame);
			t+="]";
			t+=", Reason=[";
			t+= string.Format("{0}",m_reason);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Has no fields, so Deserialize reads nothing and Serialize writes nothing; the command id
	/// alone carries the meaning.
	/// </summary>
	public class NetCmdGameLeave : DataPacket {
		
		public NetCmdGameLeave() { }

		public override byte GetCommandId() { return 110; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
		}

		public override string ToString()
		{
			string t="NetCmdGameLeave";
			return t;
		}
	};
	/// <summary>
	/// Empty payload like NetCmdGameLeave, but under id 111 and forwarded to
	/// OnNetCmdGameLeaveReply.
	/// </summary>
	public class NetCmdGameLeaveReply : DataPacket {
		
		public NetCmdGameLeaveReply() { }

		public override byte GetCommandId() { return 111; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameLeaveReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
		}

		public override string ToString()
		{
			string t="NetCmdGameLeaveReply";
			return t;
		}
	};
	/// <summary>
	/// Wraps a typed message: a type byte, a player byte, then the body written by WriteGameMsg
	/// rather than WriteBlob.
	/// </summary>
	public class NetCmdGameMsg : DataPacket {
		public byte m_type;
		public byte m_player;
		public byte[] m_msg;

		/// <summary>
		/// Msg_ServerFirst and Msg_PlayerLeft share 180; the named types 180 to 185 lie within 180
		/// to 194 (ServerFirst to ServerOnlyLast), while 195 and 196 lie between ServerOnlyLast and
		/// ServerLast, 199.
		/// </summary>
		public const int Msg_ServerFirst = 180;
		public const int Msg_ServerOnlyLast = 194;
		public const int Msg_ServerLast = 199;
		public const int Msg_PlayerLeft = 180;
		public const int Msg_PhaseMarker = 181;
		public const int Msg_Inventory = 182;
		public const int Msg_GameStage = 183;
		public const int Msg_ItemDrop = 184;
		public const int Msg_ItemConsume = 185;
		public const int Msg_PlayerPreJoin = 195;
		public const int Msg_CrcOther = 196;
		
		public NetCmdGameMsg() { }

		public override byte GetCommandId() { return 109; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameMsg(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_type=r.ReadByte();
			m_player=r.ReadByte();
			// Body is read with ReadGameMsg, the counterpart of WriteGameMsg in Serialize, so the
			// two must change together.
			m_msg=ReadGameMsg(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_type);
			w.Write(m_player);
			WriteGameMsg(w,m_msg);
		}

		public override string ToString()
		{
			string t="NetCmdGameMsg";
			t+=": Type=[";
			t+= string.Format("{0}",m_type);
			t+="]";
			t+=", Player=[";
			t+= string.Format("{0}",m_player);
			t+="]";
			t+=", Msg=[";
			// Only the body length is printed, e.g. Msg=[20 bytes].
			t+= string.Format("{0} bytes",(m_msg==null)?0:m_msg.Length);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries a single 4-byte id; Exec is empty.
	/// </summary>
	public class NetCmdGamePhaseMarker : DataPacket {
		public int m_id;
		
		public NetCmdGamePhaseMarker() { }

		public override byte GetCommandId() { return 119; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_id=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_id);
		}

		public override string ToString()
		{
			string t="NetCmdGamePhaseMarker";
			t+=": Id=[";
			t+= string.Format("{0}",m_id);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Addresses a plugin number within a game and carries its data as an opaque blob; only the
	/// blob size appears in ToString.
	/// </summary>
	public class NetCmdGamePlugin : DataPacket {
		public int m_gameId;
		public byte m_plugin;
		public byte[] m_data;
		
		public NetCmdGamePlugin() { }

		public override byte GetCommandId() { return 125; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_gameId=r.ReadInt32();
			// Plugin number is one byte, 0 to 255, read between the game id and the data blob.
			m_plugin=r.ReadByte();
			m_data=ReadBlob(r);
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_gameId);
			w.Write(m_plugin);
			WriteBlob(w,m_data);
		}

		public override string ToString()
		{
			string t="NetCmdGamePlugin";
			t+=": GameId=[";
			t+= string.Format("{0}",m_gameId);
			t+="]";
			t+=", Plugin=[";
			t+= string.Format("{0}",m_plugin);
			t+="]";
			t+=", Data=[";
			t+= string.Format("{0} bytes",(m_data==null)?0:m_data.Length);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Like NetCmdGameCreate without a game id, team or player info, plus a trailing m_limitUsers
	/// byte; Exec is empty.
	/// </summary>
	public class NetCmdGameReserve : DataPacket {
		public string m_gamename;
		public string m_options;
		public byte m_maxUsers;
		public byte m_mode;
		public byte m_limitUsers;

		
		public NetCmdGameReserve() { }

		public override byte GetCommandId() { return 99; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_gamename=ReadUtf8(r);
			m_options=ReadUtf8(r);
			m_maxUsers=r.ReadByte();
			m_mode=r.ReadByte();
			m_limitUsers=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			WriteUtf8(w,m_gamename);
			WriteUtf8(w,m_options);
			w.Write(m_maxUsers);
			w.Write(m_mode);
			// m_limitUsers is the last byte, so a reader that stops after m_mode would leave one
			// byte unread.
			w.Write(m_limitUsers);
		}

		public override string ToString()
		{
			string t="NetCmdGameReserve";
			t+=": Gamename=[";
			t+= m_gamename;
			t+="]";
			t+=", Options=[";
			t+= m_options;
			t+="]";
			t+=", MaxUsers=[";
			t+= string.Format("{0}",m_maxUsers);
			t+="]";
			t+=", Mode=[";
			t+= string.Format("{0}",m_mode);
			t+="]";
			t+=", LimitUsers=[";
			t+= string.Format("{0}",m_limitUsers);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// A 4-byte delay value under id 116; NetCmdGameSpeedReply has the same layout under 117 and,
	/// unlike this one, is forwarded to a handler.
	/// </summary>
	public class NetCmdGameSpeed : DataPacket {
		public int m_delay;
		
		public NetCmdGameSpeed() { }

		public override byte GetCommandId() { return 116; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_delay=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_delay);
		}

		public override string ToString()
		{
			string t="NetCmdGameSpeed";
			t+=": Delay=[";
			t+= string.Format("{0}",m_delay);
			t+="]";
			return t;
		}
	};
	public class NetCmdGameSpeedReply : DataPacket {
		public int m_delay;
		
		public NetCmdGameSpeedReply() { }

		public override byte GetCommandId() { return 117; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameSpeedReply(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_delay=r.ReadInt32();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_delay);
		}

		public override string ToString()
		{
			string t="NetCmdGameSpeedReply";
			t+=": Delay=[";
			t+= string.Format("{0}",m_delay);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// A single stage byte, 0 to 255; Exec is empty.
	/// </summary>
	public class NetCmdGameStageVote : DataPacket {
		public byte m_stage;
		
		public NetCmdGameStageVote() { }

		public override byte GetCommandId() { return 120; }
		public override void Exec(INetCmdExec e) { }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_stage=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_stage);
		}

		public override string ToString()
		{
			string t="NetCmdGameStageVote";
			t+=": Stage=[";
			t+= string.Format("{0}",m_stage);
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// Carries the state for a frame: frame number, player slot byte, a main data blob, then a
	/// var-int count of per-client blobs.
	/// </summary>
	public class NetCmdGameState : DataPacket {
		public int m_frame;
		public byte m_playerSlot;
		public byte[] m_data;
		/// <summary>
		/// ToString tolerates null entries, printing them as 0 bytes.
		/// </summary>
		public byte[][] m_clientData;
		
		public NetCmdGameState() { }

		public override byte GetCommandId() { return 106; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameState(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_frame=r.ReadInt32();
			// m_playerSlot is one byte, so slots run 0 to 255.
			m_playerSlot=r.ReadByte();
			// m_data is read before the count, so the per-client list always starts right after
			// the main blob.
			m_data=ReadBlob(r);
			{ int n=ReadVarInt(r);
			  // A negative client count throws InvalidDataException; zero leaves m_clientData as
			  // an empty array.
			  if (n<0) throw new System.IO.InvalidDataException();
			  System.Collections.Generic.List<byte[]> l=new System.Collections.Generic.List<byte[]>();
			  for (int i=0;i<n;++i) {
			    l.Add(ReadBlob(r));
			  }
			  m_clientData=l.ToArray();
			}
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_frame);
			w.Write(m_playerSlot);
			WriteBlob(w,m_data);
			// Count is written first so Deserialize knows how many blobs follow; a null
			// m_clientData becomes count 0.
			WriteVarInt(w, m_clientData==null?0:m_clientData.Length);
			if (m_clientData!=null) {
				for (int i=0;i<m_clientData.Length;++i) {
					WriteBlob(w,m_clientData[i]);
				}
			}
		}

		public override string ToString()
		{
			string t="NetCmdGameState";
			t+=": Frame=[";
			t+= string.Format("{0}",m_frame);
			t+="]";
			t+=", PlayerSlot=[";
			t+= string.Format("{0}",m_playerSlot);
			t+="]";
			t+=", Data=[";
			t+= string.Format("{0} bytes",(m_data==null)?0:m_data.Length);
			t+="]";
			t+=", ClientData=[";
			// Example: two client blobs of 8 and 0 bytes print as ClientData=[0:8 bytes,1:0
			// bytes].
			for (int i=0;i<(m_clientData==null?0:m_clientData.Length);++i) {
				if (i!=0) {
					t+=",";
				}
				t+= string.Format("{0}:",i);
				t+= string.Format("{0} bytes",(m_clientData[i]==null)?0:m_clientData[i].Length);
			}
			t+="]";
			return t;
		}
	};
	/// <summary>
	/// One byte of progress forwarded to OnNetCmdGameStateProgress; the byte allows 0 to 255 and
	/// nothing here caps it at 100.
	/// </summary>
	public class NetCmdGameStateProgress : DataPacket {
		public byte m_percent;
		
		public NetCmdGameStateProgress() { }

		public override byte GetCommandId() { return 105; }
		public override void Exec(INetCmdExec e) { e.OnNetCmdGameStateProgress(this); }



		public override void Deserialize( System.IO.BinaryReader r )      
		{
			m_percent=r.ReadByte();
		}
		
		protected override void Serialize( System.IO.BinaryWriter w ) {
			w.Write(m_percent);
		}

		public override string ToString()
		{
			string t="NetCmdGameStateProgress";
			t+=": Percent=[";
			t+= string.Format("{0}",m_percent);
			t+="]";
			return t;
		}
	};
}
