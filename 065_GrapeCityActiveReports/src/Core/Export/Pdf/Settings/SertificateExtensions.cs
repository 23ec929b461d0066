using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	public static class SertificateExtensions
	{
		public static X509Certificate2 GetCertificate(this System.Collections.Specialized.NameValueCollection settings)
		{
			// Null or empty file name means no signing certificate.
			if (string.IsNullOrEmpty(settings["CertificateFileName"]))
				return null;

			var rawData = File.ReadAllBytes(settings["CertificateFileName"]);
			var password = settings["CertificatePassword"];

			try
			{
				// Machine store first; the imported private key is removed when the certificate
				// is disposed, and Exportable lets it be exported again.
				return new X509Certificate2(rawData, password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				// Without MachineKeySet the key goes to the user store, used when the
				// machine-store import throws.
				return new X509Certificate2(rawData, password, X509KeyStorageFlags.Exportable);
			}
		}
	}
}
