using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///  A useful datamanager for saving versioned data of almost any type (there a few exceptions but extensions are easy)
/// and serializing this to a filestream or stream.
/// Created for savegames, but can be used for other serialize use cases
/// Prevents filefragmentation and speeds up overrides, CRC ensures data integrity.
/// This class is threadsafe, but integrity of saved data is not guaranteed
/// </summary>
public class CDataStorage
{
    private int m_NumBlocks;
    private int m_NumBlockIds;
    private int m_BlockDataSize;
    private int m_BlockDataSizeRaw;
    private bool m_IsLoaded;

    private const int HEADER_SIZE = 16;
    private const int BLOCK_HEADER_SIZE = 12;

    private int m_BlocksBegin;

    private System.Threading.Mutex m_Mutex;

    // Allocated members outside of init and load for better gc performance (less allocations)
    private CDataBlock[] m_Blocks;
    private CDataHeader[] m_Headers;


    /// <summary>
    /// Defaults are 8192-byte raw blocks, 128 blocks and 32 ids. That gives 128 * 8180 = 1047040
    /// payload bytes and a file of at most 8192 + 128 * 8192 = 1056768 bytes.
    /// </summary>
    public CDataStorage()
    {
        m_Mutex = new System.Threading.Mutex();

        // default init
        Init(1024 * 8, 128, 32);
    }

    /// <summary>
    /// The argument order differs from Init's. The raw block size must be a power of two for the
    /// alignment in Init.
    /// </summary>
    public CDataStorage(int _NumBlocks, int _NumBlockIds, int _RawBlockSize)
    {
        m_Mutex = new System.Threading.Mutex();
        Init(_RawBlockSize, _NumBlocks, _NumBlockIds);
    }

