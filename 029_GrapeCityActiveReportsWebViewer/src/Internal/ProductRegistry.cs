using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Process-wide list of installed products, merged from the local and global storage roots.
	/// </summary>
	internal static class ProductRegistry
	{
		private static InstanceInfo instanceData;

		public static List<InstalledProduct> Products { get; private set; }

		static ProductRegistry()
		{
			Products = new List<InstalledProduct>();
		}

		public static void ReloadProducts()
		{
			// Folder names are merged case-insensitively, so a product present in both roots loads
			// once. Products that fail to load are left out.
			Products = new List<InstalledProduct>();
			HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string path = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.ProductsFolder);
			if (Directory.Exists(path))
			{
				string[] directories = Directory.GetDirectories(path);
				foreach (string path2 in directories)
				{
					hashSet.Add(Path.GetFileName(path2));
				}
			}
			string text = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.ProductsFolder);
			if (text != path && Directory.Exists(text))
			{
				string[] directories = Directory.GetDirectories(text);
				foreach (string path3 in directories)
				{
					hashSet.Add(Path.GetFileName(path3));
				}
			}
			InstanceInfo data = CreateInstanceData();
			foreach (string item in hashSet)
			{
				InstalledProduct product = LoadProductCore(item, data);
				if (product != null)
				{
					Products.Add(product);
				}
			}
			// Ordinal sort by the upper-cased code keeps the order stable.
			Products.Sort((a, b) => string.CompareOrdinal(a.Code, b.Code));
		}

		public static InstalledProduct LoadProduct(string folder)
		{
			string code = Path.GetFileName(folder);
			InstanceInfo data = CreateInstanceData();
			return LoadProductCore(code, data);
		}

		/// <summary>
		/// Cached after the first call, so changes to the instance file are not picked up until
		/// restart. An unreadable ID becomes Guid.Empty.
		/// </summary>
		public static InstanceInfo CreateInstanceData()
		{
			if (instanceData != null)
			{
				return instanceData;
			}
			Guid.TryParseExact(LicenseStorage.ReadFile(LicenseStorage.ConfigFolder, LicenseStorage.InstanceFile), "N", out Guid result);
			instanceData = new InstanceInfo(Environment.MachineName, result, Environment.UserName, Environment.UserDomainName, Environment.OSVersion.ToString(), "");
			return instanceData;
		}

		private static InstalledProduct LoadProductCore(string code, InstanceInfo data)
		{
			try
			{
				InstalledProduct product = new InstalledProduct(code);
				ReadProductInfo(product);
				ReadProductData(product);
				ReadLicenses(product, data);
				return product;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return null;
			}
		}

		private static void ReadProductInfo(InstalledProduct product)
		{
			string text = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductInfoFile);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			try
			{
				// Info is filled only when the file's Code matches the folder code. Any parse
				// error leaves the defaults in place.
				XElement xElement = XDocument.Parse(text).Element("Product");
				if (xElement == null)
				{
					return;
				}
				string text2 = (xElement.Attribute("Code")?.Value ?? string.Empty).Trim();
				string text3 = (xElement.Attribute("Name")?.Value ?? string.Empty).Trim();
				string text4 = (xElement.Attribute("Guid")?.Value ?? string.Empty).Trim();
				if (string.Compare(text2, product.Code, StringComparison.OrdinalIgnoreCase) == 0)
				{
					product.Info.Code = text2;
					product.Info.Name = text3;
					product.Info.Guid = Guid.Parse(text4);
				}
			}
			catch
			{
			}
		}

		private static void ReadProductData(InstalledProduct product)
		{
			string text = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductDataFile);
			if (!string.IsNullOrEmpty(text))
			{
				product.Data.NativeData = text;
			}
		}

		/// <summary>
		/// License file names are merged from both roots, but duplicates are only removed on an
		/// exact, case-sensitive match. Licenses that are invalid or belong to another instance are
		/// still listed, with no data; files that throw are dropped.
		/// </summary>
		private static void ReadLicenses(InstalledProduct product, InstanceInfo data)
		{
			HashSet<string> hashSet = new HashSet<string>();
			string path = Path.Combine(LicenseStorage.RootPathLocal, product.Folder);
			if (Directory.Exists(path))
			{
				string[] files = Directory.GetFiles(path, "*" + LicenseStorage.LicenseDataFileSuffix);
				if (files != null && files.Length != 0)
				{
					string[] array = files;
					foreach (string path2 in array)
					{
						string item = Path.GetFileNameWithoutExtension(path2);
						hashSet.Add(item);
					}
				}
			}
			string text = Path.Combine(LicenseStorage.RootPathGlobal, product.Folder);
			if (text != path && Directory.Exists(text))
			{
				string[] files = Directory.GetFiles(text, "*" + LicenseStorage.LicenseDataFileSuffix);
				if (files != null && files.Length != 0)
				{
					string[] array = files;
					foreach (string path3 in array)
					{
						string item2 = Path.GetFileNameWithoutExtension(path3);
						hashSet.Add(item2);
					}
				}
			}
			foreach (string item3 in hashSet)
			{
				try
				{
					string in2 = LicenseStorage.ReadFile(product.Folder, item3 + LicenseStorage.LicenseDataFileSuffix);
					LicenseData license = LicenseUnpacker.Unpack(in2, data.InstanceID, data.InstanceName, product.Code);
					if (license == null || !IsLicenseValid(item3, data, license))
					{
						product.Licenses.Add(new FileLicense(product, item3, null, null));
					}
					else
					{
						product.Licenses.Add(new FileLicense(product, item3, license, in2));
					}
				}
				catch
				{
				}
			}
			product.Licenses.Sort(LicenseInfo.Compare);
		}

		/// <summary>
		/// The file name must equal the formatted base key, or the masked key, with '*' replaced by
		/// '0'.
		/// </summary>
		private static bool IsLicenseValid(string key, InstanceInfo data, LicenseData license)
		{
			string text = LicenseInfo.GetBaseKey(license);
			if (string.IsNullOrEmpty(text))
			{
				text = license.MaskedSerialKey;
			}
			SerialKeys.TryFormatSerialKey(ref text, false, true, "");
			text = text.Replace('*', '0');
			if (string.Compare(key, text, StringComparison.OrdinalIgnoreCase) != 0)
			{
				return false;
			}
			if (!MatchesInstance(data, license))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A license matches this machine's ID and name, or the built-in instance. With the
		/// built-in instance it matches only when instance checks are skipped, or when its name is
		/// "*" followed by this machine's token.
		/// </summary>
		private static bool MatchesInstance(InstanceInfo data, LicenseData license)
		{
			if (license.InstanceId == data.InstanceID && string.Compare(license.InstanceName, data.InstanceName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			if (license.InstanceId == LicenseUnpacker.BuiltInInstanceData.InstanceID)
			{
				if (string.Compare(license.InstanceName, LicenseUnpacker.BuiltInInstanceData.InstanceName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return license.ActivationParameters.SkipInstanceCheck;
				}
				if (string.Compare(license.InstanceName, $"*{InstanceTokens.GetInstanceToken(data)}", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rewrites the info file and keeps earlier install dates by reloading the data file before
		/// adding new entries.
		/// </summary>
		public static void InitProduct(InstalledProduct product, LicenseData lic)
		{
			LicenseStorage.WriteFile(product.Folder, LicenseStorage.ProductInfoFile, $"<?xml version=\"1.0\" encoding=\"utf-8\"?><Product Name=\"{product.Info.Name}\" Code=\"{product.Info.Code}\" Guid=\"{product.Info.Guid:N}\" />");
			if (LicenseStorage.HasFile(product.Folder, LicenseStorage.ProductDataFile))
			{
				product.Data.NativeData = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductDataFile);
			}
			product.Data.InstallProduct();
			if (lic != null)
			{
				product.Data.InstallLicense(lic.ActivationCode);
			}
			LicenseStorage.WriteFile(product.Folder, LicenseStorage.ProductDataFile, product.Data.NativeData ?? "");
		}
	}
}
