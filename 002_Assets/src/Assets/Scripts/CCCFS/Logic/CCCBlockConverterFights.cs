/*
 * Registers the fights block converter, which hands back the input bytes untouched whatever the
 * versions.
 */
using UnityEngine;

#region converter_fights
[BlockConverter(CCCLocalDataStorage.APFLAG_FIGHTS)]
class CCCBlockConverterFights : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_fights
