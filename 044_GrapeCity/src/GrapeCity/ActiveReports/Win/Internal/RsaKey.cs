/*
 * Holds an RSA public key as raw exponent and modulus byte arrays.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
    internal struct RsaKey
    {
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.rsaparameters.aspx
        public byte[] Exponent;
        public byte[] Modulus;
    }
}
