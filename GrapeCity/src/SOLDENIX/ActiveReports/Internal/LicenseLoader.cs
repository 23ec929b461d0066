/*
 * Finds and caches, separately on each thread, the design-time and run-time licenses for product
 * type T0. Design-time data comes from two files in a per-product folder under an application-data
 * directory. Run-time lookup first tries a key saved in the component-model license context. It
 * then tries .gclicx resources embedded in loaded assemblies. If neither yields a license it falls
 * back to an empty run-time license. An embedded line is accepted only when its target names the
 * assembly by public key token or file name, optionally prefixed with the entry assembly's token
 * or name. LicenseTypeProxy makes saved-key reads and writes use the product GUID as their key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
	[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "generic specialization requires a public default constructor")]
	internal static class LicenseLoader<T0> where T0 : LicensedProduct, new()
	{
		/// Gets design time license.
		/// <returns>
		/// A retrieved license.
		/// </returns>
		[ThreadStatic]
		private static LicenseManager2<T0> _designTimeLicense;
		
		/// <summary>
		/// Built lazily on first access on each thread, because the backing field is thread-static.
		/// GetDesignTimeLicenseNative never returns null, so the result is cached even when both
		/// files are absent and the files are read once per thread.
		/// </summary>
		public static LicenseManager2<T0> DesignTimeLicense
		{
			get
			{
				if (_designTimeLicense == null)
					_designTimeLicense = GetDesignTimeLicenseNative(new T0());
				return _designTimeLicense;
			}
		}
		/// <summary>
		/// Thread-static, so each thread performs its own run-time search and logging once.
		/// </summary>
		[ThreadStatic]
		private static LicenseManager2<T0> _runTimeLicense;
		
		/// Gets run time license.
		/// <returns>
		/// A retrieved license.
		/// </returns>
		public static LicenseManager2<T0> RunTimeLicense
		{
			get
			{
				if (_runTimeLicense == null)
				{
					LicenseManager2<T0> rtLicense = null;
					try
					{
						//Stop inheriting CurrentContext.
						var context = LicenseManager.CurrentContext;
						// With CurrentContext set to null, reading it back yields the framework's
						// default run-time context rather than a context installed by the caller.
						// The caller's context is restored after the saved key has been read.
						LicenseManager.CurrentContext = null;
						rtLicense = ReadLicenseContext(LicenseManager.CurrentContext);
						LicenseManager.CurrentContext = context;
					}
					catch { }
					// Embedded resources are searched only when no saved key was found, when the
					// saved key was malformed, or when it was rejected as mixed.
					if (rtLicense == null)
						rtLicense = GetRunTimeLicenseNative(new T0());
					if (rtLicense == null)
					{
						// An empty run-time license dated DateTime.MinValue is cached, so a failed
						// search is not repeated on this thread.
						rtLicense = new LicenseManager2<T0>(null, true, DateTime.MinValue);
					}
					try
					{
						// Logging errors are swallowed, so they cannot prevent the license from
						// being cached and returned.
						if (LicenseLogger.GCFolder == null)
						{
							LicenseLogger.GCFolder = GetGrapeCityFolder();
						}
						if (LicenseLogger.IsEnabled())
						{
							LicenseLogger.Write(new T0());
						}
					}
					catch { }
					_runTimeLicense = rtLicense;
				}
				return _runTimeLicense;
			}
		}

		internal static string GetGrapeCityFolder()
		{
			bool windows = true;
			// The three listed platform values select the per-user local application data folder.
			// Any other value selects the machine-wide common application data folder. A GrapeCity
			// subfolder is appended but not created.
			switch ((int) Environment.OSVersion.Platform)
			{
				case 4:
				case 6:
				case 128:
					windows = false;
					break;
			}
			return Path.Combine(Environment.GetFolderPath(windows ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
		}

		private static LicenseManager2<T0> GetDesignTimeLicenseNative(T0 product)
		{
			string nativeLicense = null;
			string nativeData = null;
			string folder = GetGrapeCityFolder();
			// Path.Combine yields <folder>/<product GUID>/.license, so the file is named .license
			// inside a per-product folder. The "D" format gives hyphenated lowercase GUID text.
			string licenseFile = Path.Combine(folder, product.Guid.ToString("D"), ".license");
			if (File.Exists(licenseFile))
			{
				nativeLicense = File.ReadAllText(licenseFile);
				if (!String.IsNullOrEmpty(nativeLicense))
					nativeLicense = nativeLicense.Trim();
			}
			string dataFile = Path.Combine(folder, product.Guid.ToString("D"), ".data");
			if (File.Exists(dataFile))
			{
				nativeData = File.ReadAllText(dataFile);
				if (!String.IsNullOrEmpty(nativeData))
					nativeData = nativeData.Trim();
			}
			// A missing, empty or unparsable data file gives DateTime.MinValue, which is still
			// passed to the license.
			DateTime dt = ParseProductData(product.Guid, nativeData);
			return new LicenseManager2<T0>(nativeLicense, false, dt);
		}

		/// <summary>
		/// The data text must parse as a GUID. For each of the eight byte pairs, both bytes of the
		/// product GUID are XORed with the matching bytes of the data GUID. If the two XOR results
		/// agree, that value becomes byte i of a 64-bit integer, filled from least significant
		/// upward; otherwise 0xFF is used. The integer is then read with DateTime.FromBinary, and
		/// any failure yields DateTime.MinValue.
		/// </summary>
		private static DateTime ParseProductData(Guid key, string data)
		{
			if (String.IsNullOrEmpty(data))
				return DateTime.MinValue;

			DateTime result = DateTime.MinValue;
			try
			{
				var productId = key;
				var productId2 = Guid.Parse(data);
				var rawBytes1 = productId.ToByteArray();
				var rawBytes2 = productId2.ToByteArray();
				long value = 0L;
				for (int i = 0; i < 8; i++)
				{
					long v = 0xff;
					// Example: pair 0 XORing to 0x12 and 0x12 puts 0x12 in the low byte; 0x12 and
					// 0x34 puts 0xFF there instead.
					if ((rawBytes1[i * 2] ^ rawBytes2[i * 2]) == (rawBytes1[i * 2 + 1] ^ rawBytes2[i * 2 + 1]))
						v = (byte) (rawBytes1[i * 2] ^ rawBytes2[i * 2]);

					value |= (v & 0xff) << (8 * i);
				}
				result = DateTime.FromBinary(value);
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Saves today's date as a ToBinary number, then the design-time native data, joined by ';'
		/// under the product GUID key. Nothing is saved when there is no native data.
		/// ReadLicenseContext requires exactly three ';'-separated fields, so the saved value is
		/// read back only when the native data contains exactly one ';'.
		/// </summary>
		public static void WriteLicenseContext(LicenseContext context)
		{
			string key = DesignTimeLicense.NativeData;
			if (String.IsNullOrEmpty(key))
				return;

			var list = new List<string>();
			list.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
			list.Add(key);
			string value = string.Join(";", list);
			context.SetSavedLicenseKey(new LicenseTypeProxy(), value);
		}

		private static LicenseManager2<T0> ReadLicenseContext(LicenseContext context)
		{
			bool runtimeMixed = false;
			var typeDelegator = new LicenseTypeProxy();
			// The key is looked up first without an assembly. Failing that, each non-dynamic
			// loaded assembly is tried until one has a value. A value found in an assembly whose
			// public key token differs from the entry assembly's marks the result as mixed; an
			// unsigned assembly always counts as mixed.
			string value = context.GetSavedLicenseKey(typeDelegator, null);
			if (String.IsNullOrEmpty(value))
			{
				//For dynamic generated assembly.
				var entryAssembly = Assembly.GetEntryAssembly();
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
						continue;
					value = context.GetSavedLicenseKey(typeDelegator, assembly);
					if (String.IsNullOrEmpty(value))
						continue;

					if (!HasSamePublicKeyToken(assembly, entryAssembly))
						runtimeMixed = true;
					break;
				}
			}

			if (String.IsNullOrEmpty(value))
				return null;

			// The expected value is date;key part;key part, and the two key parts are rejoined
			// into the license key. A malformed date number throws, and RunTimeLicense swallows
			// that exception.
			var splits = value.Split(';');
			if (splits.Length != 3)
				return null;

			var dt = DateTime.FromBinary(Int64.Parse(splits[0], CultureInfo.InvariantCulture));
			var lic = new LicenseManager2<T0>(splits[1] + ";" + splits[2], true, dt);
			// A mixed key is kept only if the product allows licenses in libraries or the license
			// features contain the [plugin-lic] marker.
			if (runtimeMixed)
			{
				// check if it's a plugin in the designer mode using a different licensing model
				var prod = new T0();
				if (prod.AllowLicenseInLibrary)
					return lic;

				var features = lic.Features;
				if (!String.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
					return lic;

				return null;
			}
			return lic;
		}

		private static LicenseManager2<T0> GetRunTimeLicenseNative(T0 product)
		{
			// With an entry assembly, the search runs in this order. First the entry assembly's
			// own resources are checked with no comparison assembly. Next come loaded assemblies
			// whose target is prefixed by the entry assembly's token or name. Last come loaded
			// assemblies with an unprefixed target, which are kept only under the library/plugin
			// rule used for mixed saved keys. Without an entry assembly, only that last search
			// runs, and its result is not filtered.
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				var lic = GetRunTimeLicenseNativeCore(product, entryAssembly, null);
				if (lic != null)
					return lic;

				lic = GetRunTimeLicenseNativeFromDomain(product, entryAssembly);
				if (lic != null)
					return lic;

				lic = GetRunTimeLicenseNativeFromDomain(product, null);
				if (lic != null)
				{
					if (product.AllowLicenseInLibrary)
						return lic;
					var features = lic.Features;
					if (!String.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
						return lic;
				}

				return null;
			}

			return GetRunTimeLicenseNativeFromDomain(product, null);
		}

		private static LicenseManager2<T0> GetRunTimeLicenseNativeFromDomain(T0 product, Assembly cmpAssembly)
		{
			//For dynamic generated assembly.
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var lic = GetRunTimeLicenseNativeCore(product, assembly, cmpAssembly);
				if (lic != null)
					return lic;
			}
			return null;
		}

		private static LicenseManager2<T0> GetRunTimeLicenseNativeCore(T0 product, Assembly assembly, Assembly cmpAssembly)
		{
			LicenseManager2<T0> ret = null;
			// Resources are scanned in manifest order, matching the .gclicx ending
			// case-insensitively, and the scan stops at the first one that yields a license. A
			// resource that fails to open or parse is skipped.
			if (assembly.IsDynamic)
				return ret;
			//Obtain all resources included in the assembly.
			foreach (var resourceName in assembly.GetManifestResourceNames())
			{
				//Verify the resource name.
				if (!resourceName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase))
					continue;

				try
				{
					var stream = assembly.GetManifestResourceStream(resourceName);
					ret = GetRunTimeLicenseNativeFromStream(product, assembly, cmpAssembly, stream);
				}
				catch { }

				if (ret != null)
					break;
			}

			return ret;
		}

		private static LicenseManager2<T0> GetRunTimeLicenseNativeFromStream(T0 product, Assembly assembly, Assembly cmpAssembly, Stream stream)
		{
			var lines = new List<string>();
			using (var reader = new StreamReader(stream))
			{
				while (!reader.EndOfStream)
				{
					lines.Add(reader.ReadLine());
				}
			}

			// find the license line for the current product
			string guid = product.Guid.ToString();
			string line = null;
			foreach (var line1 in lines)
			{
				if (String.IsNullOrEmpty(line1) || !line1.StartsWith(guid, StringComparison.OrdinalIgnoreCase))
					continue;
				line = line1;
				break;
			}
			if (!String.IsNullOrEmpty(line))
				return ParseNativeLicenseData(assembly, cmpAssembly, line);
			return null;
		}

		private static LicenseManager2<T0> ParseNativeLicenseData(Assembly assembly, Assembly cmpAssembly, string data)
		{
			// A line needs five ';'-separated fields: GUID, date as a ToBinary number, target name
			// as UTF-8 text in base64, and two key parts that are rejoined with ';'.
			var splits = data.Split(';');
			if (splits.Length != 5)
				return null;
			var dt = DateTime.FromBinary(Int64.Parse(splits[1], CultureInfo.InvariantCulture));
			var target = Encoding.UTF8.GetString(Convert.FromBase64String(splits[2]));
			var key = splits[3] + ";" + splits[4];

			// The first check accepts a target naming this assembly, prefixed by the comparison
			// assembly's token or name when one is given. Failing that, an unprefixed target is
			// accepted only if this assembly has the same public key token as the comparison
			// assembly.
			if (VerifyTargetName(assembly, cmpAssembly, target))
				return new LicenseManager2<T0>(key, true, dt);

			if (cmpAssembly != null && VerifyTargetName(assembly, null, target))
			{
				if (HasSamePublicKeyToken(assembly, cmpAssembly))
					return new LicenseManager2<T0>(key, true, dt);
			}

			return null;
		}

		/// Determines whether verify target name.
		/// <param name="assembly">The assembly.</param>
		/// <param name="cmpAssemby">The compare assembly.</param>
		/// <param name="targetName">Name of the target.</param>
		/// <returns>
		/// A Boolean value.
		/// </returns>
		private static bool VerifyTargetName(Assembly assembly, Assembly cmpAssemby, string targetName)
		{
			// Example: with comparison token ABCD and name Host, either 'ABCD.Lib.dll' or
			// 'Host.Lib.dll' is stripped to 'Lib.dll', while a target with neither prefix fails.
			// The token prefix is tried before the name prefix. The remainder must then equal this
			// assembly's token or match its file name.
			if (cmpAssemby != null)
			{
				bool ok = false;
				string cmpKeyPair = GetAssemblyPublicKeyToken(cmpAssemby);
				if (!String.IsNullOrEmpty(cmpKeyPair))
					ok = RemoveTargetPrefix(ref targetName, cmpKeyPair);

				if (!ok)
				{
					string cmpName = cmpAssemby.GetName().Name;
					if (!String.IsNullOrEmpty(cmpName))
						ok = RemoveTargetPrefix(ref targetName, cmpName);
				}
				if (!ok)
					return false;
			}

			string keyPair = GetAssemblyPublicKeyToken(assembly);
			if (!String.IsNullOrEmpty(keyPair) && targetName.Equals(keyPair, StringComparison.OrdinalIgnoreCase))
				return true;
			return VerifyTargetNameByFileName(assembly, targetName);
		}

		private static bool VerifyTargetNameByFileName(Assembly assembly, string targetFileName)
		{
			targetFileName = RemoveFileSuffix(targetFileName);
			// An entry assembly without a CodeBase is compared against the file name of the first
			// command-line argument. Each loaded module name is then tried; a module name in angle
			// brackets is replaced by its ScopeName.
			if (String.IsNullOrEmpty(assembly.GetName().CodeBase) && assembly == Assembly.GetEntryAssembly())
			{
				if (String.Compare(RemoveFileSuffix(new FileInfo(Environment.GetCommandLineArgs()[0]).Name), targetFileName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}

			//Gets the loaded module.
			foreach (var module in assembly.GetLoadedModules())
			{
				string name = RemoveFileSuffix(module.Name);
				// fix module names in runtime mixed mode
				if (name.StartsWith("<") && name.EndsWith(">"))
					name = RemoveFileSuffix(module.ScopeName);
				if (String.Compare(name, targetFileName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		private static string GetAssemblyPublicKeyToken(Assembly assembly)
		{
			try
			{
				// The token is returned as uppercase hex without separators; for example, bytes
				// 0xB7, 0x7A give 'B77A'. An unsigned assembly, or any failure, gives an empty
				// string.
				var token = assembly.GetName().GetPublicKeyToken();
				if (token != null && token.Length != 0)
					return BitConverter.ToString(token).Replace("-", string.Empty);
			}
			catch { }
			return string.Empty;
		}

		private static bool HasSamePublicKeyToken(Assembly a, Assembly b)
		{
			string x = GetAssemblyPublicKeyToken(a);
			// An unsigned first assembly never matches, even when the second one is also unsigned.
			if (!string.IsNullOrEmpty(x))
			{
				string y = GetAssemblyPublicKeyToken(b);
				if (String.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		private static bool RemoveTargetPrefix(ref string targetName, string cppKeyPair)
		{
			// An empty prefix counts as a match and leaves the name unchanged. Otherwise
			// targetName changes only when the prefix and its following dot match
			// case-insensitively.
			if (string.IsNullOrEmpty(cppKeyPair))
				return true;
			string prefix = cppKeyPair + ".";
			if (targetName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				targetName = targetName.Substring(prefix.Length);
				return true;
			}
			return false;
		}

		/// Removes the file suffix.
		/// <param name="targetName">Name of the target.</param>
		/// <returns>
		/// The new file suffix.
		/// </returns>
		private static string RemoveFileSuffix(string targetName)
		{
			// Only one suffix is removed, so 'a.dll.exe' becomes 'a.dll'.
			if (targetName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ||
				targetName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
			{
				targetName = targetName.Substring(0, targetName.Length - 4);
			}
			return targetName;
		}
		// the licensing framework uses AssemblyQualifiedName of the first element to save/retrieve license information
		private class LicenseTypeProxy : TypeDelegator
		{
			public LicenseTypeProxy()
				: base(typeof(T0))
			{
			}

			/// <summary>
			/// Because this returns the product GUID, saved license keys are filed under the
			/// product rather than T0's real type name. WriteLicenseContext and ReadLicenseContext
			/// therefore meet on the same key.
			/// </summary>
			public override string AssemblyQualifiedName
			{
				get
				{
					return new T0().Guid.ToString();
				}
			}
		}
	}
}
