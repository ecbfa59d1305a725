using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

/// <summary>
/// Holds only static helpers; no instance state is kept.
/// </summary>
public class CRsaHelper
{
    public CRsaHelper()
    {
    } // CRsaHelper Constructor

    /// <summary>
    /// Encrypt given bytes with rsa using the given public key
    /// </summary>
    /// <param name="_BytesToEncrypt">Bytes to encode</param>
    /// <param name="_PublicKey">Base64 encoded public key</param>
    /// <returns>Encrypted bytes</returns>
    public static byte[] RsaEncryptWithPublic(byte[] _BytesToEncrypt, string _PublicKey)
    {
        return RsaEncryptWithPublic(_BytesToEncrypt, 0, _BytesToEncrypt.Length, _PublicKey);
    }

    /// <summary>
    /// Encrypt given bytes with rsa using the given public key
    /// </summary>
    /// <param name="_BytesToEncrypt">Bytes to encode</param>
    /// <param name="_Offset">Offset in bytes from where to read the data</param>
    /// <param name="_Length">length of data to encode</param>
    /// <param name="publicKey">Base64 encoded public key</param>
    /// <returns>Encrypted bytes</returns>
    public static byte[] RsaEncryptWithPublic(byte[] _BytesToEncrypt, int _Offset, int _Length, string publicKey)
    {
        // The Base64 text must decode to a DER public key that PublicKeyFactory accepts, and it
        // must be an RSA key or the cast in GetPublicKey throws InvalidCastException.
        RsaKeyParameters key = GetPublicKey(publicKey);

        // PKCS#1 v1.5 padding takes 11 bytes of each block, so with a 2048-bit key at most 256 -
        // 11 = 245 bytes fit. ProcessBlock encrypts one block only; longer input throws instead of
        // being split.
        Pkcs1Encoding cipher = new Pkcs1Encoding(new RsaEngine());
        cipher.Init(true, key);

        byte[] outBytes = cipher.ProcessBlock(_BytesToEncrypt, _Offset, _Length);

        return outBytes;
    } // RsaEncryptWithPublic

    /// <summary>
    /// Decrypts given bytes with rsa using key
    /// </summary>
    /// <param name="_BytesToDecrypt">Bytes to decode</param>
    /// <param name="privateKey">Base64 encoded private key</param>
    /// <returns>Decrypted bytes</returns>
    public static byte[] RsaDecrypt(byte[] _BytesToDecrypt, string privateKey)
    {
        // The Base64 text must decode to a DER private key that PrivateKeyFactory accepts. Keys
        // without CRT parameters fail the cast in GetPrivateKey.
        RsaPrivateCrtKeyParameters key = GetPrivateKey(privateKey);

        Pkcs1Encoding cipher = new Pkcs1Encoding(new RsaEngine());
        cipher.Init(false, key);

        // Input must be exactly one RSA block. Wrong length or bad padding throws
        // InvalidCipherTextException.
        byte[] decoded = cipher.ProcessBlock(_BytesToDecrypt, 0, _BytesToDecrypt.Length);

        return decoded;
    }

    /// <summary>
    /// Decrypts given base64 string with rsa using key
    /// </summary>
    /// <param name="base64Input">Base64 encoded bytes to decode</param>
    /// <param name="privateKey">Base64 encoded private key</param>
    /// <returns>Decrypted UTF8 string</returns>
    public static string RsaDecrypt(string base64Input, string privateKey)
    {
        byte[] bytes = DralaviaConvert.FromBase64String(base64Input);
        // The plaintext is decoded as UTF-8, so the sender must encode the text as UTF-8.
        string result = System.Text.Encoding.UTF8.GetString(RsaDecrypt(bytes, privateKey));
        return result;
    }

    public static RsaKeyParameters GetPublicKey(string _PubKeyString)
    {
        return (RsaKeyParameters)PublicKeyFactory.CreateKey(DralaviaConvert.FromBase64String(_PubKeyString));
    } // GetPublicKey

    public static RsaPrivateCrtKeyParameters GetPrivateKey(string _PrivKeyString)
    {
        return (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(DralaviaConvert.FromBase64String(_PrivKeyString));
    } // GetPrivateKey
} // CRsaHelper
