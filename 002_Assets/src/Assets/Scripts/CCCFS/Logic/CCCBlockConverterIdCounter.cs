/*
 * Registers the id counter block converter, which leaves the bytes unchanged whatever versions are
 * requested.
 */
using UnityEngine;

#region converter_id_counter
[BlockConverter(CCCLocalDataStorage.APFLAG_ID_COUNTER)]
class CCCBlockConverterIdCounter : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_id_counter
