/*
 * Sends a plugin message too large for one send as a series of chunks and rebuilds it on receipt.
 * Send serializes the whole payload and sends one CLargePluginMessagePart per CHUNK_SIZE slice,
 * each tagged with a shared random id, its index and the chunk count. DeSerializeData files each
 * arriving part in static dictionaries keyed by that id, which all instances share. When the last
 * missing part arrives, it joins the parts in index order and hands the result to
 * DeSerializeCompleteData.
 */
using System;
using System.Collections.Generic;
using MinoMex.Server;
using System.IO ;
using System.Security.Cryptography.X509Certificates;


public abstract class CLargePluginMessage : CPluginMessage
{
    protected CLargePluginMessage()
        : base()
    {

    }

    public static int CHUNK_SIZE = 8192;

    public override bool Send(CConnectionManager connectionManager)
    {
        m_MemStream = new MemoryStream(CHUNK_SIZE * 2);
        SerializeData();
        byte[] Data = m_MemStream.ToArray();
        m_MemStream = null;

        bool             bSucceeded          = true ;
        int              iLength            = Data.Length;
        // Ceiling division: 20000 bytes give (20000 + 8191) / 8192 = 3 chunks, at offsets 0, 8192
        // and 16384. An empty payload gives 0 chunks, so nothing is sent and true is returned.
        int              iChunkNumber       = (iLength + CHUNK_SIZE - 1) / CHUNK_SIZE;
        int              iRandom             = new Random().Next(int.MaxValue);

        for (int i = 0; i < iChunkNumber; ++i)
        {
            CLargePluginMessagePart Part = new CLargePluginMessagePart();
            Part.m_UUID = iRandom;
            Part.m_Index = i;
            Part.m_Count = iChunkNumber;
            Part.m_Data = Data;
            Part.m_Offset = i * CHUNK_SIZE;
            Part.m_Type = m_Type;
            Part.m_eTargetPlugin = m_eTargetPlugin;
            Part.m_PluginId = m_PluginId;
            // Send is evaluated before the &&, so every chunk is still attempted after a failure;
            // the result is false if any chunk failed.
            bSucceeded              = Part.Send(connectionManager) && bSucceeded;
        }
        return bSucceeded ;
    }

    protected sealed override void DeSerializeData()
    {
        CLargePluginMessagePart Part = new CLargePluginMessagePart();
        Part.m_UUID                     = ReadInt();
        Part.m_Index                    = ReadInt();
        Part.m_Count                    = ReadInt();
        int iLength                     = ReadInt();
        Part.m_Data                     = new byte[iLength];
        m_MemStream.Read(Part.m_Data, 0, iLength);
        CLargePluginMessagePart[] Vector = null;
        MemoryStream Stream = null;

        if (s_ChunkBuffer == null)
            s_ChunkBuffer               = new Dictionary<int, CLargePluginMessagePart[]>() ;

        if (false == s_ChunkBuffer.ContainsKey(Part.m_UUID))
            s_ChunkBuffer.Add(Part.m_UUID, new CLargePluginMessagePart[Part.m_Count]);

        s_ChunkBuffer[Part.m_UUID][Part.m_Index] = Part;

        if (s_ChunkBufferCount == null) s_ChunkBufferCount = new Dictionary<int, int>();
        if (false == s_ChunkBufferCount.ContainsKey(Part.m_UUID)) s_ChunkBufferCount.Add(Part.m_UUID, Part.m_Count);
        // The counter starts at the part count and drops once per arrival, so completion does not
        // depend on the order in which parts arrive.
        s_ChunkBufferCount[Part.m_UUID]--;

        if (s_ChunkBufferCount[Part.m_UUID] == 0)
        {
            m_Completed = true;
            // The incoming stream is set aside, and a fresh one receives the joined data. That
            // stream is rewound so DeSerializeCompleteData reads from the start, and the original
            // stream is restored afterwards.
            Stream = m_MemStream;
            m_MemStream = new MemoryStream();
            Vector = s_ChunkBuffer[Part.m_UUID];
            s_ChunkBuffer.Remove(Part.m_UUID);
            s_ChunkBufferCount.Remove(Part.m_UUID);
        }

        if (m_Completed && Vector != null)
        {
            foreach (CLargePluginMessagePart pPart in Vector)
            {
                m_MemStream.Write(pPart.m_Data, 0, pPart.m_Data.Length);
            }
            m_MemStream.Seek(0, SeekOrigin.Begin);
            DeSerializeCompleteData();
            m_MemStream = Stream;
        }
    }
    
    protected abstract void DeSerializeCompleteData() ;

    public static Dictionary<int, CLargePluginMessagePart[]> s_ChunkBuffer;
    public static Dictionary<int, int> s_ChunkBufferCount;
    public bool m_Completed;
}

public class CLargePluginMessagePart : CPluginMessage
{
    public int m_UUID;
    public int m_Index;
    public int m_Count;
    public byte[] m_Data;
    public int m_Offset;

    public CLargePluginMessagePart()
    {
    }

    protected override void DeSerializeData() { }
    protected override void SerializeData()
    {
        Write(m_UUID);
        Write(m_Index);
        Write(m_Count);
        // Only this part's slice is written. For the last of three chunks of 20000 bytes, the
        // offset 16384 plus 8192 is clamped to 20000, so 3616 bytes go out. The fields are written
        // in the order that CLargePluginMessage.DeSerializeData reads them.
        int iLength = m_Offset + CLargePluginMessage.CHUNK_SIZE;
        if (iLength > m_Data.Length) iLength = m_Data.Length;
        Write(iLength - m_Offset);
        Write(m_Data, m_Offset, iLength-m_Offset);
    }
}
