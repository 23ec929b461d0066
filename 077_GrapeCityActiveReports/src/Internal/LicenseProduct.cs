/*
 * Checks signed license strings for a product type and reports the activation state, the days left
 * and the licensed details. LicenseValidator re-parses its stored string on every access. The
 * string is split at ';' into a payload and a signature, and LicenseCrypto checks the RSA
 * signature over the payload. Only then are the eleven base64 fields decoded into a LicenseRecord,
 * which must carry the product's Guid. VerifyLicense combines that record with a machine check at
 * design time and the day count from GetLeftDays to pick a state and a message, while LicenseLog
 * writes a separate dump of loaded assemblies.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Internal
{
    using RsaPublicKey = GrapeCity.ActiveReports.Web.Viewer.Internal.RsaPublicKey;
    /// <summary>
    /// Equality and hashing use only Guid, so instances with the same Guid but a different Name or
    /// Version are equal.
    /// </summary>
    internal abstract class LicenseProduct
    {
        ////////////////////////////////////////////////////////////////////////////////
        // Name and version information

        /// <summary>Product code (GUID)</summary>
        public abstract Guid Guid { get; }

        /// <summary>Product name</summary>
        public abstract string Name { get; }

        /// <summary>
        /// Product version
        /// </summary>
        public abstract Version Version { get; }


        ////////////////////////////////////////////////////////////////////////////////

        public virtual bool AllowLicenseInLibrary => false;

        /// <summary>Overrides Equals()</summary>
        public override bool Equals(object obj)
        {
            var other = obj as LicenseProduct;
            return other != null && this.Guid == other.Guid;
        }

        /// <summary>
        /// Overrides GetHashCode()
        /// </summary>
        public override int GetHashCode()
        {
            return this.Guid.GetHashCode();
        }
    }


    /// <summary>
    /// TProduct needs a parameterless constructor because a fresh instance is created whenever the
    /// product Guid is needed. Nothing is cached: State, LicenseText and every detail property
    /// re-parse and re-verify NativeData on each read.
    /// </summary>
    internal class LicenseValidator<TProduct> : LicenseBase<TProduct> where TProduct : LicenseProduct, new() 
    {
        /// <summary>
        /// Runs all of VerifyLicense and keeps only the state; LicenseText below does the same and
        /// keeps only the message.
        /// </summary>
        public ActivationState3 State
        {
            get
            {
                ActivationState3 runtimeState;
                string licenseText;
                VerifyLicense(out runtimeState, out licenseText);
                return runtimeState;
            }
        }

        /// <summary>
        /// Only an unexpired product activation counts; an activated trial is not valid here.
        /// </summary>
        public bool IsValid => State == ActivationState3.ProductActivated;

        public string LicenseText
        {
            get
            {
                ActivationState3 runtimeState;
                string licenseText;
                VerifyLicense(out runtimeState, out licenseText);
                return licenseText;
            }
        }

        /// <summary>
        /// These properties fall back to false or an empty string when the data is missing, has a
        /// bad signature, cannot be parsed or belongs to another product.
        /// </summary>
        public bool Trial => InnerData != null && InnerData.Trial;

        public string Edition => InnerData != null ? InnerData.Edition : string.Empty;

        public string Features => InnerData != null ? InnerData.Features : string.Empty;

        public string Domains => InnerData != null ? InnerData.Domains : string.Empty;

        public string SerialKey => InnerData != null ? InnerData.SerialKey : string.Empty;

        public string MachineName
        {
            get
            {
                if (InnerData == null)
                    return string.Empty;
                // For unlimited licenses the stored machine name is ignored and the current
                // machine's name is reported.
                return InnerData.Unlimited ? Environment.MachineName : InnerData.MachineName;
            }
        }

        /// <summary>
        /// info is the raw 'payload;signature' string. isRuntime selects the run-time or the
        /// design-time day limits, and baseDate feeds the expiry calculations.
        /// </summary>
        public LicenseValidator(string info, bool isRuntime, DateTime baseDate)
        {
            this.NativeData = info;
            this.IsRuntime = isRuntime;
            this.BaseDate = baseDate;
        }

        /// <summary>Saved native license data</summary>
        public string NativeData { get; private set; }

        public bool IsRuntime { get; private set; }

        /// <summary>License base date</summary>
        public DateTime BaseDate { get; private set; }

        ////////////////////////////////////////////////////////////////////////////////
        // License information

        private class LicenseRecord
        {
            public Guid ProductCode;
            public string SerialKey;
            public string MachineName;
            public bool Unlimited;
            public int ActivationDate;
            public bool Trial;
            /// <summary>
            /// DesignTimeLeft and RunTimeLeft use the same encoding, read by GetLeftDays. Zero
            /// means no expiry. A positive value is an absolute day number, like ActivationDate. A
            /// negative value is a number of days counted from a base date.
            /// </summary>
            public int DesignTimeLeft;
            public int RunTimeLeft;
            public string Edition;
            public string Features;
            public string Domains;
        }

        private LicenseRecord InnerData
        {
            get
            {
                // A record for another product is treated the same as no record.
                LicenseRecord data = Parse(NativeData);
                if (data == null)
                    return null;
                if (data.ProductCode != this.Product.Guid)
                    return null;
                return data;
            }
        }

        public TProduct Product => new TProduct();

        ////////////////////////////////////////////////////////////////////////////////


        private static LicenseRecord Parse(string s)
        {
            // Expects exactly one ';', with the payload before it and its base64 signature after
            // it. The signature is checked before any field is decoded, and errors while decoding
            // or parsing fields give null.
            if (string.IsNullOrEmpty(s))
                return null;
            var values = s.Split(';');
            if (values.Length != 2)
                return null;
            if (!LicenseCrypto.VerifySign(values[0], values[1]))
                return null;
            try
            {
                return ParseCore(values[0]);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The payload must split into exactly eleven comma-separated base64 fields, in the order
        /// of LicenseRecord. An empty field decodes to an empty string, which then fails
        /// Guid.Parse, bool.Parse or int.Parse for the typed fields.
        /// </summary>
        private static LicenseRecord ParseCore(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            var values = s.Split(',');
            if (values.Length != 11)
                return null;

            return new LicenseRecord
            {
                ProductCode = Guid.Parse(ConvertValue(values[0])),
                SerialKey = ConvertValue(values[1]),
                MachineName = ConvertValue(values[2]),
                Unlimited = bool.Parse(ConvertValue(values[3])),
                ActivationDate = int.Parse(ConvertValue(values[4]), CultureInfo.InvariantCulture),
                Trial = bool.Parse(ConvertValue(values[5])),
                DesignTimeLeft = int.Parse(ConvertValue(values[6]), CultureInfo.InvariantCulture),
                RunTimeLeft = int.Parse(ConvertValue(values[7]), CultureInfo.InvariantCulture),
                Edition = ConvertValue(values[8]),
                Features = ConvertValue(values[9]),
                Domains = ConvertValue(values[10])
            };
        }

        /// <summary>
        /// Each field is base64 of UTF-8 text and may lack '=' padding, because FromBase64 restores
        /// it.
        /// </summary>
        private static string ConvertValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return Encoding.UTF8.GetString(LicenseCrypto.FromBase64(value));
        }

        /// <summary>
        /// Turns an encoded day limit into the days left from today. Zero returns int.MaxValue, for
        /// which VerifyLicense prints no count. A base date more than one day in the future returns
        /// -1 for every limit. A negative limit counts -daysLeft days from baseDate, so a baseDate
        /// of today with daysLeft -30 gives 30.
        /// </summary>
        private static int GetLeftDays(DateTime baseDate, int daysLeft)
        {
            if (daysLeft == 0)
            {
                return int.MaxValue; // Perpetual since long, long ago...
            }

            if (baseDate > DateTime.Today.AddDays(1))
            {
                return -1; // Time droll detected.
            }

            if (daysLeft > 0)
            {
                // If the converted day is ten days after today the result is 10; on the expiry day
                // itself the result is 0, which still counts as not expired.
                return (ConvertDate(daysLeft) - DateTime.Today).Days;
            }

            return (baseDate + TimeSpan.FromDays(-daysLeft) - DateTime.Today).Days;
        }

        private static DateTime ConvertDate(int days)
        {
            return new DateTime(2000, 1, 1) + TimeSpan.FromDays(days);
        }

        /// <summary>
        /// Returns -1 when there is no usable record. Otherwise a run-time validator pairs
        /// RunTimeLeft with GetRunTimeBaseDate, and a design-time validator pairs DesignTimeLeft
        /// with GetDesignTimeBaseDate.
        /// </summary>
        public int GetLeftDays()
        {
            var data = InnerData;
            if (data == null)
            {
                return -1;
            }

            return GetLeftDays(
                    IsRuntime ?
                    GetRunTimeBaseDate(data) : GetDesignTimeBaseDate(data),
                    IsRuntime ? data.RunTimeLeft : data.DesignTimeLeft
                    );
        }

        /// <summary>Calculates the runtime base date</summary>
        private DateTime GetRunTimeBaseDate(LicenseRecord data)
        {
            // Returns the earlier of BaseDate and the design-time deadline, so a negative
            // RunTimeLeft is counted from whichever comes first. For unlimited records, or a
            // DesignTimeLeft of zero, the deadline stays at MaxValue and BaseDate is returned.
            DateTime date = this.BaseDate;
            DateTime deadLine = DateTime.MaxValue;
            if (!data.Unlimited)
            {
                if (data.DesignTimeLeft > 0)
                {
                    deadLine = ConvertDate(data.DesignTimeLeft);
                }

                else if (data.DesignTimeLeft < 0)
                {
                    // A negative DesignTimeLeft counts from activation: activation day 100 and
                    // DesignTimeLeft -30 put the deadline at day 130.
                    deadLine = ConvertDate(data.ActivationDate) + TimeSpan.FromDays(-data.DesignTimeLeft);
                }
            }
            return deadLine > date ? date : deadLine;
        }

        /// <summary>Calculates the design-time base date</summary>
        private DateTime GetDesignTimeBaseDate(LicenseRecord data)
        {
            // Design-time limits count from the activation date. For unlimited records a later
            // BaseDate is used instead, unless its year is 2050 or later.
            DateTime activationDate = ConvertDate(data.ActivationDate);
            if (data.Unlimited)
            {
                if (this.BaseDate > activationDate && this.BaseDate.Year < 2050)
                {
                    return this.BaseDate;
                }
            }

            return activationDate;
        }


        /// <summary>
        /// The checks run in this order. An empty string gives NoLicense, and an unusable or
        /// foreign record gives InvalidLicense. At design time, a record that is not unlimited must
        /// match the machine. Finally the day count chooses between the trial and product states.
        /// </summary>
        public void VerifyLicense(out ActivationState3 state, out string message)
        {
            var product = new TProduct();

            if (string.IsNullOrEmpty(NativeData))
            {
                state = ActivationState3.NoLicense;
                message = "No License";
                return;
            }

            // Both outputs are preset so that each early return below reports InvalidLicense.
            state = ActivationState3.InvalidLicense;
            message = "Invalid License";

            var data = InnerData;
            if (data == null || data.ProductCode != product.Guid)
            {
                return;
            }

            if (!IsRuntime && !data.Unlimited)
            {
                // A name starting with '**' is a hashed binding, and the current machine's hash
                // must follow in uppercase hex. A '-build' suffix also requires the license
                // compiler to be the entry assembly. Any other name must equal the machine name
                // exactly, case-sensitively.
                if (data.MachineName.StartsWith("**"))
                {
                    if (!data.MachineName.StartsWith($"**{GetMachineNameHash():X}"))
                        return;
                    if (data.MachineName.EndsWith("-build") && !IsLicenseCompiling())
                        return;
                }
                else
                {
                    if (data.MachineName != Environment.MachineName)
                        return;
                }
            }

            // The license counts as expired only when the count is negative; int.MaxValue leaves
            // the days-left text out of the message.
            int daysLeft = GetLeftDays();
            bool expired = daysLeft < 0;
            var daysLeftText = daysLeft == int.MaxValue ? ""
                : string.Format(CultureInfo.InvariantCulture, " ({0} days left)", daysLeft);
            if (data.Trial)
            {
                state = expired ? ActivationState3.TrialExpired : ActivationState3.TrialActivated;
                message = expired ? "Trial License, Expired" : "Trial License, Activated" + daysLeftText;
            }
            else
            {
                state = expired ? ActivationState3.ProductExpired : ActivationState3.ProductActivated;
                message = expired ? "Product License, Expired" : "Product License, Activated" + daysLeftText;
            }
        }

        /// <summary>
        /// Folds the machine name into one value from 0 to 15. Each character is shifted left by
        /// its index, ORed with its own right shift by 16 minus the index, and XORed into a short.
        /// The result is XORed with itself shifted right by four, and the low four bits are kept.
        /// For a name "A" (65): 65, then 4 XOR 65 = 69, then 69 AND 15 = 5.
        /// </summary>
        private static int GetMachineNameHash()
        {
            var machineName = Environment.MachineName;
            short result = 0;
            for (int i = 0; i < machineName.Length; ++i)
            {
                var c = (short)machineName[i];
                result ^= (short)((c << i) | (c >> (16 - i)));
            }
            result = (short)((result >> 4) ^ result);
            result &= 0x0f;
            return result;
        }

        /// <summary>Is the entry assembly the license compiler (lc)?</summary>
        private static bool IsLicenseCompiling()
        {
            // Returns true only when the entry assembly's full name starts with 'lc' and ends with
            // the given public key token, both compared case-insensitively. It returns false when
            // there is no managed entry assembly.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                var foo = assembly.FullName;
                if (foo != null && foo.StartsWith("lc", StringComparison.OrdinalIgnoreCase)
                    && foo.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Class to support license processing specific for ActiveReports
    /// </summary>
    internal static class LicenseCrypto
    {
        /// <summary>
        /// A new key is built on each read. GcPublicKey below returns the same modulus and exponent
        /// in the shape RsaVerifier imports.
        /// </summary>
        private static RSAParameters PublicKey
        {
            get
            {
                return new RSAParameters
                {
                    Modulus = FromBase64("+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }


        private static RsaPublicKey GcPublicKey
        {
            get
            {
                return new RsaPublicKey
                {
                    Modulus = FromBase64("+US+f7+816LsJEa/Gd0daNSWKehDM7uF72OpCHfSECbjX9WlrrOxIq8kOgIVxkDfJeWmP6OwZw9Xn+VJa8Sxze7jKUopRH1awfK1p+RiQnOcmqUpi4GTUHK+6F9nSc/Y0T5H7pgDNSk8CkB/LwfaaCj0FmrEXns8fguG2l3VrCU="),
                    Exponent = FromBase64("AQAB")
                };
            }
        }

        /// <summary>
        /// Verifies a digital signature
        /// </summary>
        /// <param name="textdata">plain-text data to be verified</param>        
        /// <param name="signature">signature encoded in base64</param>
        /// <returns>true if the correct data and sign are matched</returns>
        public static bool VerifySign(string textdata, string signature)
        {
            // On WebAssembly or browser runtimes the check goes through RsaVerifier. Elsewhere
            // RSA.Create checks the payload's UTF-8 bytes against the decoded signature, using
            // SHA-256 with PKCS#1 v1.5 padding.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("WEBASSEMBLY"))
                || RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                var rsaWeb = new RsaVerifier();
                rsaWeb.ImportParameters(GcPublicKey);
                return rsaWeb.VerifyData(Encoding.UTF8.GetBytes(textdata), FromBase64(signature));
            }
            else
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportParameters(PublicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(textdata), FromBase64(signature), HashAlgorithmName.SHA256
                        , RSASignaturePadding.Pkcs1);
                }
            }
        }

        /// <summary>
        /// Encode a bytes array into a Base64 string.
        /// </summary>
        /// <param name="bytes">bytes array that will be encoded in Base64</param>
        /// <returns>Base64 encoded string</returns>
        /// <remarks>
        /// Trailing '=' characters are removed to make an URL-compatible Base64
        /// </remarks>
        public static string ToBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=');
        }

        /// <summary>
        /// Decodes a Base64 string into a bytes array.
        /// </summary>
        /// <param name="encodedString">Base64 encoded string</param>
        /// <returns>bytes array decoded from Base64 string</returns>
        public static byte[] FromBase64(string encodedString)
        {
            if (String.IsNullOrEmpty(encodedString))
            {
                return new byte[0];
            }

            // Restores the padding that ToBase64 strips: a 6-character input gets two '=' to reach
            // 8. Null or empty input gives an empty array.
            if ((encodedString.Length % 4) != 0)
            {
                int fillerLength = 4 - (encodedString.Length % 4);
                encodedString += new String('=', fillerLength);
            }

            return Convert.FromBase64String(encodedString);
        }
    }

    /// <summary>
    /// GCFolder must be set before IsEnabled or Write is called, since Path.Combine throws on null.
    /// The IsEnabled result is cached after the first check, so a log directory created later is
    /// ignored for the rest of the process.
    /// </summary>
    internal static class LicenseLog
    {
        /// <summary>Folder that holds the log directory</summary>
        public static string GCFolder;

        private static bool? isEnabled;
        public static bool IsEnabled()
        {
            if (isEnabled == null)
            {
                string gclmPath = System.IO.Path.Combine(GCFolder, "gclm", "log");
                isEnabled = System.IO.Directory.Exists(gclmPath);
            }
            return (bool)isEnabled;
        }

        public static void Write(LicenseProduct product)
        {
            // Each file is named by the local time to the second. Two calls within one second use
            // the same name, and File.CreateText overwrites the earlier file.
            var stream = System.IO.File.CreateText(
                System.IO.Path.Combine(GCFolder, "gclm", "log",
                $"{DateTime.Now:yyMMddHHmmss}.log"));
            stream.WriteLine($"Product: {product.Name}, {product.Version}, {product.Guid}");
            stream.WriteLine($"Entry Assembly: {GetAssemblyName(Assembly.GetEntryAssembly())}");
            stream.WriteLine($"Calling Assembly: {GetAssemblyName(Assembly.GetCallingAssembly())}");
            stream.WriteLine($"Executing Assembly: {GetAssemblyName(Assembly.GetExecutingAssembly())}");
            stream.WriteLine(new string('-', 80));

            // WriteAssembly writes an exception for one assembly into the log, and the loop
            // continues.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                WriteAssembly(stream, assembly);
            }
            stream.Close();
        }

        private static void WriteAssembly(System.IO.StreamWriter stream, Assembly assembly)
        {
            try
            {
                stream.WriteLine("- " + assembly.GetName());
                if (assembly.IsDynamic)
                {
                    stream.WriteLine("  - [Dynamic]");
                }
                else
                {
                    stream.WriteLine("  - Modules");
                    foreach (var module in assembly.Modules)
                    {
                        stream.WriteLine($"    - {module.Name}({module.ScopeName})");
                    }

                    stream.WriteLine("  - Resources");
                    foreach (var resName in assembly.GetManifestResourceNames())
                    {
                        // Only license resources are dumped, as base64 of their raw bytes.
                        if (resName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) || resName.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                            stream.WriteLine($"    - {resName}= {GetResource(assembly, resName)}");
                    }
                }
            }
            catch (Exception ex)
            {
                stream.WriteLine($"- Exception:{ex.GetType()}");
                stream.WriteLine(ex.Message);
                stream.WriteLine(ex.StackTrace);
                return;
            }
        }

        /// <summary>
        /// Prints '[null]' for a missing assembly, since GetEntryAssembly can return null.
        /// </summary>
        private static string GetAssemblyName(Assembly assembly)
        {
            return assembly?.GetName()?.ToString() ?? "[null]";
        }

        private static string GetResource(Assembly assembly, string name)
        {
            var stream = assembly.GetManifestResourceStream(name);
            using (var reader = new System.IO.BinaryReader(stream))
            {
                return Convert.ToBase64String(reader.ReadBytes((int)stream.Length));
            }

        }

    }
}
