using System;
using System.Security.Cryptography;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
	/// <summary>
	/// Loads an RSA key from its XML form (&lt;RSAKeyValue&gt;) where the provider's own FromXmlString is not supported
	/// (ReportSnapshot signs and checks snapshots with it). Written from its caller.
	/// </summary>
	internal static class RsaKeyExtensions
	{
		public static void FromXmlStringFallback(RSA rsa, string xmlString)
		{
			var document = new XmlDocument();
			document.LoadXml(xmlString);
			var root = document.DocumentElement;
			if (root == null || root.Name != "RSAKeyValue")
				throw new CryptographicException("Invalid XML RSA key.");
			byte[] Read(string name)
			{
				var node = root[name];
				return node == null || string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
			}
			rsa.ImportParameters(new RSAParameters
			{
				Modulus = Read("Modulus"),
				Exponent = Read("Exponent"),
				P = Read("P"),
				Q = Read("Q"),
				DP = Read("DP"),
				DQ = Read("DQ"),
				InverseQ = Read("InverseQ"),
				D = Read("D")
			});
		}
	}
}
