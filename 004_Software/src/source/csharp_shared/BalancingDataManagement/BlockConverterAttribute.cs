/*
 * Tags a class, at most once, with a block ID that is set in the constructor and read back through
 * BlockID.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class BlockConverterAttribute : Attribute
{
	public BlockConverterAttribute(CCCLocalDataStorageBlocks _BlockID)
	{
		m_BlockID = _BlockID;
	}

	public CCCLocalDataStorageBlocks BlockID
	{
		get { return m_BlockID; }
	}

	private CCCLocalDataStorageBlocks m_BlockID;
}
