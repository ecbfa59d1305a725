/*
 * Registers the payment data block converter, which hands the bytes back unchanged whatever the
 * versions.
 */
using UnityEngine;

#region converter_payment_data
[BlockConverter(CCCLocalDataStorage.APFLAG_PAYMENT_DATA)]
class CCCBlockConverterPaymentData : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_payment_data
