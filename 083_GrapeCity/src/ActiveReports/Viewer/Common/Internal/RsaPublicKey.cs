/*
 * A plain struct holding RSA modulus and exponent bytes; copying the struct copies only the array
 * references.
 */
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal struct RsaPublicKey
	{
		public byte[] Modulus;
		public byte[] Exponent;
	}
}
