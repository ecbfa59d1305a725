/*
 * Upgrades the player info block from version 1 to 2 by appending a zero long and a zero float,
 * both big-endian, after the old bytes. Any other version pair, and null or empty input, is
 * returned unchanged.
 */
using UnityEngine;
using System;

#region converter_player_info
[BlockConverter(CCCLocalDataStorage.APFLAG_PLAYER_INFO)]
class CCCBlockConverterPlayerInfo : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        byte[] dstBytes = _Bytes;

        if (_SrcVersion == 1 &&
            _DstVersion == 2 &&
            _Bytes != null &&
            _Bytes.Length > 0)
        {
            CDralaviaDebug.LogWarning("Converted PLAYER_INFO to Version 2");
            // 8 + 4 = 12 extra bytes. A 100-byte block becomes 112 bytes, with the long at offset
            // 100 and the float at offset 108.
            int addSize = sizeof(long) + sizeof(float);
            dstBytes = new byte[_Bytes.Length+addSize];
            _Bytes.CopyTo(dstBytes, 0);
            CUtils.ToBigEndianArray(0L).CopyTo(dstBytes, _Bytes.Length);
            CUtils.ToBigEndianArray(0.0f).CopyTo(dstBytes, _Bytes.Length + sizeof(long));
        }

        return dstBytes;
    }
}
#endregion // converter_player_info
