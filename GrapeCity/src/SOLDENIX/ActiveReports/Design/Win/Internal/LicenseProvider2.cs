/*
 * Finds the license data for one product type, either on the design machine or inside the running
 * application. DesignTimeLicense reads a license file and a data file from a per-product folder;
 * RunTimeLicense first asks the LicenseManager context for a saved key, then scans .gclicx
 * resources embedded in loaded assemblies, and last builds a license from null data.
 * WriteLicenseContext stores the design-time data in the format ReadLicenseContext later parses.
 * Both results are cached per thread and per closed TProduct type, and a run-time lookup also
 * writes the diagnostics log when that is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LicenseProvider2<TProduct> where TProduct : ProductInfo, new()
    {
        /// <summary>
        /// ThreadStatic: null until first read on each thread, so every new thread repeats the
        /// lookup once.
        /// </summary>
        [ThreadStatic]
        private static ProductLicense<TProduct> _designTimeLicense;
        [ThreadStatic]
        private static ProductLicense<TProduct> _runTimeLicense;

        public static ProductLicense<TProduct> DesignTimeLicense
        {
            get
            {
                if (_designTimeLicense == null)
                {
                    // new TProduct() relies on the parameterless constructor required by the
                    // generic constraint.
                    _designTimeLicense = GetDesignTimeLicenseNative(new TProduct());
                }
                return _designTimeLicense;
            }
        }

        public static ProductLicense<TProduct> RunTimeLicense
        {
            get
            {
                if (_runTimeLicense == null)
                {
                    ProductLicense<TProduct> ProductData = null;

                    try
                    {
                        // The context is set to null and read back so LicenseManager supplies its
                        // default context for the saved-key lookup; the caller's context is
                        // restored afterwards.
                        LicenseContext OldContext = LicenseManager.CurrentContext;
                        LicenseManager.CurrentContext = null;
                        ProductData = ReadLicenseContext(LicenseManager.CurrentContext);
                        LicenseManager.CurrentContext = OldContext;
                    }
                    catch
                    {
                    }

                    // Any failure above, including a malformed saved key, leaves ProductData null
                    // and moves on to the embedded-resource scan.
                    if (ProductData == null)
                    {
                        ProductData = GetRunTimeLicenseNative(new TProduct());
                    }

                    if (ProductData == null)
                    {
                        // Last resort with null data, so this getter never returns null.
                        ProductData = new ProductLicense<TProduct>(null, true, DateTime.MinValue);
                    }

                    try
                    {
                        // GCFolder is filled here on the first run-time lookup if it is still
                        // null; diagnostics failures are swallowed so they cannot change the
                        // license result.
                        if (LicenseDiagnostics.GCFolder == null)
                        {
                            LicenseDiagnostics.GCFolder = GetGrapeCityFolder();
                        }
                        if (LicenseDiagnostics.IsEnabled())
                        {
                            LicenseDiagnostics.Write(new TProduct());
                        }
                    }
                    catch
                    {
                    }
                    // Cached only after diagnostics, so the log is written at most once per thread
                    // for each TProduct.
                    _runTimeLicense = ProductData;
                }
                return _runTimeLicense;
            }
        }

        internal static string GetGrapeCityFolder()
        {
            bool bCommonAppData = true;

            // Platform values 4 and 128 are Unix and 6 is MacOSX; those use the per-user local
            // application data folder, all others the machine-wide common application data folder,
            // each with a fixed subfolder appended.
            switch ((int)Environment.OSVersion.Platform)
            {
                case 4: //Unix
                case 6: //MacOSX
                case 128: //Unix (legacy Mono)
                    bCommonAppData = false;
                    break;
                default:
                    break;
            }
            return Path.Combine(Environment.GetFolderPath(bCommonAppData ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
        }

        #region DesignTimeLicenseNative
        private static ProductLicense<TProduct> GetDesignTimeLicenseNative(TProduct p)
        {
            string NativeData = null;
            string NativeBoolean = null;

            string GrapeCityFolder = GetGrapeCityFolder();
            // ".license" is a separate path segment, giving a file named .license inside a folder
            // named after the product Guid.
            string LicenseFile = Path.Combine(GrapeCityFolder, p.Guid.ToString(), ".license");
            if (File.Exists(LicenseFile))
            {
                NativeData = File.ReadAllText(LicenseFile);
                if (!string.IsNullOrEmpty(NativeData))
                {
                    NativeData = NativeData.Trim();
                }
            }
            string DataFile = Path.Combine(GrapeCityFolder, p.Guid.ToString(), ".data");
            if (File.Exists(DataFile))
            {
                NativeBoolean = File.ReadAllText(DataFile);
                if (!string.IsNullOrEmpty(NativeBoolean))
                {
                    NativeBoolean = NativeBoolean.Trim();
                }
            }

            // A missing or empty data file gives DateTime.MinValue; design-time licenses are built
            // with false where every run-time path in this class passes true.
            DateTime Last = ParseProductData(p.Guid, NativeBoolean);
            return new ProductLicense<TProduct>(NativeData, false, Last);
        }

        /// <summary>
        /// Parses the stored text as a Guid and XORs its 16 bytes with the product Guid's bytes.
        /// For each of the 8 byte pairs, if both positions XOR to the same value, that value
        /// becomes one byte of a 64-bit number, least significant first; otherwise the byte is
        /// 0xff. For example, a pair XORing to 0x2A and 0x2A gives 0x2A, while 0x2A and 0x2B gives
        /// 0xFF. The number is read with DateTime.FromBinary, and any parse or conversion failure
        /// returns DateTime.MinValue.
        /// </summary>
        private static DateTime ParseProductData(Guid guid, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return DateTime.MinValue;
            }

            DateTime Last = DateTime.MinValue;

            try
            {
                Guid LeftGuid = guid;
                Guid RightGuid = Guid.Parse(data);
                byte[] LeftBytes = LeftGuid.ToByteArray();
                byte[] RightBytes = RightGuid.ToByteArray();

                long LongValue = 0;
                for (int i = 0; i < 8; i++)
                {
                    long Byte = 0xff;
                    if ((LeftBytes[i * 2] ^ RightBytes[i * 2]) == (LeftBytes[(i * 2) + 1] ^ RightBytes[(i * 2) + 1]))
                    {
                        Byte = (byte)(LeftBytes[i * 2] ^ RightBytes[i * 2]);
                    }

                    // The 0xff mask keeps only eight bits before the value is shifted into
                    // position i.
                    LongValue |= (Byte & 0xff) << (8 * i);
                }
                Last = DateTime.FromBinary(LongValue);
            }
            catch
            {
            }
            return Last;
        }
        #endregion

        #region RunTimeLicenseContext
        /// <summary>
        /// Saves "&lt;today as ToBinary&gt;;&lt;design-time data&gt;" into the context under
        /// ProductGuidType; nothing is written without design-time data. ReadLicenseContext accepts
        /// exactly three ';'-separated parts, so the data must itself contain exactly one ';'.
        /// </summary>
        public static void WriteLicenseContext(LicenseContext c)
        {
            string Data = DesignTimeLicense.NativeData;
            if (string.IsNullOrEmpty(Data))
            {
                return;
            }

            List<string> Raws = new List<string>();
            // Invariant culture keeps the number readable by the invariant long.Parse in
            // ReadLicenseContext on any machine culture.
            Raws.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
            Raws.Add(Data);
            string Buffer = string.Join(";", Raws);
            c.SetSavedLicenseKey(new ProductGuidType(), Buffer);
        }

        /// <summary>
        /// Looks up the saved key first without an assembly, then in each non-dynamic loaded
        /// assembly, stopping at the first non-empty key. A key from an assembly whose public key
        /// token differs from the entry assembly's, or that has none, or with no entry assembly, is
        /// accepted only if the product allows library licenses or the features contain
        /// "[plugin-lic]".
        /// </summary>
        private static ProductLicense<TProduct> ReadLicenseContext(LicenseContext c)
        {
            bool FromReferenced = false;
            ProductGuidType CurrentType = new ProductGuidType();
            string NativeBuffer = c.GetSavedLicenseKey(CurrentType, null);
            if (string.IsNullOrEmpty(NativeBuffer))
            {
                Assembly EntryAssembly = Assembly.GetEntryAssembly();
                Assembly[] AllAssemblies = AppDomain.CurrentDomain.GetAssemblies();

                foreach (Assembly OneAssembly in AllAssemblies)
                {
                    if (!OneAssembly.IsDynamic)
                    {
                        NativeBuffer = c.GetSavedLicenseKey(CurrentType, OneAssembly);
                        if (!string.IsNullOrEmpty(NativeBuffer))
                        {
                            if (!HasSamePublicKeyToken(OneAssembly, EntryAssembly))
                            {
                                FromReferenced = true;
                            }
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(NativeBuffer))
            {
                return null;
            }

            // Example: "123;abc;def" gives a date from 123 and data "abc;def"; any other part
            // count returns null, and a non-numeric first part throws to the caller.
            string[] Raws = NativeBuffer.Split(';');
            if (Raws.Length != 3)
            {
                return null;
            }

            DateTime Last = DateTime.FromBinary(long.Parse(Raws[0], CultureInfo.InvariantCulture));
            ProductLicense<TProduct> ProductData = new ProductLicense<TProduct>(Raws[1] + ";" + Raws[2], true, Last);

            if (FromReferenced)
            {
                TProduct p = new TProduct();
                if (p.AllowLicenseInLibrary)
                {
                    return ProductData;
                }

                string Features = ProductData.Features;
                if (!string.IsNullOrEmpty(Features) && Features.Contains("[plugin-lic]"))
                {
                    return ProductData;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return ProductData;
            }

        }
        #endregion

        #region RunTimeLicenseNative
        /// <summary>
        /// Search order: the entry assembly's own resources, then every loaded assembly matched
        /// against the entry assembly, then every loaded assembly with no base, whose result is
        /// kept only if the product allows library licenses or the features contain "[plugin-lic]".
        /// Without an entry assembly only the last scan runs, and its result is taken without that
        /// check.
        /// </summary>
        private static ProductLicense<TProduct> GetRunTimeLicenseNative(TProduct p)
        {
            Assembly EntryAssembly = Assembly.GetEntryAssembly();
            if (EntryAssembly != null)
            {
                ProductLicense<TProduct> ProductData = GetRunTimeLicenseNativeCore(p, EntryAssembly, null);
                if (ProductData != null)
                {
                    return ProductData;
                }

                ProductData = GetRunTimeLicenseNativeFromDomain(p, EntryAssembly);

                if (ProductData != null)
                {
                    return ProductData;
                }

                ProductData = GetRunTimeLicenseNativeFromDomain(p, null);
                if (ProductData != null)
                {
                    if (p.AllowLicenseInLibrary)
                    {
                        return ProductData;
                    }

                    string Features = ProductData.Features;
                    if (!string.IsNullOrEmpty(Features) && Features.Contains("[plugin-lic]"))
                    {
                        return ProductData;
                    }
                }

                return null;
            }

            return GetRunTimeLicenseNativeFromDomain(p, null);
        }

        /// <summary>
        /// Returns the first non-null result in the order GetAssemblies gives.
        /// </summary>
        private static ProductLicense<TProduct> GetRunTimeLicenseNativeFromDomain(TProduct p, Assembly BaseAssembly)
        {
            Assembly[] AllAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly OneAssembly in AllAssemblies)
            {
                ProductLicense<TProduct> ProductData = GetRunTimeLicenseNativeCore(p, OneAssembly, BaseAssembly);
                if (ProductData != null)
                {
                    return ProductData;
                }
            }
            return null;
        }

        /// <summary>
        /// Skips dynamic assemblies, then tries each resource ending in .gclicx until one yields a
        /// license; an exception on one resource is swallowed so the next is tried.
        /// </summary>
        private static ProductLicense<TProduct> GetRunTimeLicenseNativeCore(TProduct p, Assembly FileAssembly, Assembly BaseAssembly)
        {
            ProductLicense<TProduct> RuntimeLicense = null;

            if (FileAssembly.IsDynamic)
            {
                return RuntimeLicense;
            }

            foreach (string OneManifestResourceName in FileAssembly.GetManifestResourceNames())
            {
                if (OneManifestResourceName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The stream is disposed by the StreamReader in
                        // GetRunTimeLicenseNativeFromStream; a null stream throws there and is
                        // caught here.
                        Stream FileStream = FileAssembly.GetManifestResourceStream(OneManifestResourceName);
                        RuntimeLicense = GetRunTimeLicenseNativeFromStream(p, FileAssembly, BaseAssembly, FileStream);
                    }
                    catch { }

                    if (RuntimeLicense != null)
                    {
                        break;
                    }
                }
            }
            return RuntimeLicense;
        }

        /// <summary>
        /// Uses the first line that begins with the product Guid's default text form, ignoring
        /// case; no such line gives null.
        /// </summary>
        private static ProductLicense<TProduct> GetRunTimeLicenseNativeFromStream(TProduct p, Assembly FileAssembly, Assembly BaseAssembly, Stream ManifestResourceStream)
        {
            List<string> Lines = new List<string>();
            using (StreamReader reader = new StreamReader(ManifestResourceStream))
            {
                while (!reader.EndOfStream)
                {
                    Lines.Add(reader.ReadLine());
                }
            }

            string Guid = p.Guid.ToString();
            string MatchedLine = null;
            foreach (string OneLine in Lines)
            {
                if (!string.IsNullOrEmpty(OneLine) && OneLine.StartsWith(Guid, StringComparison.OrdinalIgnoreCase))
                {
                    MatchedLine = OneLine;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(MatchedLine))
            {
                return ParseNativeLicenseData(FileAssembly, BaseAssembly, MatchedLine);
            }
            return null;
        }

        private static ProductLicense<TProduct> ParseNativeLicenseData(Assembly FileAssembly, Assembly BaseAssembly, string MatchedLine)
        {
            // Expects five parts: Guid, a ToBinary date, a Base64 UTF-8 target name, and two
            // signing parts rejoined, so "g;5;QQ==;a;b" gives target "A" and signing data "a;b".
            string[] Raws = MatchedLine.Split(';');
            if (Raws.Length != 5)
            {
                return null;
            }

            DateTime Last = DateTime.FromBinary(long.Parse(Raws[1], CultureInfo.InvariantCulture));
            string AssemblyName = Encoding.UTF8.GetString(Convert.FromBase64String(Raws[2]));
            string SigningData = Raws[3] + ";" + Raws[4];

            // Falls back, when a base is given, to a target that names this assembly alone,
            // provided both assemblies share a public key token.
            if (VerifyTargetName(FileAssembly, BaseAssembly, AssemblyName))
            {
                return new ProductLicense<TProduct>(SigningData, true, Last);
            }
            else if (BaseAssembly != null && VerifyTargetName(FileAssembly, null, AssemblyName) && HasSamePublicKeyToken(FileAssembly, BaseAssembly))
            {
                return new ProductLicense<TProduct>(SigningData, true, Last);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// With a base, the required name must start with the base's public key token plus "." or
        /// else its simple name plus "."; that prefix is stripped. The rest must then equal this
        /// assembly's public key token or, failing that, a module or file name without .exe/.dll.
        /// Example: base "App" and "App.Lib.dll" leave "Lib.dll", compared as "Lib".
        /// </summary>
        private static bool VerifyTargetName(Assembly FileAssembly, Assembly BaseAssembly, string RequiredAssemblyName)
        {
            if (BaseAssembly != null)
            {
                bool SameName = false;
                string PublicKeyToken = GetAssemblyPublicKeyToken(BaseAssembly);
                if (!string.IsNullOrEmpty(PublicKeyToken))
                {
                    SameName = RemoveTargetPrefix(ref RequiredAssemblyName, PublicKeyToken);
                }
                if (!SameName)
                {
                    string Name = BaseAssembly.GetName().Name;
                    if (!string.IsNullOrEmpty(Name))
                    {
                        SameName = RemoveTargetPrefix(ref RequiredAssemblyName, Name);
                    }
                }
                if (!SameName)
                {
                    return false;
                }
            }

            string AssemblyPublicKeyToken = GetAssemblyPublicKeyToken(FileAssembly);
            if (!string.IsNullOrEmpty(AssemblyPublicKeyToken) && RequiredAssemblyName.Equals(AssemblyPublicKeyToken, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return VerifyTargetNameByFileName(FileAssembly, RequiredAssemblyName);
        }

        private static bool VerifyTargetNameByFileName(Assembly FileAssembly, string RequiredAssemblyName)
        {
            RequiredAssemblyName = RemoveFileSuffix(RequiredAssemblyName);

            // An entry assembly with an empty CodeBase is matched by the file name in the first
            // command-line argument, without suffix.
            if (string.IsNullOrEmpty(FileAssembly.GetName().CodeBase) && FileAssembly == Assembly.GetEntryAssembly())
            {
                //has dubious name
                if (string.Compare(RemoveFileSuffix(new System.IO.FileInfo(Environment.GetCommandLineArgs()[0]).Name), RequiredAssemblyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            foreach (Module OneModule in FileAssembly.GetLoadedModules())
            {
                string ModuleName = RemoveFileSuffix(OneModule.Name);
                // Names in angle brackets are not file names, so ScopeName is compared instead.
                if (ModuleName.StartsWith("<") && ModuleName.EndsWith(">"))
                {
                    ModuleName = RemoveFileSuffix(OneModule.ScopeName);
                }

                if (string.Compare(ModuleName, RequiredAssemblyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetAssemblyPublicKeyToken(Assembly Assembly)
        {
            try
            {
                byte[] PublicKeyToken = Assembly.GetName().GetPublicKeyToken();
                if (PublicKeyToken != null && PublicKeyToken.Length > 0)
                {
                    // Gives uppercase hex without dashes, e.g. bytes AB 01 become "AB01"; a null
                    // or empty token or any failure gives an empty string.
                    return BitConverter.ToString(PublicKeyToken).Replace("-", string.Empty);
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// False whenever the first assembly has no token, so two unsigned assemblies never count
        /// as sharing one.
        /// </summary>
        private static bool HasSamePublicKeyToken(Assembly FileAssembly, Assembly BaseAssembly)
        {
            string SourcePublicKeyToken = GetAssemblyPublicKeyToken(FileAssembly);
            if (!string.IsNullOrEmpty(SourcePublicKeyToken))
            {
                string TargetPublicKeyToken = GetAssemblyPublicKeyToken(BaseAssembly);
                if (string.Compare(SourcePublicKeyToken, TargetPublicKeyToken, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// An empty prefix counts as a match and leaves the name unchanged; otherwise only the
        /// prefix plus "." is stripped, ignoring case, so prefix "App" turns "app.Lib" into "Lib"
        /// but leaves "AppLib" alone.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string RequiredAssemblyName, string Prefix)
        {
            if (string.IsNullOrEmpty(Prefix))
            {
                return true;
            }

            string Pattern = Prefix + ".";
            if (RequiredAssemblyName.StartsWith(Pattern, StringComparison.OrdinalIgnoreCase))
            {
                RequiredAssemblyName = RequiredAssemblyName.Substring(Pattern.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes a single trailing .exe or .dll ignoring case, so "Lib.DLL" becomes "Lib".
        /// </summary>
        private static string RemoveFileSuffix(string Data)
        {
            if (Data.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || Data.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                Data = Data.Substring(0, Data.Length - 4);
            }
            return Data;
        }
        #endregion

        /// <summary>
        /// Wraps TProduct for the license context calls; each instance reports the product Guid as
        /// its AssemblyQualifiedName, giving WriteLicenseContext and ReadLicenseContext one name
        /// per product.
        /// </summary>
        private class ProductGuidType : TypeDelegator
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
            public ProductGuidType()
                : base(typeof(TProduct))
            {
            }

            public override string AssemblyQualifiedName
            {
                get
                {
                    TProduct p = new TProduct();
                    return p.Guid.ToString();
                }
            }
        }
    }
}
