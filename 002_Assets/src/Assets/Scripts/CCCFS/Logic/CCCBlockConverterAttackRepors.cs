/*
 * Registers the attack reports block converter, which returns the stored bytes unchanged for every
 * version pair.
 */
using UnityEngine;

#region converter_attackreports
[BlockConverter(CCCLocalDataStorage.APFLAG_ATTACKREPORTS)]
class CCCBlockConverterAttackReports : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_attackreports
