/*
 * Holds an RSA public key as raw exponent and modulus bytes.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal struct RsaPublicKey
	{
		public byte[] Exponent;
		public byte[] Modulus;
	}
}
