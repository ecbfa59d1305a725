/*
 * Registers the sound manager data block converter, which returns the input bytes unchanged for
 * every version pair.
 */
using UnityEngine;

#region converter_soundmanager_data
[BlockConverter(CCCLocalDataStorage.APFLAG_SOUNDMANAGER_DATA)]
class CCCBlockConverterSoundmanagerData : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_soundmanager_data
