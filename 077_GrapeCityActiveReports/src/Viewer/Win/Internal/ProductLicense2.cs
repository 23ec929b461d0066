using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal {
    /// <summary>
    /// Processes license information for a product.
    /// </summary>
    internal class ProductLicense2<T0> : LicenseBase3<T0> where T0 : LicenseDefinition, new() {
        /// <summary>
        /// Returns License Activation State.
        /// </summary>
        public ActivationState2 State {
            // Nothing is cached, so each read parses the data and checks the signature again.
            get {
                ActivationState2 state;
                string licenseText;
                VerifyLicense(out state, out licenseText);
                return state;
            }
        }

        /// <summary>
        /// Returns a value that indicates whether it is activated already.
        /// </summary>
        public bool IsValid {
            // Only a product licence that has not expired counts; an activated trial returns
            // false.
            get {
                return State == ActivationState2.ProductActivated;
            }
        }

        /// <summary>
        /// Returns License Text.
        /// </summary>
        public string LicenseText {
            get {
                ActivationState2 state;
                string licenseText;
                VerifyLicense(out state, out licenseText);
                return licenseText;
            }
        }

        /// <summary>
        /// Returns a value that indicates whether the license is a trial license.
        /// </summary>
        public bool Trial {
            // InnerData parses and verifies on every access, so each of these properties repeats
            // that work.
            get {
                return InnerData != null && (InnerData).Trial;
            }
        }

        /// <summary>
        /// Returns Product Edition.
        /// </summary>
        public string Edition {
            // Returns an empty string when the data is missing, badly signed, fails to parse or
            // belongs to another product.
            get {
                if (InnerData != null) {
                    return InnerData.Edition;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns Product Features.
        /// </summary>
        public string Features {
            get {
                if (InnerData != null) {
                    return InnerData.Features;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns Product Domains.
        /// </summary>
        public string Domains {
            get {
                if (InnerData != null) {
                    return InnerData.Domains;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns Product Serial Key.
        /// </summary>
        public string SerialKey {
            get {
                if (InnerData != null) {
                    return InnerData.SerialKey;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the machine name the license is bound to.
        /// </summary>
        public string MachineName {
            get {
                if (InnerData == null) {
                    return string.Empty;
                }
                // Unlimited licences are not bound to a machine, so the current machine name is
                // reported in place of the stored one.
                if ((InnerData).Unlimited) {
                    return System.Environment.MachineName;
                }
                return InnerData.MachineName;
            }
        }

        /// <summary>
        /// Creates a new object in the <see cref="ProductLicense2{T0}"/> class using the specified license data.
        /// </summary>
        /// <param name="nativeData">A license data.</param>
        /// <param name="isRuntime">Specifies whether a usage is running time.</param>
        /// <param name="baseDate">A base date for the license.</param>
        public ProductLicense2(string nativeData, bool isRuntime, DateTime baseDate) {
            this.NativeData = nativeData;
            this.IsRuntime = isRuntime;
            this.BaseDate = baseDate;
        }

        /// <summary>
        /// Returns a value that indicates a license string.
        /// </summary>
        public string NativeData { get; private set; }

        /// <summary>
        /// Returns a value that indicates a usage is running time.
        /// </summary>
        public bool IsRuntime { get; private set; }

        /// <summary>
        /// Returns a date to become available for license before actual expiry date.
        /// </summary>
        public DateTime BaseDate { get; private set; }

        /// <summary>
        /// Null when the data is empty, is not exactly "payload;signature", fails the signature
        /// check, fails to parse, or carries a different product GUID.
        /// </summary>
        private LicenseData InnerData {
            get {
                var data = Parse(NativeData);
                if (data == null) {
                    return null;
                }
                if (data.ProductCode != Product.Guid) {
                    return null;
                }
                return data;
            }
        }

        /// <summary>
        /// Returns a product information.
        /// </summary>
        public T0 Product {
            get {
                return new T0();
            }
        }

        /// <summary>
        /// Parses license data and gets single product data.
        /// </summary>
        /// <param name="data">License data.</param>
        /// <returns>A product data or null.</returns>
        private static LicenseData Parse(string data) {
            if (string.IsNullOrEmpty(data)) {
                return null;
            }

            // Any extra ';' gives more than two parts and rejects the licence; base64 fields
            // cannot contain ';'.
            var parts = data.Split(';');
            if (parts.Length != 2) {
                return null;
            }

            // The signature covers the UTF-8 bytes of the payload text as stored, before the
            // fields are base64-decoded.
            if (!LicenseSignature.VerifySign(parts[0], parts[1])) {
                return null;
            }

            // A malformed GUID, bool or int field throws in ParseCore and is treated like an
            // invalid licence.
            try {
                return ParseCore(parts[0]);
            }
            catch {
                // Ignore parse error.
                return null;
            }
        }

        /// <summary>
        /// Parses license data and gets single product data.
        /// </summary>
        /// <param name="data">License data.</param>
        /// <returns>A product data or null.</returns>
        private static LicenseData ParseCore(string data) {
            const char sep = ',';

            if (string.IsNullOrEmpty(data)) {
                return null;
            }

            // Exactly 11 comma-separated base64 fields, in the order assigned below.
            var parts = data.Split(sep);
            if (parts.Length != 11) {
                return null;
            }

            // An empty field decodes to an empty string, so the GUID, bool and int fields then
            // throw. Ints use the invariant culture.
            var result = new LicenseData {
                ProductCode = Guid.Parse(ConvertValue(parts[0])),
                SerialKey = ConvertValue(parts[1]),
                MachineName = ConvertValue(parts[2]),
                Unlimited = bool.Parse(ConvertValue(parts[3])),
                ActivationDate = int.Parse(ConvertValue(parts[4]), CultureInfo.InvariantCulture),
                Trial = bool.Parse(ConvertValue(parts[5])),
                DesignTimeLeft = int.Parse(ConvertValue(parts[6]), CultureInfo.InvariantCulture),
                RunTimeLeft = int.Parse(ConvertValue(parts[7]), CultureInfo.InvariantCulture),
                Edition = ConvertValue(parts[8]),
                Features = ConvertValue(parts[9]),
                Domains = ConvertValue(parts[10])
            };

            return result;
        }

        /// <summary>
        /// Parse encoded string.
        /// </summary>
        /// <param name="data">Encoded string.</param>
        /// <returns>Decoded string.</returns>
        private static string ConvertValue(string data) {
            if (string.IsNullOrEmpty(data)) {
                return string.Empty;
            }
            // Fields may have their '=' padding stripped; FromBase64 restores it.
            var utf8Data = LicenseSignature.FromBase64(data);
            return Encoding.UTF8.GetString(utf8Data);
        }

        /// <summary>
        /// Gets the number of days left.
        /// </summary>
        /// <param name="activationDate">The activate date.</param>
        /// <param name="dayCount">The remained day count to expire from origin expire date.</param>
        /// <returns>The number of days left.</returns>
        private static int GetLeftDays(DateTime activationDate, int dayCount) {
            // Unlimited
            if (dayCount == 0) {
                // int.MaxValue means no expiry; VerifyLicense then leaves out the "days left"
                // text.
                return int.MaxValue;
            }

            // For trial in the eval period
            if (activationDate > DateTime.Today.AddDays(1d)) {
                // An activation date more than one day after today gives -1, which callers treat
                // as expired.
                return -1;
            }

            // Positive or Zero number: Absolute expire date
            if (dayCount > 0) {
                // dayCount counts days from the ConvertDate origin. For example, 366 is one year
                // after that origin, so with today 10 days before it the result is 10.
                return (ConvertDate(dayCount) - DateTime.Today).Days;
            }

            // Negative number: Relative expire date
            return ((activationDate + TimeSpan.FromDays(-dayCount)) - DateTime.Today).Days;
        }

        /// <summary>
        /// Convert from the day count of the expire date to the DateTime format.
        /// </summary>
        /// <param name="dayCount">The day count of the expire date.</param>
        /// <returns>DateTime format of the expire date.</returns>
        private static DateTime ConvertDate(int dayCount) {
            // This is the shared origin for ActivationDate and for positive DesignTimeLeft and
            // RunTimeLeft values.
            return new DateTime(2000, 1, 1) + TimeSpan.FromDays(dayCount);
        }

        /// <summary>
        /// Gets the number of days left.
        /// </summary>
        /// <returns>The number of days left.</returns>
        public int GetLeftDays() {
            var data = InnerData;
            if (data == null) {
                return -1;
            }

            // Run time measures from the stored base date, capped by the end of design time.
            // Design time measures from the activation date.
            return GetLeftDays(IsRuntime ?
                GetRunTimeBaseDate(data) : GetDesignTimeBaseDate(data),
                IsRuntime ? data.RunTimeLeft : data.DesignTimeLeft);
        }

        /// <summary>
        /// Returns the earlier of BaseDate and the design-time expiry. For example, with
        /// DesignTimeLeft -30 and BaseDate 100 days after activation, the result is activation + 30
        /// days. Unlimited licences, or DesignTimeLeft 0, keep BaseDate.
        /// </summary>
        private DateTime GetRunTimeBaseDate(LicenseData data) {
            var baseDate = BaseDate;
            var limitDate = DateTime.MaxValue;
            if (!data.Unlimited) {
                if (data.DesignTimeLeft > 0) {
                    limitDate = ConvertDate(data.DesignTimeLeft);
                }
                else if (data.DesignTimeLeft < 0) {
                    limitDate = ConvertDate(data.ActivationDate) + TimeSpan.FromDays(-data.DesignTimeLeft);
                }
            }
            return (limitDate > baseDate) ? baseDate : limitDate;
        }

        /// <summary>
        /// For unlimited licences a later BaseDate replaces the activation date, but only when its
        /// year is below 2050.
        /// </summary>
        private DateTime GetDesignTimeBaseDate(LicenseData data) {
            var baseDate = ConvertDate(data.ActivationDate);
            if (data.Unlimited) {
                if (BaseDate > baseDate) {
                    if (BaseDate.Year < 2050) {
                        return BaseDate;
                    }
                }
            }
            return baseDate;
        }

        /// <summary>
        /// Verifies the license state.
        /// </summary>
        /// <param name="state">[out] Returns License Activation State.</param>
        /// <param name="licenseText">[out] Returns License Text.</param>
        public void VerifyLicense(out ActivationState2 state, out string licenseText) {
            // Empty data reports NoLicense; data that is present but unusable reports
            // InvalidLicense.
            var expectedProduct = new T0();
            if (string.IsNullOrEmpty(NativeData)) {
                state = ActivationState2.NoLicense;
                licenseText = "No License";
                return;
            }

            state = ActivationState2.InvalidLicense;
            licenseText = "Invalid License";
            var data = InnerData;
            if (data == null) {
                return;
            }
            if (data.ProductCode != expectedProduct.Guid) {
                return;
            }

            // Run-time use and unlimited licences skip the machine check.
            if (!IsRuntime && !data.Unlimited) {
                // A "**" prefix binds the licence to the one-hex-digit machine-name hash instead
                // of the exact name. A "-build" suffix also requires IsLicenseCompiling.
                if (data.MachineName.StartsWith("**")) {
                    if (!(data.MachineName.StartsWith(string.Format("**{0:X}", GetMachineNameHash())))) {
                        return;
                    }
                    if (data.MachineName.EndsWith("-build") && !IsLicenseCompiling()) {
                        return;
                    }
                }
                else if (data.MachineName != System.Environment.MachineName) {
                    return;
                }
            }

            // Any negative count means expired, including -1 for missing data or a future
            // activation.
            var leftDays = GetLeftDays();
            var expired = leftDays < 0;
            var leftText = leftDays == int.MaxValue ? "" : string.Format(CultureInfo.InvariantCulture, " ({0} days left)", leftDays);
            if (data.Trial) {
                state = expired ? ActivationState2.TrialExpired : ActivationState2.TrialActivated;
                // By precedence, leftText is appended only to the activated text.
                licenseText = expired ? "Trial License, Expired" : "Trial License, Activated" + leftText;
                return;
            }

            state = expired ? ActivationState2.ProductExpired : ActivationState2.ProductActivated;
            licenseText = expired ? "Product License, Expired" : "Product License, Activated" + leftText;
        }

        private static int GetMachineNameHash() {
            var machineName = System.Environment.MachineName;
            short hash = 0;
            for (int i = 0; i < machineName.Length; i++) {
                var ch = (short)machineName[i];
                // Each character is rotated by its index within 16 bits and XORed in.
                hash ^= (short)(ch << i | ch >> (16 - i));
            }
            // Folding and masking leave 0 to 15, so the "**" prefix check compares a single hex
            // digit.
            hash = (short)((short)(hash >> 4 ^ hash) & 0xF);
            return hash;
        }

        private static bool IsLicenseCompiling() {
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            if (asm != null) {
                var name = asm.FullName;
                // True only when the entry assembly's full name starts with "lc" and ends with
                // this exact public key token.
                if (name != null && name.StartsWith("lc", StringComparison.OrdinalIgnoreCase) && name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Field order matches the payload order read in ParseCore.
        /// </summary>
        private class LicenseData {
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
