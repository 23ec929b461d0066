/*
 * RSA exponent and modulus as raw byte arrays; copying the struct shares both arrays.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal struct RsaKeyParameters
    {
        public byte[] Exponent;

        public byte[] Modulus;
    }
}
