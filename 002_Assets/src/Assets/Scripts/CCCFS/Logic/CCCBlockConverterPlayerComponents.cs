/*
 * Registers the player components block converter, which returns the bytes as given for any source
 * or target version.
 */
using UnityEngine;

#region converter_player_components
[BlockConverter(CCCLocalDataStorage.APFLAG_PLAYER_COMPONENTS)]
class CCCBlockConverterPlayerComponents : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_player_components
