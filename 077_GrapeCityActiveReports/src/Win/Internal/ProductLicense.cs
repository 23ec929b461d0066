/*
 * Holds a serial string and works out its license state on demand. The serial is
 * "payload;signature". InnerData verifies the signature through LicenseCrypto, decodes eleven
 * comma-separated base64 fields into LicenseData, and rejects a product code other than T's Guid.
 * VerifyLicense adds a machine-name check for design-time licenses and a day count from
 * GetLeftDays, using BaseDate supplied by the loader. Nothing is cached, so every property read
 * repeats parsing and signature verification.
 */
using System;
using System.Globalization;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Win.Internal
{
    /// <summary>
    /// Contains license state information.
    /// </summary>
    /// <typeparam name="T"> GrapeCity product license activator. </typeparam>
    internal class ProductLicense<T> : LicenseBase<T> where T : ProductBase, new()
    {
        /// <summary>
        /// State and LicenseText each run a full VerifyLicense, so reading both checks the
        /// signature twice.
        /// </summary>
        public ActivationState State { get { ActivationState state; string text; VerifyLicense(out state, out text); return state; } }

        public bool IsValid { get { return this.State == ActivationState.ProductActivated; } }

        public string LicenseText { get { ActivationState state; string text; VerifyLicense(out state, out text); return text; } }

        public bool Trial { get { var data = this.InnerData; return data != null && data.Trial; } }

        public string Edition { get { return this.InnerData != null ? this.InnerData.Edition : string.Empty; } }

        public string Features { get { return this.InnerData != null ? this.InnerData.Features : string.Empty; } }

        public string Domains { get { return this.InnerData != null ? this.InnerData.Domains : string.Empty; } }

        public string SerialKey { get { return this.InnerData != null ? this.InnerData.SerialKey : string.Empty; } }

        /// <summary>
        /// An Unlimited license reports the current machine's name instead of the name stored in
        /// it.
        /// </summary>
        public string MachineName
        {
            get
            {
                if (this.InnerData == null)
                    return string.Empty;
                if (this.InnerData.Unlimited)
                    return Environment.MachineName;
                else
                    return this.InnerData.MachineName;
            }
        }

        /// <summary>
        /// Creates new instance of the class GrapeCity.ActiveReports.Win.Internal.ProductLicense.
        /// </summary>
        public ProductLicense(string serialKey, bool isRuntime, DateTime baseDate)
        {
            this.NativeData = serialKey;
            this.IsRuntime = isRuntime;
            this.BaseDate = baseDate;
        }

        public string NativeData { get; private set; }

        public bool IsRuntime { get; private set; }

        public DateTime BaseDate { get; private set; }

        private LicenseData InnerData
        {
            get
            {
                // Re-parsed on every access. A bad signature, bad format or product mismatch
                // yields null, which callers treat as having no license data.
                LicenseData data = Parse(this.NativeData);
                if (data == null)
                    return null;
                if (data.ProductCode != this.Product.Guid)
                    return null;
                return data;
            }
        }

        public T Product
        {
            get { return new T(); }
        }

        private static LicenseData Parse(string serialData)
        {
            if (string.IsNullOrEmpty(serialData))
                return null;
            string[] items = serialData.Split(';');
            // Exactly two ';' parts are required, and the signature covers only the first.
            if (items.Length != 2)
                return null;
            if (!LicenseCrypto.VerifySign(items[0], items[1]))
                return null;
            try
            {
                return ParseCore(items[0]);
            }
            catch
            {
                return null;
            }
        }

        private static LicenseData ParseCore(string serialData)
        {
            if (string.IsNullOrEmpty(serialData))
                return null;
            string[] items = serialData.Split(',');
            // Field order: product Guid, serial key, machine name, Unlimited, activation day,
            // Trial, design-time days, run-time days, edition, features, domains. A bool or int
            // parse failure throws, and Parse turns it into null.
            if (items.Length != 11)
                return null;
            var data = new LicenseData
            {
                ProductCode = new Guid(ConvertValue(items[0])),
                SerialKey = ConvertValue(items[1]),
                MachineName = ConvertValue(items[2]),
                Unlimited = bool.Parse(ConvertValue(items[3])),
                ActivationDate = int.Parse(ConvertValue(items[4]), CultureInfo.InvariantCulture),
                Trial = bool.Parse(ConvertValue(items[5])),
                DesignTimeLeft = int.Parse(ConvertValue(items[6]), CultureInfo.InvariantCulture),
                RunTimeLeft = int.Parse(ConvertValue(items[7]), CultureInfo.InvariantCulture),
                Edition = ConvertValue(items[8]),
                Features = ConvertValue(items[9]),
                Domains = ConvertValue(items[10]),
            };
            return data;
        }

        private static string ConvertValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return System.Text.Encoding.UTF8.GetString(LicenseCrypto.FromBase64(value));
        }

        /// <summary>
        /// A count of 0 means no limit and returns int.MaxValue. A targetDate more than one day
        /// ahead returns -1, which counts as expired. A positive count is an absolute end day after
        /// 2000-01-01, so count 1 ends on 2000-01-02. A negative count is a period starting at
        /// targetDate, so count -30 with a targetDate ten days ago leaves 20.
        /// </summary>
        private static int GetLeftDays(DateTime targetDate, int count)
        {
            if (count == 0)
                return int.MaxValue;
            if (targetDate > DateTime.Today.AddDays(1))
                return -1;
            if (count > 0)
                return (ConvertDate(count) - DateTime.Today).Days;
            else
                return (targetDate + TimeSpan.FromDays(-count) - DateTime.Today).Days;
        }

        private static DateTime ConvertDate(int days)
        {
            return new DateTime(2000, 1, 1) + TimeSpan.FromDays(days);
        }

        public int GetLeftDays()
        {
            var data = this.InnerData;
            if (data == null)
                return -1;
            return GetLeftDays(
                this.IsRuntime ? this.GetRunTimeBaseDate(data) : this.GetDesignTimeBaseDate(data),
                this.IsRuntime ? data.RunTimeLeft : data.DesignTimeLeft);
        }

        /// <summary>
        /// Picks the earlier of BaseDate and the design-time end. That end is day DesignTimeLeft
        /// after 2000-01-01 when positive, or -DesignTimeLeft days after activation when negative.
        /// Unlimited licenses and a zero design-time count leave DateTime.MaxValue, so BaseDate
        /// wins. Example: activation day 100 with DesignTimeLeft -30 gives 2000-01-01 plus 130
        /// days.
        /// </summary>
        private DateTime GetRunTimeBaseDate(LicenseData data)
        {
            var baseDate = this.BaseDate;
            var designBaseDate = DateTime.MaxValue;
            if (!data.Unlimited)
            {
                if (data.DesignTimeLeft > 0)
                {
                    designBaseDate = ConvertDate(data.DesignTimeLeft);
                }
                else if (data.DesignTimeLeft < 0)
                {
                    designBaseDate = ConvertDate(data.ActivationDate) + TimeSpan.FromDays(-data.DesignTimeLeft);
                }
            }
            return designBaseDate < baseDate ? designBaseDate : baseDate;
        }

        /// <summary>
        /// Unlimited licenses start from BaseDate when it is later than the activation date and
        /// before year 2050; every other case starts from the activation date.
        /// </summary>
        private DateTime GetDesignTimeBaseDate(LicenseData data)
        {
            var activationDate = ConvertDate(data.ActivationDate);
            if (data.Unlimited)
            {
                if (this.BaseDate > activationDate)
                {
                    if (this.BaseDate.Year < 2050)
                        return this.BaseDate;
                }
            }
            return activationDate;
        }

        /// <summary>
        /// An empty serial gives NoLicense; otherwise the state starts as InvalidLicense and stays
        /// so if any check below returns early.
        /// </summary>
        public void VerifyLicense(out ActivationState state, out string licenseText)
        {
            var product = (ProductBase)new T();

            if (string.IsNullOrEmpty(this.NativeData))
            {
                state = ActivationState.NoLicense;
                licenseText = "No License";
                return;
            }
            state = ActivationState.InvalidLicense;
            licenseText = "Invalid License";

            var data = this.InnerData;
            if (data == null || data.ProductCode != product.Guid)
                return;

            // Only design-time, non-Unlimited licenses are bound to a machine. A stored name
            // starting with "**" must continue with this machine's one-hex-digit name hash, so
            // hash 10 needs "**A", and a "-build" suffix also requires IsLicenseCompiling. Any
            // other stored name must equal Environment.MachineName exactly.
            if (!this.IsRuntime && !data.Unlimited)
            {
                if (data.MachineName.StartsWith("**"))
                {
                    if (!data.MachineName.StartsWith(string.Format("**{0:X}", GetMachineNameHash())))
                        return;
                    if (data.MachineName.EndsWith("-build") && !IsLicenseCompiling())
                        return;
                }
                else if (data.MachineName != Environment.MachineName)
                {
                    return;
                }
            }
            var leftDays = this.GetLeftDays();
            var expired = leftDays < 0;
            // With no day limit the text carries no count; otherwise it reads, for example,
            // "Product License, Activated (20 days left)".
            string daysLeft = leftDays == int.MaxValue ? "" : string.Format(CultureInfo.InvariantCulture, " ({0} days left)", leftDays);

            if (data.Trial)
            {
                state = expired ? ActivationState.TrialLicenseExpired : ActivationState.TrialLicenseActivated;
                licenseText = expired ? "Trial License, Expired" : "Trial License, Activated" + daysLeft;
            }
            else
            {
                state = expired ? ActivationState.ProductLicenseExpired : ActivationState.ProductLicenseActivated;
                licenseText = expired ? "Product License, Expired" : "Product License, Activated" + daysLeft;
            }
        }

        /// <summary>
        /// Mixes each character in with left and right shifts by its index, then folds the high
        /// bits down and masks with 0xf, so the result is always 0 to 15.
        /// </summary>
        private static int GetMachineNameHash()
        {
            var machineName = Environment.MachineName;
            short hash = 0;
            for (int i = 0; i < machineName.Length; i++)
            {
                short c = (short)machineName[i];
                hash ^= (short)((c << i) | (c >> (16 - i)));
            }
            hash = (short)((short)(hash >> 4 ^ hash) & 0xf);
            return hash;
        }

        /// <summary>
        /// True only when the entry assembly's full name starts with "lc" and ends with the given
        /// PublicKeyToken, both compared ignoring case.
        /// </summary>
        private static bool IsLicenseCompiling()
        {
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            if (asm != null)
            {
                var asmName = asm.FullName;
                if (asmName != null
                    && asmName.StartsWith(@"lc", StringComparison.OrdinalIgnoreCase)
                    && asmName.EndsWith(@"PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decoded payload, filled in the field order of ParseCore; ActivationDate and positive day
        /// counts are day numbers after 2000-01-01, converted by ConvertDate.
        /// </summary>
        private class LicenseData
        {
            public Guid ProductCode;
            public string SerialKey;
            public string MachineName;
            public bool Unlimited;
            public int ActivationDate;
            public bool Trial;
            public int DesignTimeLeft;
            public int RunTimeLeft;
            public string Edition;
            public string Features;
            public string Domains;
        }
    }
}
