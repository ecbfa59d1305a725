/*
 * Models a certificate whose key accessors return an empty string and a zero-length array rather
 * than null.
 */
namespace Dralavia.Security.Cryptography.X509Certificates
{
    public class X509Certificate
    {
        public string GetPublicKeyString()
        {
            return string.Empty;
        }

        public byte[] GetPublicKey()
        {
            return new byte[0];
        }
    }
}
