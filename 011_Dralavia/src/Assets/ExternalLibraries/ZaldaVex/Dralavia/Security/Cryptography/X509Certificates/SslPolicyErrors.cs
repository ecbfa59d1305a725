/*
 * Defines SSL policy errors as an empty class with no flags or values.
 */
namespace Dralavia.Security.Cryptography.X509Certificates
{
    public class SslPolicyErrors
    {
    }
}
