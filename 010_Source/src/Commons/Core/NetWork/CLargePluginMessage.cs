/*
 * Splits one serialized message into parts of at most CHUNK_SIZE bytes when sending, and joins
 * those parts back into one message when receiving. Send serializes into m_MemStream, copies the
 * bytes out, calls BeginRequest, then sends one part per chunk, each tagged with a shared random
 * id, its index and the part count. On receive, each incoming part is stored in static buffers
 * keyed by that id. When the last part for an id arrives, the chunks are joined in index order
 * into a new stream and passed to DeSerializeCompleteData. The stream that was being read is then
 * put back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MinoMex.Server;

public abstract class CLargePluginMessage : CPluginMessage
{
    public static int CHUNK_SIZE = 8192;

    public static Dictionary<int, CLargePluginMessagePart[]> s_ChunkBuffer;

    public static Dictionary<int, int> s_ChunkBufferCount;

    /// <summary>
    /// Set to true only by the DeSerializeData call that receives the final part of a message.
    /// </summary>
    public bool m_Completed;

    protected CLargePluginMessage()
    {
    }

    public override bool Send(CConnectionManager connectionManager)
    {
        m_MemStream = new MemoryStream(CHUNK_SIZE * 2);
        SerializeData();
        // convert the memstream to a byte[]
        byte[] data = m_MemStream.ToArray();
        m_MemStream = null;
        connectionManager.NetObject.PluginMessageFactory.BeginRequest(this, connectionManager);
        bool succResult = true;
        // Ceiling division: 20000 bytes gives (20000 + 8191) / 8192 = 3 parts, and an empty
        // payload gives 0 parts, so no part is sent and true is returned.
        int count = (data.Length + CHUNK_SIZE-1) / CHUNK_SIZE;
        // A temporary UUID to combine messages together
        Random rand = new Random();

        int uuid = rand.Next(Int32.MaxValue);

        for (int i = 0; i < count; i++)
        {
            // Part of the message
            CLargePluginMessagePart plMessage = new CLargePluginMessagePart();
            plMessage.m_UUID = uuid;
            plMessage.m_Index = i;
            plMessage.m_Count = count;
            // Every part shares the whole array, and m_Offset picks its slice, which the part
            // clips to CHUNK_SIZE bytes when it serializes.
            plMessage.m_Data = data;
            plMessage.m_Offset = i * CHUNK_SIZE;
            plMessage.m_Type = m_Type;
            plMessage.m_eTargetPlugin = m_eTargetPlugin;
            plMessage.m_PluginId = m_PluginId;

            // Send is placed before && so every part is still sent after an earlier part fails;
            // the result stays false once any send fails.
            succResult = plMessage.Send(connectionManager) && succResult;
        }
        return succResult;
    }

    /// <summary>
    /// Reads the header that the part's SerializeData writes: id, index, count and length, followed
    /// by the chunk bytes.
    /// </summary>
    protected sealed override void DeSerializeData()
    {
        CLargePluginMessagePart part = new CLargePluginMessagePart();
        part.m_UUID = ReadInt();
        part.m_Index = ReadInt();
        part.m_Count = ReadInt();
        int len = ReadInt();
        part.m_Data = new byte[len];
        int readDataLen = m_MemStream.Read(part.m_Data, 0, len);
        CDralaviaDebug.Assert(readDataLen == len, "Could not read complete message. Wanted: " + len + " Got: " + readDataLen);

        CLargePluginMessagePart[] buffer = null;
        MemoryStream tempMemStream = null;

        if (s_ChunkBuffer == null)
        {
            s_ChunkBuffer = new Dictionary<int, CLargePluginMessagePart[]>();
        }
        if (!s_ChunkBuffer.ContainsKey(part.m_UUID))
        {
            // The slot array is sized by the count carried in the first part seen for this id.
            s_ChunkBuffer.Add(part.m_UUID, new CLargePluginMessagePart[part.m_Count]);
        }
        s_ChunkBuffer[part.m_UUID][part.m_Index] = part;

        if (s_ChunkBufferCount == null)
        {
            s_ChunkBufferCount = new Dictionary<int, int>();
        }

        if (!s_ChunkBufferCount.ContainsKey(part.m_UUID))
        {
            s_ChunkBufferCount.Add(part.m_UUID, part.m_Count);
        }
        // The counter starts at the part count and drops by one per received part, so it reaches
        // zero once that many parts have arrived.
        s_ChunkBufferCount[part.m_UUID]--;
        if (s_ChunkBufferCount[part.m_UUID] == 0)
        {
            m_Completed = true;
            // The stream being read is kept aside so it can be restored after the joined payload
            // has been deserialized.
            tempMemStream = m_MemStream;
            m_MemStream = new MemoryStream();
            buffer = s_ChunkBuffer[part.m_UUID];
            s_ChunkBuffer.Remove(part.m_UUID);
            s_ChunkBufferCount.Remove(part.m_UUID);
        }

        if ((m_Completed) && (buffer != null))
        {
            foreach(CLargePluginMessagePart compPart in buffer)
            {
                // Slots are filled by index, so writing them in array order rebuilds the original
                // byte order.
                m_MemStream.Write(compPart.m_Data, 0, compPart.m_Data.Length);
            }
            // Rewinds the stream so DeSerializeCompleteData reads the joined payload from its
            // first byte.
            m_MemStream.Seek(0, SeekOrigin.Begin);
            DeSerializeCompleteData();
            m_MemStream = tempMemStream;
        }
    }

    protected abstract void DeSerializeCompleteData();
}
