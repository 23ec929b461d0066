/*
 * Finds the design-time and runtime license for one product type and caches each per thread, so
 * each thread loads its own copy once. Design-time data comes from files under a shared machine
 * folder. Runtime data comes first from a key saved in the default LicenseContext, then from
 * embedded .gclicx resources in the loaded assemblies. A resource line is used only if it matches
 * the product GUID and names the assembly it is bound to. WriteLicenseContext saves the
 * design-time license in the layout that ReadLicenseContext reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class LicenseLoader<TProduct>
		where TProduct : LicenseProduct, new()
	{
		[ThreadStatic]
		private static ProductLicense<TProduct> _designTimeLicense;

		[ThreadStatic]
		private static ProductLicense<TProduct> _runTimeLicense;

		public static ProductLicense<TProduct> DesignTimeLicense
		{
			get
			{
				// GetDesignTimeLicenseNative always builds a license, possibly with null data, so
				// this value is never null after the first read.
				if (_designTimeLicense == null)
					_designTimeLicense = GetDesignTimeLicenseNative(Activator.CreateInstance<TProduct>());

				return _designTimeLicense;
			}
		}

		public static ProductLicense<TProduct> RunTimeLicense
		{
			get
			{
				if (_runTimeLicense == null)
				{
					ProductLicense<TProduct> license = null;
					try
					{
						// Clearing the context makes the read use the default context that
						// LicenseManager supplies when none is set; the previous context is put
						// back afterwards.
						var oldLicenseContext = LicenseManager.CurrentContext;
						LicenseManager.CurrentContext = null;
						license = ReadLicenseContext(LicenseManager.CurrentContext);
						LicenseManager.CurrentContext = oldLicenseContext;
					}
					catch
					{
					}

					// The fallback order is a saved context key, then embedded resources, then an
					// empty runtime license, so the cached value is never null.
					if (license == null)
						license = GetRunTimeLicenseNative(Activator.CreateInstance<TProduct>());

					if (license == null)
						license = new ProductLicense<TProduct>(null, true, DateTime.MinValue);

					// Folder and logging errors are swallowed so they cannot stop the license from
					// being cached.
					try
					{
						//Initialize folder path.
						if (LicenseLogger.GCFolder == null)
							LicenseLogger.GCFolder = GetGrapeCityFolder();

						if (LicenseLogger.IsEnabled())
							LicenseLogger.Write(new TProduct());
					}
					catch
					{
					}

					_runTimeLicense = license;
				}

				return _runTimeLicense;
			}
		}

		internal static string GetGrapeCityFolder()
		{
			// Unix, MacOSX and the platform value 128 use the per-user local application data
			// folder; every other platform uses the all-users common one.
			var useAppData = true;
			var os = Environment.OSVersion.Platform;
			if (os == PlatformID.Unix || os == PlatformID.MacOSX || (int)os == 128)
				useAppData = false;

			return Path.Combine(Environment.GetFolderPath(useAppData ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
		}

		private static ProductLicense<TProduct> GetDesignTimeLicenseNative(TProduct product)
		{
			string license = null;
			string data = null;

			string folder = GetGrapeCityFolder();
			// Path.Combine makes ".license" a file inside a folder named after the product GUID,
			// giving <folder>/<guid>/.license.
			var licensePath = Path.Combine(folder, product.Guid.ToString(), ".license");
			if (File.Exists(licensePath))
			{
				license = File.ReadAllText(licensePath);
				if (!string.IsNullOrEmpty(license))
					license = license.Trim();
			}

			var dataPath = Path.Combine(folder, product.Guid.ToString(), ".data");
			if (File.Exists(dataPath))
			{
				data = File.ReadAllText(dataPath);
				if (!string.IsNullOrEmpty(data))
					data = data.Trim();
			}

			var baseDate = ParseProductData(product.Guid, data);
			return new ProductLicense<TProduct>(license, false, baseDate);
		}

		private static DateTime ParseProductData(Guid productCode, string data)
		{
			if (string.IsNullOrEmpty(data))
				return DateTime.MinValue;

			// Both GUIDs are read as 16 bytes and XORed byte by byte. For each of the 8 byte pairs
			// whose two XOR results agree, that result becomes one byte of a 64-bit DateTime
			// binary, low byte first. A pair that disagrees gives 0xFF, and any parse error leaves
			// MinValue.
			var result = DateTime.MinValue;
			try
			{
				var productBytes = productCode.ToByteArray();
				var dataBytes = Guid.Parse(data).ToByteArray();
				long binary = 0L;
				for (int i = 0; i < 8; i++)
				{
					long value = 0xFF;
					if ((productBytes[i * 2] ^ dataBytes[i * 2]) == (productBytes[i * 2 + 1] ^ dataBytes[i * 2 + 1]))
						value = (byte)(productBytes[i * 2] ^ dataBytes[i * 2]);
					binary |= (value & 0xFF) << (8 * i);
				}
				result = DateTime.FromBinary(binary);
			}
			catch
			{
			}

			return result;
		}

		public static void WriteLicenseContext(LicenseContext context)
		{
			var data = DesignTimeLicense.NativeData;
			if (string.IsNullOrEmpty(data))
				return;

			var items = new List<string>();
			// The saved key has the form "<today as DateTime binary>;<body>;<signature>", the
			// three parts that ReadLicenseContext expects.
			items.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
			items.Add(data);
			var key = string.Join(";", items);
			context.SetSavedLicenseKey(new LicenseTypeKey(), key);
		}

		private class LicenseTypeKey : TypeDelegator
		{
			public LicenseTypeKey()
				: base(typeof(TProduct))
			{
			}

			/// <summary>
			/// Reports the product GUID string as the type name, so a context that keys saved
			/// licenses by AssemblyQualifiedName stores and finds them under that GUID.
			/// </summary>
			public override string AssemblyQualifiedName
			{
				get
				{
					var product = Activator.CreateInstance<TProduct>();
					return product.Guid.ToString();
				}
			}
		}

		private static ProductLicense<TProduct> ReadLicenseContext(LicenseContext context)
		{
			bool thirdPartyLicense = false;

			var type = new LicenseTypeKey();
			// The context is asked first without a resource assembly. If that finds nothing, each
			// loaded non-dynamic assembly is asked in turn and the first hit wins.
			var key = context.GetSavedLicenseKey(type, null);
			if (string.IsNullOrEmpty(key))
			{
				var entryAssembly = Assembly.GetEntryAssembly();
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
						continue;

					key = context.GetSavedLicenseKey(type, assembly);
					if (!string.IsNullOrEmpty(key))
					{
						// A key found in an assembly whose public key token differs from the entry
						// assembly's, or that has no token, is marked third-party.
						bool isSame = HasSamePublicKeyToken(assembly, entryAssembly);
						if (!isSame)
							thirdPartyLicense = true;
						break;
					}
				}
			}

			if (string.IsNullOrEmpty(key))
				return null;

			var items = key.Split(';');
			// Exactly three parts are required: base date, license body and signature.
			if (items.Length != 3)
				return null;

			var baseDate = DateTime.FromBinary(Convert.ToInt64(items[0], CultureInfo.InvariantCulture));
			var license = items[1] + ";" + items[2];
			var native = new ProductLicense<TProduct>(license, true, baseDate);

			// A third-party key is kept only if the product allows licenses in libraries or the
			// features contain "[plugin-lic]"; otherwise it is treated as if no key existed.
			if (thirdPartyLicense)
			{
				bool allowInLib = new TProduct().AllowLicenseInLibrary;

				if (allowInLib)
					return native;

				var features = native.Features;
				if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
					return native;

				return null;
			}

			return native;
		}

		private static ProductLicense<TProduct> GetRunTimeLicenseNative(TProduct product)
		{
			// The search first looks in the entry assembly's own resources bound to itself. It
			// then tries any loaded assembly bound to the entry assembly, and last any assembly
			// bound to itself, which must pass the same library rule as third-party context keys.
			// Without an entry assembly only the last search runs, and its result is returned
			// without that rule.
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				var license = GetRunTimeLicenseNativeCore(product, entryAssembly, null);
				if (license != null)
					return license;

				license = GetRunTimeLicenseNativeFromDomain(product, entryAssembly);
				if (license != null)
					return license;

				license = GetRunTimeLicenseNativeFromDomain(product, null);
				if (license != null)
				{
					bool allowInLib = product.AllowLicenseInLibrary;
					if (allowInLib)
						return license;

					var features = license.Features;
					if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
						return license;
				}

				return null;
			}
			else
			{
				return GetRunTimeLicenseNativeFromDomain(product, null);
			}
		}

		private static ProductLicense<TProduct> GetRunTimeLicenseNativeFromDomain(TProduct product, Assembly sourceAssembly)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var license = GetRunTimeLicenseNativeCore(product, assembly, sourceAssembly);
				if (license != null)
					return license;
			}
			return null;
		}

		private static ProductLicense<TProduct> GetRunTimeLicenseNativeCore(TProduct product, Assembly assembly, Assembly sourceAssembly)
		{
			ProductLicense<TProduct> license = null;
			if (assembly.IsDynamic)
				return license;
			var resources = assembly.GetManifestResourceNames();
			foreach (var resource in resources)
			{
				// Every .gclicx resource is tried, a resource that throws is skipped, and the
				// first one that yields a license ends the loop.
				if (resource.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						var stream = assembly.GetManifestResourceStream(resource);
						license = GetRunTimeLicenseNativeFromStream(product, assembly, sourceAssembly, stream);
					}
					catch
					{
					}

					if (license != null)
						break;
				}
			}
			return license;
		}

		private static ProductLicense<TProduct> GetRunTimeLicenseNativeFromStream(TProduct product, Assembly lsourceAssembly, 
			Assembly sourceAssembly, Stream stream)
		{
			List<string> resourceLines = new List<string>();
			
			using (var sr = new StreamReader(stream))
			{
				while (!sr.EndOfStream)
					resourceLines.Add(sr.ReadLine());
			}

			var productCode = product.Guid.ToString();
			string localizedLicense  = null;

			// The first non-empty line that starts with the product GUID, ignoring case, is taken;
			// lines for other products are ignored.
			foreach (var item in resourceLines)
			{
				if(!string.IsNullOrEmpty(item) && item.StartsWith(productCode, StringComparison.OrdinalIgnoreCase))
				{
					localizedLicense = item;
					break;
				}
			}

			if (!string.IsNullOrEmpty(localizedLicense))
				return ParseNativeLicenseData(lsourceAssembly, sourceAssembly, localizedLicense);

			return null;
		}

		private static ProductLicense<TProduct> ParseNativeLicenseData(Assembly targetAssembly, 
			Assembly sourceAssembly, string textLicense)
		{
			// Five ';' parts are expected: a part starting with the product GUID, the base date as
			// a DateTime binary, a Base64 UTF-8 target name, the license body and the signature.
			var items = textLicense.Split(';');
			if (items.Length != 5)
				return null;

			var utcBase = DateTime.FromBinary(Convert.ToInt64(items[1], CultureInfo.InvariantCulture));
			var target = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(items[2]));
			var license = items[3] + ";" + items[4];

			// The target must name this assembly, prefixed by the source's token or name when a
			// source is given. Failing that, an unprefixed match is accepted if both assemblies
			// share a public key token.
			bool validTargetName = VerifyTargetName(targetAssembly, sourceAssembly, target);
			if (validTargetName)
				return new ProductLicense<TProduct>(license, true, utcBase);

			if (sourceAssembly != null && VerifyTargetName(targetAssembly, null, target) && HasSamePublicKeyToken(targetAssembly, sourceAssembly))
				return new ProductLicense<TProduct>(license, true, utcBase);

			return null;
		}

		private static bool VerifyTargetName(Assembly targetAssembly, Assembly sourceAssembly, string target)
		{
			// With a source, the target must begin with its token plus "." or its name plus ".",
			// so "App.Lib" with source App leaves "Lib". The rest must then equal the target
			// assembly's public key token or its file name.
			if (sourceAssembly != null)
			{
				bool hasPrefix = false;
				var sourcePublicKeyToken = GetAssemblyPublicKeyToken(sourceAssembly);
				if (!string.IsNullOrEmpty(sourcePublicKeyToken))
					hasPrefix = RemoveTargetPrefix(ref target, sourcePublicKeyToken);
				
				if (!hasPrefix)
				{
					var sourceName = sourceAssembly.GetName().Name;
					if (!string.IsNullOrEmpty(sourceName))
						hasPrefix = RemoveTargetPrefix(ref target, sourceName);
				}

				if (!hasPrefix)
					return false;
			}

			var publicKeyToken = GetAssemblyPublicKeyToken(targetAssembly);
			if (!string.IsNullOrEmpty(publicKeyToken) && target.Equals(publicKeyToken, StringComparison.OrdinalIgnoreCase))
				return true;
			return VerifyTargetNameByFileName(targetAssembly, target);
		}

		private static bool VerifyTargetNameByFileName(Assembly assembly, string target)
		{
			// Names are compared without .exe or .dll, ignoring case. An entry assembly with no
			// code base is also checked against the file name in the first command-line argument.
			// Each loaded module name is tried as well, using ScopeName when the name is in angle
			// brackets.
			target = RemoveFileSuffix(target);
			var codeBase = assembly.GetName().CodeBase;
			if (string.IsNullOrEmpty(codeBase))
			{
				if (assembly == Assembly.GetEntryAssembly())
				{
					var commandLineArg = Environment.GetCommandLineArgs()[0];
					var name = new FileInfo(commandLineArg).Name;
					name = RemoveFileSuffix(name);
					if (string.Compare(name, target, StringComparison.OrdinalIgnoreCase) == 0)
						return true;
				}
			}

			var modules = assembly.GetLoadedModules();
			foreach (var module in modules)
			{
				var name = RemoveFileSuffix(module.Name);
				if (name.StartsWith("<") && name.EndsWith(">"))
					name = RemoveFileSuffix(module.ScopeName);

				if (string.Compare(name, target, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}

			return false;
		}

		private static string GetAssemblyPublicKeyToken(Assembly assembly)
		{
			try
			{
				var publicKeyToken = assembly.GetName().GetPublicKeyToken();
				if (publicKeyToken == null || publicKeyToken.Length == 0)
					return string.Empty;
				// The token is formatted as uppercase hex without dashes; a missing token or any
				// failure gives an empty string.
				return BitConverter.ToString(publicKeyToken).Replace("-", string.Empty);
			}
			catch
			{
			}
			return string.Empty;
		}

		private static bool HasSamePublicKeyToken(Assembly firstAssembly, Assembly secondAssembly)
		{
			// The result is false whenever the first assembly has no token, so two unsigned
			// assemblies never match.
			var firstPublicKeyToken = GetAssemblyPublicKeyToken(firstAssembly);
			if (!string.IsNullOrEmpty(firstPublicKeyToken))
			{
				var secondPublicKeyToken = GetAssemblyPublicKeyToken(secondAssembly);
				if (string.Compare(firstPublicKeyToken, secondPublicKeyToken, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}

			return false;
		}

		private static bool RemoveTargetPrefix(ref string target, string prefix)
		{
			if (string.IsNullOrEmpty(prefix))
				return true;
			var fullPrefix = prefix + ".";
			if(target.StartsWith(fullPrefix, StringComparison.OrdinalIgnoreCase))
			{
				target = target.Substring(fullPrefix.Length);
				return true;
			}
			return false;
		}

		private static string RemoveFileSuffix(string name)
		{
			if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - 4);
			return name;
		}
	}
}
