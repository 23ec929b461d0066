/*
 * Finds and caches, per thread and per product type T0, a design-time and a run-time
 * ProductLicense. The design-time license comes from '.license' and '.data' files in a
 * product-Guid subfolder under GetGrapeCityFolder. WriteLicenseContext stores that license, with
 * today's date, in a LicenseContext keyed through LicenseTypeProxy. RunTimeLicense first reads
 * that saved key back, then scans the '.gclicx' resources of loaded assemblies for a line that
 * starts with the product Guid and whose target name matches, and finally falls back to an empty
 * run-time license. A key found in a library rather than the entry assembly is accepted only when
 * T0 allows it or its features contain '[plugin-lic]'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class LicenseProvider2<T0> where T0 : LicensedComponentBase, new()
	{
		/// <summary>
		/// Stands in for typeof(T0) when keys are saved to or read from a LicenseContext. Because
		/// AssemblyQualifiedName returns the product Guid string, any context that keys by that
		/// name stores the entry under the Guid rather than the CLR type name.
		/// </summary>
		private class LicenseTypeProxy : TypeDelegator
		{
			public LicenseTypeProxy() : base(typeof(T0))
			{
			}

			public override string AssemblyQualifiedName
			{
				get
				{
					return new T0().Guid.ToString();
				}
			}
		}

		/// <summary>
		/// Both caches are ThreadStatic, so each thread runs its own lookup (and possibly its own
		/// log write) once.
		/// </summary>
		[ThreadStatic]
		private static ProductLicense<T0> _designTimeLicense;

		[ThreadStatic]
		private static ProductLicense<T0> _runTimeLicense;

		public static ProductLicense<T0> DesignTimeLicense
		{
			get
			{
				// Computed lazily. GetDesignTimeLicenseNative always returns an object, so the
				// lookup happens only once per thread.
				if (LicenseProvider2<T0>._designTimeLicense == null)
				{
					LicenseProvider2<T0>._designTimeLicense = LicenseProvider2<T0>.GetDesignTimeLicenseNative(new T0());
				}
				return LicenseProvider2<T0>._designTimeLicense;
			}
		}

		public static ProductLicense<T0> RunTimeLicense
		{
			get
			{
				if (LicenseProvider2<T0>._runTimeLicense == null)
				{
					ProductLicense<T0> license = null;
					try
					{
						// The caller's context is cleared before CurrentContext is read back, so
						// ReadLicenseContext receives whatever the LicenseManager getter supplies
						// when no context is set; the caller's context is restored afterwards. Any
						// exception leaves license null, and the search moves on to embedded
						// resources.
						LicenseContext licenseContext = LicenseManager.CurrentContext;
						LicenseManager.CurrentContext = null;
						license = LicenseProvider2<T0>.ReadLicenseContext(LicenseManager.CurrentContext);
						LicenseManager.CurrentContext = licenseContext;
					}
					catch
					{
					}
					if (license == null)
					{
						license = LicenseProvider2<T0>.GetRunTimeLicenseNative(new T0());
					}
					if (license == null)
					{
						// Last resort: a run-time license with no data, which VerifyLicense
						// reports as NoLicense. Caching it keeps the search from repeating on this
						// thread.
						license = new ProductLicense<T0>(null, true, DateTime.MinValue);
					}
					// Logging is best effort; its failures never change the license that is
					// returned.
					try
					{
						if (GcLog.GCFolder == null)
						{
							GcLog.GCFolder = GetGrapeCityFolder();
						}
						if (GcLog.IsEnabled())
						{
							GcLog.Write(new T0());
						}
					}
					catch
					{
					}
					LicenseProvider2<T0>._runTimeLicense = license;
				}
				return LicenseProvider2<T0>._runTimeLicense;
			}
		}

		/// <summary>
		/// Unix, MacOSX and platform value 128 use the per-user local application data folder. All
		/// other platforms use the machine-wide common application data folder.
		/// </summary>
		internal static string GetGrapeCityFolder()
		{
			bool flag = true;
			int platform = (int)Environment.OSVersion.Platform;
			if (platform == (int)PlatformID.Unix || platform == (int)PlatformID.MacOSX || platform == 128)
			{
				flag = false;
			}
			return System.IO.Path.Combine(Environment.GetFolderPath(flag ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
		}

		private static ProductLicense<T0> GetDesignTimeLicenseNative(T0 product)
		{
			string text = null;
			string text2 = null;
			string grapeCityFolder = GetGrapeCityFolder();
			// Both files sit in a subfolder named after the product Guid. A missing file leaves
			// its text null, which later produces a NoLicense state or a MinValue base date.
			string path = System.IO.Path.Combine(grapeCityFolder, product.Guid.ToString(), ".license");
			if (File.Exists(path))
			{
				text = File.ReadAllText(path);
				if (!string.IsNullOrEmpty(text))
				{
					text = text.Trim();
				}
			}
			string path2 = System.IO.Path.Combine(grapeCityFolder, product.Guid.ToString(), ".data");
			if (File.Exists(path2))
			{
				text2 = File.ReadAllText(path2);
				if (!string.IsNullOrEmpty(text2))
				{
					text2 = text2.Trim();
				}
			}
			DateTime baseDate = ParseProductData(product.Guid, text2);
			return new ProductLicense<T0>(text, false, baseDate);
		}

		/// <summary>
		/// Recovers a DateTime from a Guid string by XORing its bytes with the product Guid's
		/// bytes, two at a time. For each of the 8 pairs, the shared XOR value is used when both
		/// results agree, otherwise 0xFF, and pair i fills byte i of the value passed to
		/// DateTime.FromBinary. For example, pair XORs of 0x12 and 0x12 give 0x12, while 0x12 and
		/// 0x34 give 0xFF. Empty data or any parse error returns MinValue.
		/// </summary>
		private static DateTime ParseProductData(Guid productId, string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return DateTime.MinValue;
			}
			DateTime result = DateTime.MinValue;
			try
			{
				Guid guid = productId;
				Guid guid2 = Guid.Parse(data);
				byte[] array = guid.ToByteArray();
				byte[] array2 = guid2.ToByteArray();
				long num = 0L;
				for (int i = 0; i < 8; i++)
				{
					long num2 = 255L;
					if ((array[i * 2] ^ array2[i * 2]) == (array[i * 2 + 1] ^ array2[i * 2 + 1]))
					{
						num2 = (long)(array[i * 2] ^ array2[i * 2]);
					}
					num |= (num2 & 255L) << 8 * i;
				}
				result = DateTime.FromBinary(num);
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Saves the design-time license for run time as 'date;nativeData', where date is today's
		/// DateTime.ToBinary written in invariant culture. A valid nativeData is
		/// 'payload;signature', so the stored key has the three parts that ReadLicenseContext
		/// requires. Nothing is saved when no design-time data exists.
		/// </summary>
		public static void WriteLicenseContext(LicenseContext context)
		{
			string nativeData = LicenseProvider2<T0>.DesignTimeLicense.NativeData;
			if (string.IsNullOrEmpty(nativeData))
			{
				return;
			}
			List<string> parts = new List<string>();
			parts.Add(DateTime.Today.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture));
			parts.Add(nativeData);
			string text = string.Join(";", parts);
			context.SetSavedLicenseKey(new LicenseProvider2<T0>.LicenseTypeProxy(), text);
		}

		/// <summary>
		/// First asks for the key with no resource assembly. If that is empty, it tries each
		/// non-dynamic loaded assembly until one returns a key. A key from an assembly whose public
		/// key token differs from the entry assembly's sets flag, and that key is then accepted
		/// only under the library rule.
		/// </summary>
		private static ProductLicense<T0> ReadLicenseContext(LicenseContext context)
		{
			bool flag = false;
			LicenseProvider2<T0>.LicenseTypeProxy proxy = new LicenseProvider2<T0>.LicenseTypeProxy();
			string text = context.GetSavedLicenseKey(proxy, null);
			if (string.IsNullOrEmpty(text))
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!assembly.IsDynamic)
					{
						text = context.GetSavedLicenseKey(proxy, assembly);
						if (!string.IsNullOrEmpty(text))
						{
							if (LicenseProvider2<T0>.HasSamePublicKeyToken(assembly, entryAssembly))
							{
								break;
							}
							flag = true;
							break;
						}
					}
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string[] array = text.Split(new char[]
			{
				';'
			});
			// Any count other than three parts is rejected, which makes RunTimeLicense fall back
			// to embedded resources.
			if (array.Length != 3)
			{
				return null;
			}
			// Part 0, the save date, becomes BaseDate, and parts 1 and 2 are rejoined as
			// 'payload;signature'. A non-numeric date throws, and RunTimeLicense swallows that
			// exception.
			DateTime baseDate = DateTime.FromBinary(long.Parse(array[0], CultureInfo.InvariantCulture));
			ProductLicense<T0> license = new ProductLicense<T0>(array[1] + ";" + array[2], true, baseDate);
			if (flag)
			{
				if (new T0().AllowLicenseInLibrary)
				{
					return license;
				}
				string features = license.Features;
				if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
				{
					return license;
				}
				return null;
			}
			return license;
		}

		/// <summary>
		/// Search order: first the entry assembly's own resources; then resources in any assembly
		/// that name the entry assembly as target; last, any resource that names its own assembly,
		/// accepted only under the library rule. With no entry assembly, the last search is used
		/// without that rule.
		/// </summary>
		private static ProductLicense<T0> GetRunTimeLicenseNative(T0 product)
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				ProductLicense<T0> license = LicenseProvider2<T0>.GetRunTimeLicenseNativeCore(product, entryAssembly, null);
				if (license != null)
				{
					return license;
				}
				license = LicenseProvider2<T0>.GetRunTimeLicenseNativeFromDomain(product, entryAssembly);
				if (license != null)
				{
					return license;
				}
				license = LicenseProvider2<T0>.GetRunTimeLicenseNativeFromDomain(product, null);
				if (license != null)
				{
					if (product.AllowLicenseInLibrary)
					{
						return license;
					}
					string features = license.Features;
					if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
					{
						return license;
					}
				}
				return null;
			}
			return LicenseProvider2<T0>.GetRunTimeLicenseNativeFromDomain(product, null);
		}

		/// <summary>
		/// Returns the first match in AppDomain.GetAssemblies order.
		/// </summary>
		private static ProductLicense<T0> GetRunTimeLicenseNativeFromDomain(T0 product, Assembly target)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				ProductLicense<T0> license = LicenseProvider2<T0>.GetRunTimeLicenseNativeCore(product, assembly, target);
				if (license != null)
				{
					return license;
				}
			}
			return null;
		}

		/// <summary>
		/// Tries each '.gclicx' resource of a non-dynamic assembly in order. A resource that throws
		/// is skipped, and the first non-null license wins.
		/// </summary>
		private static ProductLicense<T0> GetRunTimeLicenseNativeCore(T0 product, Assembly assembly, Assembly target)
		{
			ProductLicense<T0> license = null;
			if (assembly.IsDynamic)
			{
				return license;
			}
			string[] manifestResourceNames = assembly.GetManifestResourceNames();
			foreach (string text in manifestResourceNames)
			{
				if (text.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						license = LicenseProvider2<T0>.GetRunTimeLicenseNativeFromStream(product, assembly, target, assembly.GetManifestResourceStream(text));
					}
					catch
					{
					}
					if (license != null)
					{
						break;
					}
				}
			}
			return license;
		}

		/// <summary>
		/// Reads every line but uses only the first non-empty one that starts with the product Guid
		/// string (case-insensitive); lines for other products are ignored.
		/// </summary>
		private static ProductLicense<T0> GetRunTimeLicenseNativeFromStream(T0 product, Assembly assembly, Assembly target, Stream stream)
		{
			List<string> list = new List<string>();
			using (StreamReader streamReader = new StreamReader(stream))
			{
				while (!streamReader.EndOfStream)
				{
					list.Add(streamReader.ReadLine());
				}
			}
			string pre = product.Guid.ToString();
			string text = null;
			foreach (string text2 in list)
			{
				if (!string.IsNullOrEmpty(text2) && text2.StartsWith(pre, StringComparison.OrdinalIgnoreCase))
				{
					text = text2;
					break;
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				return LicenseProvider2<T0>.ParseNativeLicenseData(assembly, target, text);
			}
			return null;
		}

		/// <summary>
		/// A line must have exactly five ';' parts: Guid, base date as ToBinary, base64 UTF-8
		/// target name, payload and signature. It is accepted when the name matches under the
		/// target rules. When a target is given, it is also accepted if the name matches this
		/// assembly alone and this assembly shares the target's public key token.
		/// </summary>
		private static ProductLicense<T0> ParseNativeLicenseData(Assembly assembly, Assembly target, string line)
		{
			string[] array = line.Split(new char[]
			{
				';'
			});
			if (array.Length != 5)
			{
				return null;
			}
			DateTime baseDate = DateTime.FromBinary(long.Parse(array[1], CultureInfo.InvariantCulture));
			string text = Encoding.UTF8.GetString(Convert.FromBase64String(array[2]));
			string nativeData = array[3] + ";" + array[4];
			if (LicenseProvider2<T0>.VerifyTargetName(assembly, target, text))
			{
				return new ProductLicense<T0>(nativeData, true, baseDate);
			}
			if (target != null && LicenseProvider2<T0>.VerifyTargetName(assembly, null, text) && LicenseProvider2<T0>.HasSamePublicKeyToken(assembly, target))
			{
				return new ProductLicense<T0>(nativeData, true, baseDate);
			}
			return null;
		}

		/// <summary>
		/// With a target, the name must start with the target's public key token or, failing that,
		/// its simple name, followed by '.'; that prefix is removed. The rest must equal this
		/// assembly's token or its file or module name. Example: target token ABC and name
		/// 'ABC.MyLib' leave 'MyLib', which must then match an assembly named MyLib.
		/// </summary>
		private static bool VerifyTargetName(Assembly assembly, Assembly target, string name)
		{
			if (target != null)
			{
				bool flag = false;
				string assemblyPublicKeyToken = LicenseProvider2<T0>.GetAssemblyPublicKeyToken(target);
				if (!string.IsNullOrEmpty(assemblyPublicKeyToken))
				{
					flag = LicenseProvider2<T0>.RemoveTargetPrefix(ref name, assemblyPublicKeyToken);
				}
				if (!flag)
				{
					string targetName = target.GetName().Name;
					if (!string.IsNullOrEmpty(targetName))
					{
						flag = LicenseProvider2<T0>.RemoveTargetPrefix(ref name, targetName);
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			string assemblyPublicKeyToken2 = LicenseProvider2<T0>.GetAssemblyPublicKeyToken(assembly);
			if (!string.IsNullOrEmpty(assemblyPublicKeyToken2) && name.Equals(assemblyPublicKeyToken2, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return LicenseProvider2<T0>.VerifyTargetNameByFileName(assembly, name);
		}

		/// <summary>
		/// Drops '.exe' or '.dll' from both sides before comparing. An entry assembly with an empty
		/// CodeBase is compared against the process file name from the command line. Otherwise each
		/// loaded module name is compared, and a name in angle brackets is replaced by the module's
		/// ScopeName.
		/// </summary>
		private static bool VerifyTargetNameByFileName(Assembly assembly, string name)
		{
			name = LicenseProvider2<T0>.RemoveFileSuffix(name);
			if (string.IsNullOrEmpty(assembly.GetName().CodeBase) && assembly == Assembly.GetEntryAssembly() && string.Compare(LicenseProvider2<T0>.RemoveFileSuffix(new System.IO.FileInfo(Environment.GetCommandLineArgs()[0]).Name), name, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			foreach (Module module in assembly.GetLoadedModules())
			{
				string text = LicenseProvider2<T0>.RemoveFileSuffix(module.Name);
				if (text.StartsWith("<") && text.EndsWith(">"))
				{
					text = LicenseProvider2<T0>.RemoveFileSuffix(module.ScopeName);
				}
				if (string.Compare(text, name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns uppercase hex without dashes; for example, bytes 0xAB, 0x01 give 'AB01'.
		/// Unsigned assemblies and errors give an empty string.
		/// </summary>
		private static string GetAssemblyPublicKeyToken(Assembly assembly)
		{
			try
			{
				byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
				if (publicKeyToken != null && publicKeyToken.Length != 0)
				{
					return BitConverter.ToString(publicKeyToken).Replace("-", string.Empty);
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// False when the first assembly has no token, so two unsigned assemblies never count as
		/// matching.
		/// </summary>
		private static bool HasSamePublicKeyToken(Assembly first, Assembly second)
		{
			string assemblyPublicKeyToken = LicenseProvider2<T0>.GetAssemblyPublicKeyToken(first);
			if (!string.IsNullOrEmpty(assemblyPublicKeyToken))
			{
				string assemblyPublicKeyToken2 = LicenseProvider2<T0>.GetAssemblyPublicKeyToken(second);
				if (string.Compare(assemblyPublicKeyToken, assemblyPublicKeyToken2, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An empty prefix counts as matched and leaves name unchanged. Otherwise the prefix must
		/// be followed by '.'.
		/// </summary>
		private static bool RemoveTargetPrefix(ref string name, string prefix)
		{
			if (string.IsNullOrEmpty(prefix))
			{
				return true;
			}
			string text = prefix + ".";
			if (name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(text.Length);
				return true;
			}
			return false;
		}

		private static string RemoveFileSuffix(string name)
		{
			if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(0, name.Length - 4);
			}
			return name;
		}
	}
}
