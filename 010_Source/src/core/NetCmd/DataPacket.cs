/*
 * Base class for all packets. Each subclass supplies a command id, a matching
 * Serialize/Deserialize pair and an Exec dispatch, and uses the shared helpers here for varints,
 * varint-length UTF-8 strings and byte blobs. Write serializes into a pooled 64 KB buffer after
 * three reserved bytes and pads the payload to a multiple of 16. It then fills in a two- or
 * three-byte header of id and padded length. WriterFactory hands out the buffer and writer pairs,
 * and a lock guards its list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Security;

namespace MinoMex.Server
{
	public abstract class DataPacket
	{
		/// <summary>
		/// Only sets the byte order WriteVarInt uses for its three- and five-byte forms. ReadVarInt
		/// does not consult it.
		/// </summary>
		public static bool m_bIsLittleEndian = true;

		private static UTF8Encoding m_utf8 = new UTF8Encoding();
		private static byte[] s_PaddingBuffer = new byte[16];

		#region Abstract
		public abstract byte GetCommandId();
		protected abstract void Serialize(BinaryWriter w);
		public abstract void Deserialize(BinaryReader r);
		public abstract void Exec( INetCmdExec e );
		#endregion

		#region PaddingSize
		/// <summary>
		/// Rounds up to the next multiple of _Padding. With 16, an input of 20 gives 20 - 4 + 16 =
		/// 32, while 32 stays 32.
		/// </summary>
		internal static int GetPaddedSize(int _Input, int _Padding)
		{
			int mod = _Input % _Padding;
			if (mod != 0)
				return _Input - mod + _Padding;
			return _Input;
		}
		#endregion

		#region Write/ReadVarInt

		/// <summary>
		/// Writes the shortest of four forms. One byte covers -64..63 as 7-bit two's complement.
		/// For -8192..8191 it writes 0x80 with the high 6 bits, then the low byte. For
		/// -1048576..1048575 it writes 0xC0 with the high 5 bits, then 16 bits. Otherwise it writes
		/// 0xF0 and all 32 bits. For example, 300 becomes 0x81 0x2C.
		/// </summary>
		protected static void WriteVarInt(BinaryWriter w, int n)
		{
			if (n >= -0x40 && n <= 0x3F) {
				w.Write((byte)(n & 0x7F));
				return;
			}

			if (n >= -0x2000 && n <= 0x1FFF) {
				w.Write((byte)(0x80 | ((n >> 8) & 0x3F)));
				w.Write((byte)(n & 0xFF));
				return;
			}

			if (n >= -0x100000 && n <= 0xFFFFF) {
				w.Write((byte)(0xC0 | ((n >> 16) & 0x1F)));
				if (m_bIsLittleEndian) {
					w.Write((byte)(n & 0xFF));
					w.Write((byte)((n >> 8) & 0xFF));
				} else {
					w.Write((byte)((n >> 8) & 0xFF));
					w.Write((byte)(n & 0xFF));
				}
				return;
			}

			w.Write((byte)0xF0);
			if (m_bIsLittleEndian) {
				w.Write(n);
			} else {
				w.Write(SwapEndian(n));
			}
		}

		private static ushort SwapEndian(ushort _Value)
		{
			return (ushort)(((_Value & 0xFF) << 8) | ((_Value & 0xFF00) >> 8));
		}
		private static int SwapEndian(int _Value)
		{
			uint uValue = (uint)_Value;
			return (((int)uValue & 0xFF) << 24) | (((int)uValue & 0xFF00) << 8) | (((int)uValue & 0xFF0000) >> 8) | (int)((uValue & 0xFF000000) >> 24);
		}

		/// <summary>
		/// The first byte selects the form, and each value is sign-extended by shifting left then
		/// arithmetically right. For 0x81 0x2C, ((0x81 &amp; 0x3F) &lt;&lt; 8) + 0x2C gives 300. A
		/// lone 0x7F gives 0x7F &lt;&lt; 25 &gt;&gt; 25 = -1.
		/// </summary>
		protected static int ReadVarInt(BinaryReader r)
		{
			Int32 n = r.ReadByte();

			if (n < 0x80) {
				n <<= 25;
				n >>= 25;
				return n;
			}

			if (n < 0xC0) {
				Int32 n1 = r.ReadByte();
				n1 += (n & 0x3F) << 8;
				n1 <<= 18;
				n1 >>= 18;
				return n1;
			}

			if (n < 0xE0) {
				Int32 n2 = (Int32)r.ReadUInt16();
				n2 += (n & 0x1F) << 16;
				n2 <<= 11;
				n2 >>= 11;
				return n2;
			}

			return r.ReadInt32();

		}
		#endregion

		#region Utf8

		/// <summary>
		/// A null string is written as the single byte 0, the same bytes as an empty string, so it
		/// reads back as empty.
		/// </summary>
		protected static void WriteUtf8(BinaryWriter w, string s)
		{
			if (s == null) {
				w.Write((byte)0);
				return;
			}
			byte[] a = m_utf8.GetBytes(s);

			WriteVarInt(w, a.Length);
			w.Write(a);
		}

		/// <summary>
		/// Shared by strings and blobs. Throws EndOfStreamException for a negative length or, on
		/// seekable streams, for a length longer than the bytes remaining.
		/// </summary>
		private static Int32 ReadLength(BinaryReader r)
		{
			Int32 n = ReadVarInt(r);
			Stream s = r.BaseStream;
			if (n < 0 || (s.CanSeek && n > s.Length - s.Position))
				throw new EndOfStreamException();
			return n;
		}

		protected static string ReadUtf8(BinaryReader r)
		{
			Int32 n = ReadLength(r);
			return m_utf8.GetString(r.ReadBytes(n), 0, n);
		}
		#endregion


		protected static void WriteGameMsg(BinaryWriter w, byte[] data)
		{
			if (data != null)
				w.Write(data);
		}
		protected static byte[] ReadGameMsg(BinaryReader r)
		{
			return r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
		}

		#region Blob
		protected static void WriteBlob(BinaryWriter w, byte[] data)
		{
			if (data == null) {
				w.Write((byte)0);
			} else {
				WriteVarInt(w, data.Length);
				w.Write(data);
			}
		}
		protected static byte[] ReadBlob(BinaryReader r)
		{
			Int32 n = ReadLength(r);
			return r.ReadBytes(n);
		}
		#endregion

		public virtual void ExecLocal( NetCmdProcessorLocal _NetCmdProcessor )
		{
			throw new NotImplementedException("DataPacket Type: " + GetType().ToString());
		}

		/// <summary>
		/// Returns the padded payload length, excluding the header. Under 128, the header is id
		/// then length, written from offset 1. Otherwise it is id, then (n2-128)/256+128, then
		/// (n2-128)%256. A 150-byte payload pads to 160 and gives the header id, 0x80, 0x20.
		/// </summary>
		public Int32 Write(Stream str)
		{
			WriterBufferPair _pair = WriterFactory.GetWriter();
			BinaryWriter w = _pair.writer;
			// Reserves three bytes so either header form can sit directly in front of the payload
			// without moving it.
			w.Seek(3, SeekOrigin.Begin);
			Serialize(w);
			w.Flush();
			byte[] a = _pair.buffer;
			Int32 n = (Int32)w.BaseStream.Position - 3;
			Int32 n2 = GetPaddedSize(n, 16);
			Int32 n3 = n2 - n;
			if (n2 >= 128) {
				a[0] = GetCommandId();
				a[1] = (byte)(((n2 - 128) / 256) + 128);
				a[2] = (byte)((n2 - 128) % 256);
				str.Write(a, 0, n + 3);
				str.Write(s_PaddingBuffer, 0, n3);
			} else {
				a[1] = GetCommandId();
				a[2] = (byte)n2;
				str.Write(a, 1, n + 2);
				str.Write(s_PaddingBuffer, 0, n3);
			}
			WriterFactory.ReturnWriter(_pair);
			return n2;
		}
		public override String ToString()
		{
			return GetType().ToString();
		}

	}
}

#region WriterFactory
internal class WriterBufferPair
{
	public BinaryWriter writer;
	public byte[] buffer;
}
internal class WriterFactory
{
	private static List<WriterBufferPair> s_AvailableWriters = new List<WriterBufferPair>(16);

	public static WriterBufferPair GetWriter()
	{
		WriterBufferPair _ret = null;
		lock (s_AvailableWriters)
		{
			if (s_AvailableWriters.Count > 0) {
				_ret = s_AvailableWriters[s_AvailableWriters.Count - 1];
				s_AvailableWriters.RemoveAt(s_AvailableWriters.Count - 1);
			} else {
				_ret = CreateWriter();
			}
		}
		return _ret;
	}

	public static void ReturnWriter(WriterBufferPair _Writer)
	{
		lock (s_AvailableWriters)
		{
			s_AvailableWriters.Add(_Writer);
		}
	}

	/// <summary>
	/// The MemoryStream wraps the fixed 64 KB array and cannot grow. A payload must fit in the
	/// 65533 bytes after the reserved header.
	/// </summary>
	private static WriterBufferPair CreateWriter()
	{
		WriterBufferPair _newWriter = new WriterBufferPair();
		_newWriter.buffer = new byte[1024 * 64];
		MemoryStream ms = new MemoryStream(_newWriter.buffer, true);
		_newWriter.writer = new BinaryWriter(ms);
		return _newWriter;
	}
}
#endregion
