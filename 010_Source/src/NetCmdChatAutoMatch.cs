/*
 * Packet with command id 0x50 whose payload starts with two counted arrays: 16-bit stage times,
 * then UTF-8 stage query strings. These are followed by a 16-bit user limit, a room options
 * string, an options byte blob and a match data string. Each array is sent as a varint element
 * count followed by its elements. On reading, ReadCount bounds that count by the bytes left before
 * the array is allocated. A null array is written as count zero and comes back as an empty array.
 */
using System.IO;

namespace MinoMex.Server
{
    public class NetCmdChatAutoMatch : DataPacket
    {
        public short[] m_stageTime;
        public string[] m_stageQuery;
        public short m_maxMatchUsers;
        public string m_roomOptions;
        public byte[] m_options;
        public string m_matchData;

        public NetCmdChatAutoMatch()
        {
        }

        public override byte GetCommandId()
        {
            return (byte)0x50;
        }

        public override void Exec(INetCmdExec e)
        {
        }

        public override void Deserialize(BinaryReader r)
        {

            // Each short takes two bytes, so the count is checked against half of the remaining
            // stream length before allocating.
            m_stageTime = new short[ReadCount(r, 2)];

            for (int i = 0; i < m_stageTime.Length; i++)
            {
                m_stageTime[i] = r.ReadInt16();
            }

            // A string takes at least its one-byte length prefix, hence a minimum element size of
            // 1.
            m_stageQuery = new string[ReadCount(r, 1)];

            for (int i = 0; i < m_stageQuery.Length; i++)
            {
                m_stageQuery[i] = ReadUtf8(r);
            }

            m_maxMatchUsers = r.ReadInt16();
            m_roomOptions = ReadUtf8(r);
            m_options = ReadBlob(r);
            m_matchData = ReadUtf8(r);

        }

        /// <summary>
        /// Rejects a negative count, or one larger than the remaining bytes divided by the smallest
        /// size of one element. For example, with 10 bytes left and size 2, any count above 5
        /// throws EndOfStreamException. For streams that cannot seek, only the negative check
        /// applies.
        /// </summary>
        private static int ReadCount(BinaryReader r, int minElementSize)
        {
            int n = ReadVarInt(r);
            Stream s = r.BaseStream;
            if (n < 0 || (s.CanSeek && n > (s.Length - s.Position) / minElementSize))
                throw new EndOfStreamException();
            return n;
        }

        protected override void Serialize(BinaryWriter w)
        {

            WriteVarInt(w, m_stageTime != null ? m_stageTime.Length : 0);
            if (m_stageTime != null) {
                for (int i = 0; i < m_stageTime.Length; i++)
                {
                    w.Write(m_stageTime[i]);
                }
            }

            WriteVarInt(w, m_stageQuery != null ? m_stageQuery.Length : 0);
            if (m_stageQuery != null) {
                for (int i = 0; i < m_stageQuery.Length; i++)
                {
                    WriteUtf8(w, m_stageQuery[i]);
                }
            }

            w.Write(m_maxMatchUsers);
            WriteUtf8(w, m_roomOptions);
            WriteBlob(w, m_options);
            WriteUtf8(w, m_matchData);

        }

        public override string ToString()
        {
            string str = "NetCmdChatAutoMatch";
            str += ": StageTime=[";
            // Each element prints as its index, a colon and its value, comma separated, as in
            // 0:30,1:60. A null array prints as empty brackets.
            for (int i = 0; i < (m_stageTime != null ? m_stageTime.Length : 0); i++)
            {

                if (i != 0)
                {
                    str += ",";
                }

                str += string.Format("{0}:", i);
                str += string.Format("{0}", m_stageTime[i]);
            }
            str += "]";
            str += ", StageQuery=[";
            for (int i = 0; i < (m_stageQuery != null ? m_stageQuery.Length : 0); i++)
            {

                if (i != 0)
                {
                    str += ",";
                }

                str += string.Format("{0}:", i);
                str += m_stageQuery[i];
            }
            str += "]";
            str += ", MaxMatchUsers=[";
            str += string.Format("{0}", m_maxMatchUsers);
            str += "]";
            str += ", RoomOptions=[";
            str += m_roomOptions;
            str += "]";
            str += ", Options=[";
            str += string.Format("{0} bytes", m_options != null ? m_options.Length : 0);
            str += "]";
            str += ", MatchData=[";
            str += m_matchData;
            str += "]";
            return str;
        }
    }
}