    /// <summary>
    /// Clears all headers and blocks
    /// </summary>
    public void ReInit()
    {
        // Sizes and allocations stay as they are, and only the contents are reset. Load must run
        // again before blocks are allocated.
        m_Mutex.WaitOne();
        try
        {
            CDralaviaDebug.Assert(m_Blocks != null, "CDataStorage.ReInit it seems that this CDataStorage was never initialized!");

            m_IsLoaded = false;
            for (int headeridx = 0; headeridx < m_NumBlockIds; headeridx++)
            {
                m_Headers[headeridx].Clear();

            }
            for (int blockidx = 0; blockidx < m_NumBlocks; blockidx++)
            {
                m_Blocks[blockidx].Clear();
            }

            string infoTxt = "CDataSave ReInit()\nSettings:\n";
            infoTxt += "Max:\t\t" + m_NumBlockIds + " BlockIds\n";
            infoTxt += "Max:\t\t" + m_NumBlocks + " Blocks with " + m_BlockDataSize + "Bytes\n";
            infoTxt += "Max netto capacity:\t" + m_NumBlocks * m_BlockDataSize + "Bytes (" + (m_NumBlocks * m_BlockDataSize) / 1024 + "kByte) \n";
            infoTxt += "Max savegame size:\t" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) + "Bytes (" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) / 1024 + "kBytes";
            Log(infoTxt);
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Sizes are set only here. The arrays are allocated once and then reused, and the payload per
    /// block is the raw size minus the 12-byte block header, 8180 bytes by default.
    /// </summary>
    private void Init(int _RawBlockSize, int _NumBlocks, int _NumBlockIds)
    {
        m_Mutex.WaitOne();
        try
        {
            m_IsLoaded = false;
            m_BlockDataSizeRaw = _RawBlockSize;  // bytes per datablock
            m_NumBlocks = _NumBlocks;
            m_NumBlockIds = _NumBlockIds;
            m_BlockDataSize = m_BlockDataSizeRaw - BLOCK_HEADER_SIZE;
            // The block area starts at the header table size rounded up to a whole raw block. The
            // mask only rounds correctly when the raw block size is a power of two. With the
            // defaults, 32 ids * 16 bytes = 512, which rounds up to 8192.
            m_BlocksBegin = (m_NumBlockIds * HEADER_SIZE + (m_BlockDataSizeRaw - 1)) & (~(m_BlockDataSizeRaw - 1));

            // Allocate memory outside of actual save or load functions (gc perfomance)
            m_Blocks = new CDataBlock[m_NumBlocks];
            m_Headers = new CDataHeader[m_NumBlockIds];

            for (int headeridx = 0; headeridx < m_NumBlockIds; headeridx++)
            {
                m_Headers[headeridx] = new CDataHeader();
            }
            for (int blockidx = 0; blockidx < m_NumBlocks; blockidx++)
            {
                m_Blocks[blockidx] = new CDataBlock();
            }

            string infoTxt = "CDataSave Init()\nSettings:\n";
            infoTxt += "Max:\t\t" + m_NumBlockIds + " BlockIds\n";
            infoTxt += "Max:\t\t" + m_NumBlocks + " Blocks with " + m_BlockDataSize + "Bytes\n";
            infoTxt += "Max netto capacity:\t" + m_NumBlocks * m_BlockDataSize + "Bytes (" + (m_NumBlocks * m_BlockDataSize) / 1024 + "kByte) \n";
            infoTxt += "Max savegame size:\t" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) + "Bytes (" + (m_BlocksBegin + m_NumBlocks * m_BlockDataSizeRaw) / 1024 + "kBytes";
            Log(infoTxt);
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Loads savegamedata.
    /// </summary>
    /// <param name="_Filename"></param>
    /// <returns>Array of booleans indicating that within this blockid all savedata (headr and all datablocks) where succesfully loaded. False indice there where checksum mismatches or other problems during loading. </returns>
    public bool[] Load(string _Filename)
    {
        // A missing file is created empty. Its headers then read as empty with checksum 0, which
        // matches the checksum of no data, so every id reports true.
        return Load(_Filename, FileMode.OpenOrCreate);
    }

    public bool[] Load(string _Filename, FileMode _FileMode)
    {
        // System.Threading.Mutex can be re-entered by its owning thread, so the nested
        // Load(Stream) can take it again. Every WaitOne needs its own ReleaseMutex on the same
        // thread.
        m_Mutex.WaitOne();
        try
        {
            using (System.IO.FileStream stream = new FileStream(_Filename, _FileMode, FileAccess.Read))
            {
                if (stream != null)
                {
                    return Load(stream);
                }
            }
        }
        catch (System.Exception e)
        {
            if (_Filename == null)
            {
                _Filename = "null";
            }

            CDralaviaDebug.LogError("Error opening file: " + _Filename + ":" + e.ToString());
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
        // This is reached only when opening or reading threw, and callers get null instead of a
        // result array.
        return null;
    }

    public void PrintUsageStatistics()
    {
        Log(GetUsageStatistics());
    }

    public string GetUsageStatistics()
    {
        m_Mutex.WaitOne();
        try
        {
            int headers = 0;
            int blocks_full = 0;
            int blocks_partly = 0;
            int usedSize = 0;
            string strText = "CDataStorage Statistics:\n" + "Headers:\n";

            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                // An id counts as used once it has a start block, even with zero data.
                if (m_Headers[headeridx].m_StartBlockIdx >= 0)
                {
                    headers++;
                }
                usedSize += m_Headers[headeridx].DataSize;
                strText += "HeaderId: " + headeridx + " DataSize: " + m_Headers[headeridx].DataSize + " CRC: " + m_Headers[headeridx].m_Crc + " StartBlock: " + m_Headers[headeridx].m_StartBlockIdx + "\n";
            }

            strText += "\nBlocks:\n";
            for (int blockidx = 0; blockidx < m_Blocks.Length; blockidx++)
            {
                if (m_Blocks[blockidx].UsedSize > 0)
                {
                    // Full means the whole payload capacity is used.
                    if (m_Blocks[blockidx].UsedSize == m_BlockDataSize)
                    {
                        blocks_full++;
                    }
                    else
                    {
                        blocks_partly++;
                    }

                    if (m_Blocks[blockidx].m_NextBlockIdx != -1)
                    {
                        strText += "BlockId: " + blockidx + " DataSize: " + m_Blocks[blockidx].UsedSize + " NextBlock: " + m_Blocks[blockidx].m_NextBlockIdx + "\n";
                    }
                    else
                    {
                        strText += "BlockId: " + blockidx + " DataSize: " + m_Blocks[blockidx].UsedSize + "\n";
                    }
                }
            }

            strText += "\n\nUsedHeaders " + headers + " of " + m_Headers.Length + " available ids\n";
            strText += "Used " + (blocks_partly + blocks_full) + " of " + m_NumBlocks + " available blocks (partly: " + blocks_partly + " full: " + blocks_full + ")\n";
            strText += "Stored: " + usedSize + "Bytes userdata\n";
            return strText;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Save savedata to a file on disk.
    /// </summary>
    /// <param name="_Filename"></param>
    /// <returns>true when only overwrote changed blocks when file already existed and/or could write all blocks. False when there where problems saving or nothing was saved (RawReadWrite access, but problems saving etc...)</returns>
    public bool Save(string _Filename)
    {
        return Save(_Filename, false, null);
    }

    /// <summary>
    /// Save savedata to a file on disk. If _bForceWriteUnchanged is true all blocks will be written to file, not only the unchanged blocks - Filesize will be at least the maximum size
    /// </summary>
    /// <param name="_Filename"></param>
    /// <param name="_bForceWriteUnchanged">Only write changed datablocks, false to write all datablocks</param>
    /// <returns>true when only overwrote changed blocks when file already existed and/or could write all blocks. False when there where problems saving or nothing was saved (RawReadWrite access, but problems saving etc...)</returns>
    public bool Save(string _Filename, bool _bForceWriteUnchanged)
    {
        return Save(_Filename, _bForceWriteUnchanged, null);
    }

    /// <summary>
    /// Save savedata to a file on disk. If _bForceWriteUnchanged is true all blocks will be written to file, not only the unchanged blocks - Filesize will be at least the maximum size
    /// </summary>
    /// <param name="_Filename">Path to file on disk</param>
    /// <param name="_bForceWriteUnchanged">Write all dataBlocks - not only the changed ones</param>
    /// <param name="_BlocksToSave">The Ids of headers to save - without any id all headers will be saved.</param>
    /// <returns>true when only overwrote changed blocks when file already existed and/or could write all blocks. False when there where problems saving or nothing was saved (RawReadWrite access, but problems saving etc...)</returns>
    public bool Save(string _Filename, bool _bForceWriteUnchanged, IList<int> _BlocksToSave)
    {
        m_Mutex.WaitOne();
        try
        {
            // OpenOrCreate does not truncate, so blocks from earlier saves stay on disk and only
            // changed blocks need rewriting. The file grows only up to the end of the furthest
            // block written.
            using (System.IO.FileStream stream = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                if (stream != null)
                {
                    return Save(stream, _bForceWriteUnchanged, _BlocksToSave);
                }
            }
        }
        catch (System.Exception ex)
        {
            CDralaviaDebug.LogError("Error saving file: " + _Filename + ":" + ex.ToString());
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

        return false;
    }

    /// <summary>
    /// Load savegamedata from a stream
    /// </summary>
    /// <param name="_stream"></param>
    /// <returns>Array of booleans indicating that within this blockid all savedata (headr and all datablocks) where succesfully loaded. False indice there where checksum mismatches or other problems during loading. </returns>
    public bool[] Load(Stream _stream)
    {
        m_Mutex.WaitOne();

        try
        {
            _stream.Position = 0;
            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                m_Headers[headeridx] = CDataHeader.FromStream(_stream);
            }

            bool[] blockLoaded = new bool[m_Headers.Length];
            var BlockIdxList = new List<int>(64);
            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                BlockIdxList.Clear();
                bool headerOk = true;
                bool linksOk = true;

                int blockidx = m_Headers[headeridx].m_StartBlockIdx;
                while (blockidx >= 0)
                {
                    // An index past the block array, or one already visited in this chain, rejects
                    // the chain. The visited list also keeps a cycle from looping forever.
                    if (blockidx >= m_Blocks.Length || BlockIdxList.Contains(blockidx))
                    {
                        CDralaviaDebug.LogError("Header: " + headeridx + " invalid block index: " + blockidx);
                        linksOk = false;
                        break;
                    }

                    // The long cast keeps the offset from overflowing int for large indices or
                    // block sizes.
                    _stream.Position = m_BlocksBegin + (long)blockidx * m_BlockDataSizeRaw;
                    m_Blocks[blockidx] = CDataBlock.FromStream(_stream, m_BlockDataSize);
                    BlockIdxList.Add(blockidx);
                    // FromStream skips the payload of such a block, so the rest of the chain is
                    // not followed.
                    if (m_Blocks[blockidx].UsedSize > m_BlockDataSize)
                    {
                        CDralaviaDebug.LogError("Header: " + headeridx + " datablock size invalid: " + blockidx);
                        linksOk = false;
                        break;
                    }
                    // A bad block checksum fails the id, but the walk goes on. That way every
                    // block of the chain lands in BlockIdxList and is cleared below.
                    bool checkResult = CheckBlockCrc(m_Blocks[blockidx]);
                    if (!checkResult)
                    {
                        CDralaviaDebug.LogError("Header: " + headeridx + " datablock corrupt: " + blockidx);
                    }

                    headerOk &= checkResult;

                    blockidx = m_Blocks[blockidx].m_NextBlockIdx;
                }

                headerOk &= linksOk;

                if (linksOk && m_Headers[headeridx].m_StartBlockIdx >= 0)
                {
                    int dataSize = m_Headers[headeridx].DataSize;
                    // The size must fit the blocks actually linked. For example, two blocks of
                    // 8180 bytes hold at most 16360.
                    if (dataSize < 0 || (long)dataSize > (long)BlockIdxList.Count * m_BlockDataSize)
                    {
                        CDralaviaDebug.LogError("Header: " + headeridx + " invalid data size: " + dataSize);
                        linksOk = false;
                    }
                }

                // The whole-data checksum walks the chain without range checks, so it runs only
                // once the links were accepted.
                bool datacheckOk = linksOk && CheckBlockCrc(m_Headers[headeridx]);

                if (!datacheckOk)
                {
                    CDralaviaDebug.LogError("Header: " + headeridx + " data corrupt: ");
                }

                headerOk &= datacheckOk;

                // A failed id is reset to empty and its blocks are freed and marked dirty, so the
                // next save rewrites them.
                if (!headerOk)
                {
                    LogError("SavegameBlock '" + headeridx + "' is corrupt, replacing with empty block");
                    m_Headers[headeridx].Clear();
                    for (int i = 0; i < BlockIdxList.Count; i++)
                    {
                        m_Blocks[BlockIdxList[i]].Clear();
                    }
                }
                blockLoaded[headeridx] = headerOk;

                // Block allocation asserts this flag, so new blocks are expected only after a
                // Load.
                m_IsLoaded = true;
            }
            // The result is not used, and the checks only write to the log.
            DoSanityChecks();

            return blockLoaded;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    private bool CheckBlockCrc(CDataBlock _Block)
    {
        if (_Block != null)
        {
            int checksum = ComputeChecksum(_Block.m_Data, _Block.UsedSize);

            if (_Block.m_Crc == checksum)
            {
                return true;
            }
            else
            {
                CDralaviaDebug.LogError("Checksum mismatch. Datelen: " + _Block.UsedSize + " Old: " + _Block.m_Crc + " <=> " + checksum);
            }
        }
        else
        {
            CDralaviaDebug.LogError("Block == null");
        }

        return false;
    }

    private bool CheckBlockCrc(CDataHeader _Header)
    {
        if (_Header != null)
        {
            byte[] data = null;
            if (_Header.m_StartBlockIdx >= 0)
            {
                data = ReadDataBlock(_Header, null, -1);
            }

            int checksum = ComputeChecksum(data);

            if (_Header.m_Crc == checksum)
            {
                return true;
            }
            else
            {
                CDralaviaDebug.LogError("Header Checksum mismatch. Datalen:" + _Header.DataSize + " Start: " + _Header.m_StartBlockIdx + " Old: " + _Header.m_Crc + " <=> " + checksum);
            }
        }
        else
        {
            CDralaviaDebug.LogError("Header == null");
        }

        return false;
    }

    // This function saves the whole savegame block, only the dirty data gets saved, you can force a saving of all
    public bool Save(Stream _Stream, bool _bForceWriteUnchanged, IList<int> _BlocksToSave)
    {
        m_Mutex.WaitOne();
        try
        {
            bool writtenAnyBlock = false;
            string logtxt = string.Empty;
            logtxt += "Headers: ";
            bool[] save = new bool[m_Headers.Length];
            _Stream.Position = 0;
            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                // Check Blocks to save - if no blocks_to_save is given - save all
                if (_BlocksToSave == null || _BlocksToSave.Contains(headeridx))
                {
                    // Clean headers are written only when forced. This array also selects which
                    // chains the second pass writes.
                    save[headeridx] = m_Headers[headeridx].IsDirty ? true : _bForceWriteUnchanged;
                    if (save[headeridx])
                    {
                        // This seek is needed because headers that are not saved are skipped.
                        // Without it, the next saved header would land in the slot of the skipped
                        // one. Slot n starts at n * 16.
                        _Stream.Position = headeridx * HEADER_SIZE;  //this line is unnecessary, since the first header is stored at "0" and all ...
                        // ... following headers will be stored one directly after the other
                        m_Headers[headeridx].IsDirty = false;
                        m_Headers[headeridx].ToStream(_Stream);
                        writtenAnyBlock = true;
                        logtxt += headeridx + "(Size:" + m_Headers[headeridx].DataSize + "Crc:" + m_Headers[headeridx].m_Crc + ")   ";
                    }
                }
            }

            // Chains are written only for headers written in the first pass. WriteDataBlock marks
            // the header dirty whenever one of its blocks turns dirty.
            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                if (save[headeridx])
                {
                    if (_BlocksToSave == null || _BlocksToSave.Contains(headeridx))
                    {
                        int blockidx = m_Headers[headeridx].m_StartBlockIdx;      // StartBlock of the header
                        logtxt += "\nBlocks: ";
                        while (blockidx >= 0)
                        {
                            CDataBlock block = m_Blocks[blockidx];
                            if (block.IsDirty || _bForceWriteUnchanged)
                            {
                                // The flags are written as part of the used-size word, so dirty
                                // must be cleared before the write below.
                                block.IsDirty = false;                 // This component has been saved, not "dirty"  anymore
                                // Block n sits at m_BlocksBegin + n * raw size. With the defaults,
                                // block 3 starts at 8192 + 3 * 8192 = 32768.
                                int blockbeginIdx = m_BlocksBegin + blockidx * m_BlockDataSizeRaw;
                                _Stream.Position = blockbeginIdx;
                                block.ToStream(_Stream);
                                writtenAnyBlock = true;
                                logtxt += blockidx + "(Pos: " + blockbeginIdx + "Size:" + block.UsedSize + " Crc:" + block.m_Crc + ")   ";
                            }
                            blockidx = block.m_NextBlockIdx;           // Next block
                        }
                    }
                }
            }

            // This is also false when nothing was dirty and nothing was forced.
            return writtenAnyBlock;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    //This function clears all components and headers, afterwards the savegame is completly empty
    public void ClearAll()
    {
        m_Mutex.WaitOne();
        try
        {
            for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
            {
                ClearBlock(headeridx);
            }
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Clears a specific data block (and all the other data blocks that are connected via "next index"
    /// </summary>
    /// <param name="_BlockId"></param>
    public void ClearBlock(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            if (m_Headers[_BlockId].m_StartBlockIdx >= 0)
            {
                for (CDataBlock block = m_Blocks[m_Headers[_BlockId].m_StartBlockIdx]; block != null; )
                {
                    // The next block is fetched before Clear because Clear resets the link. A
                    // cyclic chain therefore ends as soon as it reaches a block already cleared.
                    CDataBlock nextblock = GetNextBlockForBlock(block);
                    block.Clear();
                    block = nextblock;
                }
            }
            m_Headers[_BlockId].Clear();
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Sets the data of a data block, checksum is automatically computed. 
    /// Data is split across multiple data block if too big
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    public void WriteDataBlock(int _BlockId, byte[] _Data)
    {
        WriteDataBlock(_BlockId, _Data, -1);
    }

    /// <summary>
    /// Sets the data of a data block, checksum is automatically computed. 
    /// Data is split across multiple data block if too big
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    public void WriteDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            CDataHeader dataheader = GetDataHeaderForId(_BlockId);
            // An id without a chain gets a start block here, so even zero-length data occupies one
            // block.
            CDataBlock block = GetStartBlockForHeader(dataheader);

            //Check if we actually changed the the datasize, the version or the checksum, otherwise we can let the dirty flags unchanged
            //Regardless, we update the data. (whitebox)
            if (dataheader.DataSize != _Data.Length)
            {
                dataheader.IsDirty = true;
            }

            dataheader.DataSize = _Data.Length;

            // A negative version leaves the stored version untouched.
            if (_Version >= 0)
            {
                if (dataheader.m_Version != _Version)
                {
                    dataheader.IsDirty = true;
                }
                dataheader.m_Version = _Version;
            }

            // Each block takes up to m_BlockDataSize bytes, and the call returns the offset of the
            // first byte not yet copied. For example, 20000 bytes split into 8180, 8180 and 3640.
            int dataOffset = block.CopyFromArray(_Data, 0, m_BlockDataSize);

            // A block flags itself dirty only when its checksum changed, so rewriting identical
            // data leaves it and the header clean.
            if (block.IsDirty)
            {
                dataheader.IsDirty = true;
            }

            while (dataOffset < dataheader.DataSize)
            {
                CDataBlock curblock = block;
                // The existing link is reused so the same file positions are overwritten. Only a
                // growing chain takes a new free block.
                int nextblockidx = curblock.m_NextBlockIdx < 0 ? GetEmptyBlockIdx() : curblock.m_NextBlockIdx;
                if (curblock.m_NextBlockIdx != nextblockidx)
                {
                    // the link is new: the unchanged block must be written again
                    curblock.IsDirty = true;
                    dataheader.IsDirty = true;
                }
                curblock.m_NextBlockIdx = nextblockidx;
                block = m_Blocks[nextblockidx];
                dataOffset = block.CopyFromArray(_Data, dataOffset, m_BlockDataSize);
                if (block.IsDirty)
                {
                    dataheader.IsDirty = true;
                }
            }

            // free the blocks left over from longer data
            if (block.m_NextBlockIdx >= 0)
            {
                for (CDataBlock freeblock = GetNextBlockForBlock(block); freeblock != null; )
                {
                    CDataBlock nextblock = GetNextBlockForBlock(freeblock);
                    freeblock.Clear();
                    freeblock = nextblock;
                }
                block.m_NextBlockIdx = -1;
                block.IsDirty = true;
                dataheader.IsDirty = true;
            }

            // The header checksum covers the whole data, separately from the per-block checksums.
            int checksum = ComputeChecksum(_Data);
            if (checksum != dataheader.m_Crc)
            {
                dataheader.IsDirty = true;
            }

            if (dataheader.IsDirty)
            {
                dataheader.m_Crc = checksum;
            }
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Gets the data of the references block. If the block is to small, the data is in a new array
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data)
    {
        return ReadDataBlock(_BlockId, _Data, -1);
    }

    /// <summary>
    /// Returns Version stored in a blockid
    /// </summary>
    /// <param name="_BlockId"></param>
    public int GetDataBlockVersion(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            CDataHeader dataheader = GetDataHeaderForId(_BlockId);
            if (dataheader != null)
            {
                return dataheader.m_Version;
            }
        }
        catch (System.Exception)
        {
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

        return -1;
    }

    /// <summary>
    /// Sets the version on a header
    /// </summary>
    /// <param name="_BlockId"></param>
    public bool SetDataBlockVersion(int _BlockId, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            CDataHeader dataheader = GetDataHeaderForId(_BlockId);
            if (dataheader != null)
            {
                // Only a real change marks the header for the next save.
                if (dataheader.m_Version != _Version)
                {
                    dataheader.IsDirty = true;
                }
                dataheader.m_Version = _Version;
                return true;
            }
        }
        catch (System.Exception)
        {
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

        return false;
    }

    private byte[] ReadDataBlock(CDataHeader _Header, byte[] _Data, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            // A non-negative version must match exactly, otherwise null is returned without
            // touching the blocks.
            if (_Header == null || (_Version >= 0 && _Header.m_Version != _Version))
            {
                _Data = null;
                return _Data;
            }

            // Reading an id that has no chain assigns it a start block here, as WriteDataBlock
            // does.
            CDataBlock block = GetStartBlockForHeader(_Header);
            int dataOffset = 0;

            // A caller's array is reused only if it is large enough. It may then be longer than
            // the data, so the length must come from GetDataBlockSize, not from the array.
            if (_Data == null || _Data.Length < _Header.DataSize)
            {
                _Data = new byte[_Header.DataSize];
            }

            dataOffset = block.CopyToArray(_Data, dataOffset, m_BlockDataSize);
            // The loop stops after DataSize bytes. A chain that ends early is logged, and the rest
            // of the array keeps its previous contents.
            while (dataOffset < _Header.DataSize)
            {
                CDataBlock curblock = block;
                int nextBlocIdx = curblock.m_NextBlockIdx;
                if (nextBlocIdx >= 0)
                {
                    block = m_Blocks[nextBlocIdx];
                    dataOffset = block.CopyToArray(_Data, dataOffset, m_BlockDataSize);
                }
                else
                {
                    CDralaviaDebug.LogError("Not enough data in DataBlock! Or missing >>>next<<< block!");
                    break;
                }
            }

            return _Data;
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Gets the data of the references block. If the block is to small, the data is in a new array
    /// </summary>
    /// <param name="_BlockId">blockid of the database</param>
    /// <param name="_Data">Pass a preallocated array or null to let this function allocate</param>
    /// <param name="_Version">a version to check against the versions in the headers. When mismatching, no data is fetched and a null array is returned.</param>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        m_Mutex.WaitOne();
        try
        {
            CDataHeader dataheader = GetDataHeaderForId(_BlockId);
            return ReadDataBlock(dataheader, _Data, _Version);
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Returns checksum of an specified data block
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <returns>Checksum of a datablockId. Id is retrieved after a call of Save or Load.</returns>
    public int GetDataBlockChecksum(int _BlockId)
    {
        m_Mutex.WaitOne();
        try
        {
            // Only the upper bound is checked. An id past the end returns 0, the same value an
            // empty id holds.
            if (_BlockId < m_Headers.Length)
            {
                return m_Headers[_BlockId].m_Crc;
            }
        }
        finally
        {
            m_Mutex.ReleaseMutex();
        }

        return 0;
    }

    private int GetEmptyBlockIdx()
    {
        // Init and ReInit reset this flag; Load sets it.
        CDralaviaDebug.Assert(m_IsLoaded);
        for (int blockidx = 0; blockidx < m_NumBlocks; blockidx++)
        {
            // This is first fit: the lowest free index is taken and marked used at once. The
            // method returns -1 when every block is in use.
            if (m_Blocks[blockidx].IsFree)
            {
                m_Blocks[blockidx].IsFree = false;
                return blockidx;
            }
        }

        LogError("No more free blocks available");

        return -1;
    }

    /// <summary>
    /// Out-of-range ids are logged and yield null instead of throwing.
    /// </summary>
    private CDataHeader GetDataHeaderForId(int _Id)
    {
        try
        {
            return m_Headers[_Id];
        }
        catch (System.Exception)
        {
            LogError("Savegame header for id: " + _Id + " not found!");
        }

        return null;
    }

    /// <summary>
    /// This returns 0 both for an empty id and for an unknown id.
    /// </summary>
    public int GetDataBlockSize(int _Id)
    {
        CDataHeader header = GetDataHeaderForId(_Id);
        if (header != null)
        {
            return header.DataSize;
        }

        return 0;
    }

    private CDataBlock GetStartBlockForHeader(CDataHeader _DataHeader)
    {
        CDataBlock block = null;
        if (_DataHeader.m_StartBlockIdx < 0)
        {
            int blockidx = GetEmptyBlockIdx();
            if (blockidx < 0)
            {
                LogError("No more free blocks available");
            }

            block = m_Blocks[blockidx];
            _DataHeader.m_StartBlockIdx = blockidx;
        }
        else
        {
            block = m_Blocks[_DataHeader.m_StartBlockIdx];
        }

        return block;
    }

    /// <summary>
    /// This returns null at the end of a chain and for an index past the block array, which ends
    /// the walking loops.
    /// </summary>
    private CDataBlock GetNextBlockForBlock(CDataBlock _DataBlock)
    {
        if (_DataBlock != null)
        {
            if (_DataBlock.m_NextBlockIdx >= 0)
            {
                if (_DataBlock.m_NextBlockIdx < m_Blocks.Length)
                {
                    return m_Blocks[_DataBlock.m_NextBlockIdx];
                }
                LogError("Error no such block idx!: " + _DataBlock.m_NextBlockIdx);
            }
        }

        return null;
    }

    /// <summary>
    /// Three checks, all reported through the log: no two headers share a start block, no two
    /// blocks share a next block, and every block not marked free is reachable from some header.
    /// </summary>
    private bool DoSanityChecks()
    {
        bool bAllOk = true;

        // double linked lists
        Dictionary<int, int> memNextCheck = new Dictionary<int, int>(m_Headers.Length);
        for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
        {
            if (m_Headers[headeridx].m_StartBlockIdx != -1)
            {
                if (memNextCheck.ContainsKey(m_Headers[headeridx].m_StartBlockIdx))
                {
                    LogError("Header(" + headeridx + ") First Block index double entry: Index: " + m_Headers[headeridx].m_StartBlockIdx + " already in headeridx: " + memNextCheck[m_Headers[headeridx].m_StartBlockIdx]);
                    bAllOk = false;
                }
                else
                {
                    memNextCheck[m_Headers[headeridx].m_StartBlockIdx] = headeridx;
                }
            }
        }

        Dictionary<int, int> memPreviousCheck = new Dictionary<int, int>(m_Blocks.Length);
        for (int blockidx = 0; blockidx < m_Blocks.Length; blockidx++)
        {
            if (m_Blocks[blockidx].m_NextBlockIdx != -1)
            {
                if (memPreviousCheck.ContainsKey(m_Blocks[blockidx].m_NextBlockIdx))
                {
                    LogError("Block(" + blockidx + ") Next Block index double entry: Index: " + m_Blocks[blockidx].m_NextBlockIdx + " already in blockidx: " + memPreviousCheck[m_Blocks[blockidx].m_NextBlockIdx]);
                    bAllOk = false;
                }
                else
                {
                    memPreviousCheck[m_Blocks[blockidx].m_NextBlockIdx] = blockidx;
                }
            }
        }

        // non referenced blocks are in the linked list of memnext but not in the memprevious list
        Dictionary<int, object> memNonMarkedUnfreeBlocks = new Dictionary<int, object>(m_Blocks.Length);

        // Blocks not marked free are candidates. Each one reached from a header is removed, and
        // whatever remains is an orphan.
        for (int blockidx = 0; blockidx < m_Blocks.Length; blockidx++)
        {
            if (!m_Blocks[blockidx].IsFree)
            {
                memNonMarkedUnfreeBlocks.Add(blockidx, null);
            }
        }

        // Iterate and remove the non marked ones
        for (int headeridx = 0; headeridx < m_Headers.Length; headeridx++)
        {
            int blockidx = m_Headers[headeridx].m_StartBlockIdx;
            while (blockidx >= 0)
            {
                memNonMarkedUnfreeBlocks.Remove(blockidx);
                blockidx = m_Blocks[blockidx].m_NextBlockIdx;
            }
        }

        //Show all still existing non marked blocks
        foreach (int key in memNonMarkedUnfreeBlocks.Keys)
        {
            LogError("BlockIdx : " + key + " seems not to be references by any header or other block");
        }

        return bAllOk;
    }

    private static void Log(string _Message)
    {
        CDralaviaDebug.Log(_Message);
    }

    /// <summary>
    /// Every error also dumps the full usage statistics. That takes the mutex again, which is
    /// allowed for the thread already holding it.
    /// </summary>
    private void LogError(string _Message)
    {
        sLogError(_Message);
        PrintUsageStatistics();
    }

    /// <summary>
    /// This is the static variant for the nested classes, which have no storage instance to print
    /// statistics from.
    /// </summary>
    private static void sLogError(string _Message)
    {
        CDralaviaDebug.LogError(_Message);
    }

    /// <summary>
    /// Lock and UnLock must be paired on the same thread, because a Mutex can only be released by
    /// its owner. While it is held, other threads block in every method that takes the mutex.
    /// </summary>
    public void Lock()
    {
        m_Mutex.WaitOne();
    }

    public void UnLock()
    {
        m_Mutex.ReleaseMutex();
    }

    /// <summary>
    /// No data checks to 0, the value a cleared header holds, so empty ids pass the load check.
    /// </summary>
    private static int ComputeChecksum(byte[] _Data)
    {
        if (_Data == null)
        {
            return 0;
        }

        return ComputeChecksum(_Data, _Data.Length);
    }

    private static int ComputeChecksum(byte[] _Data, int _CheckedSize)
    {
        if (_Data == null)
        {
            return 0;
        }

        return (int)CChecksumCalculator.Instance.ComputeChecksum(_Data, _CheckedSize);
    }

    /// <summary>
    /// One fixed-size slot in the block area: a 12-byte header (used-size word, checksum, next
    /// index) followed by the payload. The used-size word keeps the size in bits 0-27, free in bit
    /// 29 and dirty in bit 30, and it is stored on disk together with these flags.
    /// </summary>
    private class CDataBlock
    {
        int m_UsedSize;
        internal int m_Crc;
        internal int m_NextBlockIdx;
        internal byte[] m_Data;

        internal int UsedSize
        {
            get { return (m_UsedSize & 0x0FFFFFFF); }
            set 
            {
                // The free and dirty bits are kept, so the size must fit in 28 bits.
                m_UsedSize = value | (m_UsedSize & 0x60000000);
            }
        }

        internal bool IsDirty
        {
            get { return !((m_UsedSize & 0x40000000) == 0); }
            set
            {
                if(value)
                {
                    m_UsedSize = m_UsedSize | 0x40000000;
                }
                else
                {
                    m_UsedSize = m_UsedSize & (~(int)(0x40000000));
                }
            }
        }

		internal bool IsFree
        {
            get { return !((m_UsedSize & 0x20000000) == 0); }
            set
            {
                if(value)
                {
                    m_UsedSize = m_UsedSize | 0x20000000;
                }
                else
                {
                    m_UsedSize = m_UsedSize & (~(int)(0x20000000));
                }
            }
        }

        /// <summary>
        /// A new block is free and dirty, with no successor.
        /// </summary>
        internal CDataBlock()
        {
            m_NextBlockIdx = -1;
            IsFree = true;
            IsDirty = true;
        }

        internal void ToStream(Stream _Stream)
        {
            // BitConverter uses the machine's byte order, so the file layout follows it.
            _Stream.Write(BitConverter.GetBytes(m_UsedSize), 0, 4);
            _Stream.Write(BitConverter.GetBytes(m_Crc), 0, 4);
            _Stream.Write(BitConverter.GetBytes(m_NextBlockIdx), 0, 4);
            // Only the used bytes are written, and the rest of the slot keeps whatever was on
            // disk.
            if (UsedSize > 0)
            {
                _Stream.Write(m_Data, 0, UsedSize);
            }
        }

        internal static CDataBlock FromStream(Stream _Stream, int _BlockDataSize)
        {
            CDataBlock dataBlock = new CDataBlock();
            byte[] headerData = new byte[BLOCK_HEADER_SIZE];
            // A short read at the end of the stream returns a default empty block, whose zero
            // checksum matches its empty payload.
            if (_Stream.Read(headerData, 0, BLOCK_HEADER_SIZE) == BLOCK_HEADER_SIZE)
            {
                // The stored word carries the flags as saved. Save clears dirty before writing, so
                // loaded blocks start clean.
                dataBlock.m_UsedSize = BitConverter.ToInt32(headerData, 0);
                dataBlock.m_Crc = BitConverter.ToInt32(headerData, 4);
                dataBlock.m_NextBlockIdx = BitConverter.ToInt32(headerData, 8);

                // A block that is not full is expected to end its chain, so a link on it is
                // dropped.
                if (dataBlock.m_UsedSize < _BlockDataSize && dataBlock.m_NextBlockIdx != -1)
                {
                    sLogError("Block Used Size smaller than block capacity, but there is still a next block marked! m_UsedSize: " + dataBlock.m_UsedSize + " m_NextBlockIdx: " + dataBlock.m_NextBlockIdx + " m_Crc: " + dataBlock.m_Crc + " Correcting next block to -1");
                    dataBlock.m_NextBlockIdx = -1;
                }
                // The full payload capacity is allocated so later writes can refill the block in
                // place.
                dataBlock.m_Data = new byte[_BlockDataSize];
                // An oversized size is logged and the payload left unread, and Load then rejects
                // the chain.
                if (dataBlock.UsedSize > _BlockDataSize)
                {
                    sLogError("Block Used Size larger than block capacity! m_UsedSize: " + dataBlock.UsedSize);
                }
                else if (dataBlock.UsedSize > 0)
                {
                    int dataSizeRead = _Stream.Read(dataBlock.m_Data, 0, dataBlock.UsedSize);
                    if (dataSizeRead != dataBlock.UsedSize)
                    {
                        sLogError("Error creating CDataBlock");
                    }
                }
            }

            return dataBlock;
        }

        internal int CopyFromArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            if (m_Data == null)
            {
                m_Data = new byte[_BlockDataSize];
            }

            // At most one block's payload is copied, and the remainder goes to the following
            // blocks.
            int copySize = Math.Min(_Data.Length - _Offset, _BlockDataSize);
            UsedSize = copySize;

            Buffer.BlockCopy(_Data, _Offset, m_Data, 0, copySize);
            int lastChecksum = m_Crc;
            m_Crc = ComputeChecksum(m_Data, UsedSize);
            if (lastChecksum != m_Crc)
            {
                IsDirty = true;
            }
            _Offset += copySize;

            return _Offset;
        }

        internal int CopyToArray(byte[] _Data, int _Offset, int _BlockDataSize)
        {
            // The copy is bounded by the room left in the target, the block capacity and the
            // stored size. A size of zero copies nothing.
            int copySize = Math.Min(Math.Min(_Data.Length - _Offset, _BlockDataSize), UsedSize);

            if (copySize == 0)
            {
                return _Offset;
            }

            Buffer.BlockCopy(m_Data, 0, _Data, _Offset, copySize);
            _Offset += copySize;

            return _Offset;
        }

        /// <summary>
        /// This returns the block to the free pool and marks it dirty. The payload is zeroed and
        /// the buffer kept.
        /// </summary>
        internal void Clear()
        {
            m_NextBlockIdx = -1;
            UsedSize = 0;
            IsFree = true;
            IsDirty = true;
            m_Crc = 0;
            if (m_Data != null)
            {
                for (int i = 0; i < m_Data.Length; i++)
                {
                    m_Data[i] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Per-id entry of the 16-byte header table: size word (dirty in bit 30), start block, version
    /// and checksum, in that order.
    /// </summary>
    private class CDataHeader
    {
        public int m_StartBlockIdx;
        public int m_Version;
        public int m_Crc;

        int m_DataSize;

        internal int DataSize
        {
            get { return (m_DataSize & (~(int)(0x40000000))); }
            set
            {
                // Only the dirty bit is preserved, so a size of 2^30 or more would collide with
                // it.
                m_DataSize = value | (m_DataSize & 0x40000000);
            }
        }

        internal bool IsDirty
        {
            get { return !((m_DataSize & 0x40000000) == 0); }
            set
            {
                if (value)
                {
                    m_DataSize = m_DataSize | 0x40000000;
                }
                else
                {
                    m_DataSize = m_DataSize & (~(int)(0x40000000));
                }
            }
        }

        internal CDataHeader()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
        }

        internal void ToStream(Stream _Stream)
        {
            _Stream.Write(BitConverter.GetBytes(m_DataSize), 0, 4);
            _Stream.Write(BitConverter.GetBytes(m_StartBlockIdx), 0, 4);
            _Stream.Write(BitConverter.GetBytes(m_Version), 0, 4);
            _Stream.Write(BitConverter.GetBytes(m_Crc), 0, 4);
        }

        internal static CDataHeader FromStream(Stream _Stream)
        {
            CDataHeader dataHeader = new CDataHeader();
            byte[] headerData = new byte[HEADER_SIZE];

            if (_Stream.Read(headerData, 0, HEADER_SIZE) == HEADER_SIZE)
            {
                dataHeader.m_DataSize = BitConverter.ToInt32(headerData, 0);
                dataHeader.m_StartBlockIdx = BitConverter.ToInt32(headerData, 4);
                dataHeader.m_Version = BitConverter.ToInt32(headerData, 8);
                // Offset 12 is the fourth 4-byte field, the checksum.
                dataHeader.m_Crc = BitConverter.ToInt32(headerData, BLOCK_HEADER_SIZE);
            }

            return dataHeader;
        }

        internal void Clear()
        {
            m_StartBlockIdx = -1;
            m_DataSize = 0;
            IsDirty = true;
            m_Crc = 0;
        }
    }
}
