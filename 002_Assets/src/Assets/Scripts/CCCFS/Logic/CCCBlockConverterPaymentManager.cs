/*
 * Registers the payment manager block converter, which returns the stored bytes unchanged for any
 * source and target version.
 */
using UnityEngine;

#region converter_paymentmanager
[BlockConverter(CCCLocalDataStorage.APFLAG_PAYMENTMANAGER)]
class CCCBlockConverterPaymentManager : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes; // dont convert this
    }
}
#endregion // converter_paymentmanager
