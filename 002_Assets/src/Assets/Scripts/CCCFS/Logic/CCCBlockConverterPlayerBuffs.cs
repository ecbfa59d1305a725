/*
 * Registers the player buffs block converter, which passes input bytes through unchanged for every
 * version pair.
 */
using UnityEngine;

#region converter_player_buffs
[BlockConverter(CCCLocalDataStorage.APFLAG_PLAYER_BUFFS)]
class CCCBlockConverterPlayerBuffs : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_player_buffs
