/*
 * Registers the info block converter, which returns the input bytes unchanged for every version
 * pair.
 */
using UnityEngine;

#region converter_info
[BlockConverter(CCCLocalDataStorage.APFLAG_INFO)]
class CCCBlockConverterInfo : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_info
