using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The local savegame: the data blocks of CCCLocalDataStorageBlocks, each with its version, kept in one CDataStorage file.
/// </summary>
public class CCCLocalDataStorage : CSingleton<CCCLocalDataStorage>
{
	public const CCCLocalDataStorageBlocks APFLAG_FILE_VERSION = CCCLocalDataStorageBlocks.FILE_VERSION;
	public const CCCLocalDataStorageBlocks APFLAG_INFO = CCCLocalDataStorageBlocks.INFO;
	public const CCCLocalDataStorageBlocks APFLAG_PLAYER_INFO = CCCLocalDataStorageBlocks.PLAYER_INFO;
	public const CCCLocalDataStorageBlocks APFLAG_LAST_GAME_NAME = CCCLocalDataStorageBlocks.LAST_GAME_NAME;
	public const CCCLocalDataStorageBlocks APFLAG_ID_COUNTER = CCCLocalDataStorageBlocks.ID_COUNTER;
	public const CCCLocalDataStorageBlocks APFLAG_PLAYER_COMPONENTS = CCCLocalDataStorageBlocks.PLAYER_COMPONENTS;
	public const CCCLocalDataStorageBlocks APFLAG_FORTRESS_CONFIGURATIONS = CCCLocalDataStorageBlocks.FORTRESS_CONFIGURATIONS;
	public const CCCLocalDataStorageBlocks APFLAG_FIGHTS = CCCLocalDataStorageBlocks.FIGHTS;
	public const CCCLocalDataStorageBlocks APFLAG_PLAYER_FIELDS = CCCLocalDataStorageBlocks.PLAYER_FIELDS;
	public const CCCLocalDataStorageBlocks APFLAG_SOUNDMANAGER_DATA = CCCLocalDataStorageBlocks.SOUNDMANAGER_DATA;
	public const CCCLocalDataStorageBlocks APFLAG_PLAYER_BUFFS = CCCLocalDataStorageBlocks.PLAYER_BUFFS;
	public const CCCLocalDataStorageBlocks APFLAG_GAME_STARTS = CCCLocalDataStorageBlocks.GAME_STARTS;
	public const CCCLocalDataStorageBlocks APFLAG_KPIDATA = CCCLocalDataStorageBlocks.KPI_DATA;
	public const CCCLocalDataStorageBlocks APFLAG_ATTACKREPORTS = CCCLocalDataStorageBlocks.ATTACK_REPORTS;
	public const CCCLocalDataStorageBlocks APFLAG_PAYMENTMANAGER = CCCLocalDataStorageBlocks.PAYMENT_MANAGER;
	public const CCCLocalDataStorageBlocks APFLAG_PAYMENT_DATA = CCCLocalDataStorageBlocks.PAYMENT_DATA;
	// the editor's block has no name in CCCLocalDataStorageBlocks: the first id after its blocks
	public const CCCLocalDataStorageBlocks APFLAG_EDITOR_LAST_VISITED_INFO = (CCCLocalDataStorageBlocks)19;

	// current version of each block, by block id (player info 2: CCCBlockConverterPlayerInfo, achievements 3, tutorial 2)
	private static readonly int[] s_CurrentVersions = { 1, 1, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 2, 1, 1, 1, 1, 1, 1 };

	private CDataStorage m_Storage;

	public static CCCLocalDataStorage Instance
	{
		get { return GetInstance(); }
	}

	/// <summary>
	/// All blocks of the file were read without a checksum error.
	/// </summary>
	public bool SavegameOk { get; set; }

	private static string FilePath
	{
		get { return Application.persistentDataPath + "/localdata.bin"; }
	}

	private CDataStorage Storage
	{
		get
		{
			if (m_Storage == null)
			{
				Load();
			}
			return m_Storage;
		}
	}

	public static int GetCurrentVersion(byte _BlockId)
	{
		return _BlockId < s_CurrentVersions.Length ? s_CurrentVersions[_BlockId] : 1;
	}

	public void Load()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		m_Storage = new CDataStorage();
		bool[] loaded = m_Storage.Load(FilePath);
		SavegameOk = loaded != null && Array.IndexOf(loaded, false) < 0;
		if (loaded == null)
		{
			m_Storage.Load(new MemoryStream());
		}
		// older blocks are brought to their current version before anything reads them
		BlockConverter.Instance.Load();
	}

	public void Reload()
	{
		Load();
	}

	public void Close()
	{
		Flush();
		m_Storage = null;
	}

	public void Flush()
	{
		if (m_Storage != null)
		{
			m_Storage.Save(FilePath);
		}
	}

	/// <summary>
	/// Replaces the whole file (an empty array wipes the savegame) and reads it again.
	/// </summary>
	public void OverwriteCompleteData(byte[] _Data)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(FilePath, _Data);
		Load();
	}

	/// <summary>
	/// The block's data, or null when it is empty or (with _CheckVersion) not of the current version.
	/// </summary>
	public byte[] GetDataBlock(byte _BlockId, bool _CheckVersion)
	{
		if (Storage.GetDataBlockSize(_BlockId) == 0)
		{
			return null;
		}
		return Storage.ReadDataBlock(_BlockId, null, _CheckVersion ? GetCurrentVersion(_BlockId) : -1);
	}

	public byte[] GetDataBlock(byte _BlockId)
	{
		return GetDataBlock(_BlockId, true);
	}

	public byte[] GetDataBlock(CCCLocalDataStorageBlocks _Block)
	{
		return GetDataBlock((byte)_Block, true);
	}

	public int GetDataBlockVersion(byte _BlockId)
	{
		return Storage.GetDataBlockVersion(_BlockId);
	}

	/// <summary>
	/// Stores the block in memory with its current version; Flush writes it to the file.
	/// </summary>
	public void QueueWriteDataBlock(byte _BlockId, byte[] _Data, int _Size)
	{
		QueueWriteDataBlock(_BlockId, _Data, _Size, GetCurrentVersion(_BlockId));
	}

	private void QueueWriteDataBlock(byte _BlockId, byte[] _Data, int _Size, int _Version)
	{
		byte[] data = _Data;
		if (_Size != _Data.Length)
		{
			data = new byte[_Size];
			Buffer.BlockCopy(_Data, 0, data, 0, _Size);
		}
		Storage.WriteDataBlock(_BlockId, data, _Version);
	}

	public void WriteDataBlock(byte _BlockId, byte[] _Data, int _Size, int _Version)
	{
		QueueWriteDataBlock(_BlockId, _Data, _Size, _Version);
		Flush();
	}

	public void WriteDataBlock(byte _BlockId, byte[] _Data, int _Size)
	{
		WriteDataBlock(_BlockId, _Data, _Size, GetCurrentVersion(_BlockId));
	}

	public void WriteDataBlock(CCCLocalDataStorageBlocks _Block, byte[] _Data, int _Size)
	{
		WriteDataBlock((byte)_Block, _Data, _Size);
	}
}
