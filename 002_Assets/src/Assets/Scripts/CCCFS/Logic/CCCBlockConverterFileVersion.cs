/*
 * Registers the file version block converter, which returns its input bytes as they are for any
 * version pair.
 */
using UnityEngine;

#region converter_file_version
[BlockConverter(CCCLocalDataStorage.APFLAG_FILE_VERSION)]
class CCCBlockConverterFileVersion : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_file_version
