/*
 * Registers the last game name block converter, which returns the input bytes untouched for every
 * source and target version.
 */
using UnityEngine;

#region converter_last_game_name
[BlockConverter(CCCLocalDataStorage.APFLAG_LAST_GAME_NAME)]
class CCCBlockConverterLastGameName : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_last_game_name
