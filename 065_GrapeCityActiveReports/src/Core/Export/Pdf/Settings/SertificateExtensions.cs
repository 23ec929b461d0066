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
				// Machine store first; PersistKeySet keeps the imported private key on disk after
				// disposal, and Exportable lets it be exported again.
				return new X509Certificate2(rawData, password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				// Without MachineKeySet the key goes to the user store, used when the
				// machine-store import throws.
				return new X509Certificate2(rawData, password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
			}
		}
	}
}
