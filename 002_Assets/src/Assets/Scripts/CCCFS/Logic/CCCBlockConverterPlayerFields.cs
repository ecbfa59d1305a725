/*
 * Registers the player fields block converter, which leaves the stored bytes untouched for every
 * source and target version.
 */
using UnityEngine;

#region converter_player_fields
[BlockConverter(CCCLocalDataStorage.APFLAG_PLAYER_FIELDS)]
class CCCBlockConverterPlayerFields : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_player_fields
