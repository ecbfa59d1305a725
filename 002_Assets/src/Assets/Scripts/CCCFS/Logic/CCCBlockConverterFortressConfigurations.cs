/*
 * Registers the fortress configurations block converter, which returns the stored bytes unchanged
 * for every source and target version.
 */
using UnityEngine;

#region converter_fortress_configurations
[BlockConverter(CCCLocalDataStorage.APFLAG_FORTRESS_CONFIGURATIONS)]
class CCCBlockConverterFortressConfigurations : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_fortress_configurations
