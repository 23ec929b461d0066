using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Holds one product folder's info, install dates and licenses. Code is stored upper-cased,
	/// while Folder keeps the original casing.
	/// </summary>
	internal sealed class InstalledProduct
	{
		private string folder;

		private string code;

		private ProductInfo info;

		private InstallDateStore data;

		private List<LicenseInfo> licenses;

		public string Code => code;

		public string Folder => folder;

		public ProductInfo Info
		{
			get
			{
				return info;
			}
			private set
			{
				info = value;
			}
		}

		public InstallDateStore Data
		{
			get
			{
				return data;
			}
			private set
			{
				data = value;
			}
		}

		public List<LicenseInfo> Licenses
		{
			get
			{
				return licenses;
			}
			private set
			{
				licenses = value;
			}
		}

		public string Name => Info?.Name ?? string.Empty;

		public InstalledProduct(string code)
		{
			this.code = code.ToUpperInvariant();
			// Folder is relative to ProductsFolder; the storage layer resolves it against its root
			// paths.
			folder = Path.Combine(LicenseStorage.ProductsFolder, code);
			Info = new ProductInfo();
			Data = new InstallDateStore();
			Licenses = new List<LicenseInfo>();
		}
	}
}
