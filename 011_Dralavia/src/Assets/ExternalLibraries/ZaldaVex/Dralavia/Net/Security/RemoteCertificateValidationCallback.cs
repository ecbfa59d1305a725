/*
 * Declares a certificate check callback that receives the sender, certificate, chain and policy
 * errors and returns a bool.
 */
using Dralavia.Security.Cryptography.X509Certificates;

namespace Dralavia.Net.Security
{
    public delegate bool RemoteCertificateValidationCallback(
        object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors);
}
