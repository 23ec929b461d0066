namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// A struct copy shares both byte arrays; it does not duplicate them.
	/// </summary>
	internal struct RsaPublicKey
	{
		public byte[] Exponent;
		public byte[] Modulus;
	}
}
