/*
 * Upgrades stored data blocks to their current version. It finds every type in this assembly
 * marked with BlockConverterAttribute, runs that type as an IBlockConverter on the attribute's
 * block, and writes the result back with the current version, which also flushes the file.
 */
using System;

/// <summary>
/// Brings the stored blocks to their current version with the [BlockConverter] classes.
/// </summary>
public class BlockConverter : CSingleton<BlockConverter>
{
	public static BlockConverter Instance
	{
		get { return GetInstance(); }
	}

	public void Load()
	{
		foreach (Type type in typeof(BlockConverter).Assembly.GetTypes())
		{
			BlockConverterAttribute attribute = (BlockConverterAttribute)Attribute.GetCustomAttribute(type, typeof(BlockConverterAttribute));
			if (attribute == null)
			{
				continue;
			}

			byte blockId = (byte)attribute.BlockID;
			int version = CCCLocalDataStorage.Instance.GetDataBlockVersion(blockId);
			int currentVersion = CCCLocalDataStorage.GetCurrentVersion(blockId);
			byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(blockId, false);
			// A block that is empty or not older is skipped. For example, stored version 1 with
			// current version 2 is converted, and a second converter for the same block then sees
			// version 2 and is skipped.
			if (data == null || version >= currentVersion)
			{
				continue;
			}

			IBlockConverter converter = (IBlockConverter)Activator.CreateInstance(type);
			data = converter.ConvertBytes(data, version, currentVersion);
			CDralaviaDebug.Log("Block " + blockId + " converted from version " + version + " to " + currentVersion, CDralaviaLogType.LocalDataStorage);
			CCCLocalDataStorage.Instance.WriteDataBlock(blockId, data, data.Length, currentVersion);
		}
	}
}
