/*
 * Registers the KPI data block converter, which passes the stored bytes through unchanged for any
 * versions.
 */
using UnityEngine;

#region converter_kpi_data
[BlockConverter(CCCLocalDataStorage.APFLAG_KPIDATA)]
class CCCBlockConverterKpiData : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_kpi_data
