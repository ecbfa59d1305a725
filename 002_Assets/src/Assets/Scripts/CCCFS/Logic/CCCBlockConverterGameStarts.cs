/*
 * Registers the game starts block converter, which passes input bytes through unchanged for all
 * versions.
 */
using UnityEngine;

#region converter_game_starts
[BlockConverter(CCCLocalDataStorage.APFLAG_GAME_STARTS)]
class CCCBlockConverterGameStarts : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_game_starts
