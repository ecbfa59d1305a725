/*
 * Provides an SSL stream whose members keep no state. The constructor ignores its stream, flag and
 * callback. Read reports zero bytes, and Write and AuthenticateAsClient return without effect.
 */
using System.IO;
using Dralavia.Security.Cryptography.X509Certificates;

namespace Dralavia.Net.Security
{
    public class SslStream 
    {
        public SslStream(Stream _Stream, bool _Bool, RemoteCertificateValidationCallback _Callback)
        {
            
        }

        public int Read(byte[] _Buffer, int _Offset, int _Length)
        {
            return 0;
        }

        public void Write(byte[] _Buffer, int _Offset, int _Length)
        {
            
        }

        public void AuthenticateAsClient(string _Server)
        {
            
        }
    }
}
