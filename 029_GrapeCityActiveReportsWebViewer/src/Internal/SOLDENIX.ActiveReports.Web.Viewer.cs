/*
 * Reads and checks product license data. Serial keys are validated and regrouped, license blobs
 * are decoded into LicenseData, and offline passwords are stripped of a prefix and bit-mixed.
 * LicenseUnpacker.Unpack handles license blobs: it picks a format, matches an instance, and hands
 * the Base32 payload to a per-format routine. LicenseData.Parse then splits the decrypted comma
 * text, and ActivationOptions.Parse reads its nested option field. InstanceInfo and InstanceTokens
 * turn an instance's id and name into a text form and a small numeric token.
 * LicenseUnpacker.A1ProductIDSelector is the only shared mutable state, and A1 blobs cannot decode
 * until it is set.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;
    using System.Globalization;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    internal static class SerialKeys {
        /// <summary>
        /// Accepts a key only if its last 19 characters, after hyphens are removed, are digits or
        /// MASK. On success it writes the normalized key back through the ref parameter; on failure
        /// the caller's string is left untouched.
        /// </summary>
        public static bool TryFormatSerialKey(ref string serialKey, bool withHyphen = false, bool withMask = false, string productCode = "") {
            var k = serialKey.Replace("-", ""); int i = k.Length;
            if (i < 19) { return false; }
            if (!string.IsNullOrEmpty(productCode)) {
                // With a product code the length must be exact, so "AB" plus 19 digits passes but
                // "ABC" plus 19 digits fails, even though "ABC" starts with "AB".
                if (k.Length != 19 + productCode.Length) { return false; }
                if (!k.StartsWith(productCode, StringComparison.OrdinalIgnoreCase)) { return false; }
            }
            for (int j = i - 19; j < i; j++) { if (!Char.IsDigit(k[j]) && k[j] != MASK) { return false; } }
            // With neither option set, the key comes back hyphen-free and with its prefix case
            // unchanged. Regrouping also uppercases the prefix.
            if (withMask | withHyphen) {
                string key1 = withHyphen ? new string(HYPHEN, 1) : "", key2 = k.Substring(0, i - 19).ToUpperInvariant();
                // The 19 trailing characters split as 4-4-4-4-3. For "AB1234567890123456789" the
                // groups are 1234, 5678, 9012, 3456 and 789, and masking replaces the third and
                // fourth with ****.
                string str1 = k.Substring(i - 19, 4), str2 = k.Substring(i - 15, 4), str3 = withMask ? new string(MASK, 4) : k.Substring(i - 11, 4); string str4 = withMask ? new string(MASK, 4) : k.Substring(i - 7, 4);
                string str5 = k.Substring(i - 3);
                // A prefix becomes its own leading group, giving "AB-1234-5678-****-****-789" with
                // both options set. Without a prefix the key starts at the first digit group.
                k = string.IsNullOrEmpty(key2) ? str1 + key1 + str2 + key1 + str3 + key1 + str4 + key1 + str5 : key2 + key1 + str1 + key1 + str2 + key1 + str3 + key1 + str4 + key1 + str5;
            }
            serialKey = k;
            return true;
        }

        /// <summary>
        /// Reads the third character from the end, the first digit of the final three-character
        /// group. It works on the string as passed, so hyphens in earlier groups do not shift it.
        /// </summary>
        public static GARRITO.SerialKeyKind GetKeyKind(this string serialKey) { if (serialKey.Length < 19) { return GARRITO.SerialKeyKind.Error; } return (GARRITO.SerialKeyKind)(serialKey[serialKey.Length - 3] - '0'); }

        /// <summary>
        /// After a successful format the key has no hyphens, so the product code is everything
        /// before the final 19 characters.
        /// </summary>
        public static String GetProductCode(string serialKey) { TryFormatSerialKey(ref serialKey); return serialKey.Substring(0, serialKey.Length - 19); }

        public static readonly Char MASK = '*'; public static readonly Char HYPHEN = '-';
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Text;

    internal class InstanceInfo {
        public string InstanceName { get; private set; }

        public Guid InstanceID { get; private set; }

        public string UserName { get; private set; }

        public string UserDomain { get; private set; }

        public string OSVersion { get; private set; }

        public string ExtraData { get; private set; }

        public InstanceInfo(string instanceName, Guid instanceID, string userName, string userDomain, string osVersion, string extraData = "") { InstanceName = instanceName; InstanceID = instanceID; UserName = userName; UserDomain = userDomain; OSVersion = osVersion; ExtraData = extraData; }

        /// <summary>
        /// Produces six comma-separated fields. Name, id bytes, OS text and extra data are
        /// Base64-encoded, while user name and domain go through LicenseHelper.Hash instead. The
        /// Windows NT label is shortened to "Win" first, and invariant formatting keeps the output
        /// culture-independent.
        /// </summary>
        public string Format() { string osVer = OSVersion; if (osVer != null) { osVer = osVer.Replace("Microsoft Windows NT", "Win"); } return FormattableString.Invariant($"{LicenseHelper.ToBase64(InstanceName)},{LicenseHelper.ToBase64(InstanceID.ToByteArray())},{LicenseHelper.Hash(UserName, 8)},{LicenseHelper.Hash(UserDomain, 8)},{LicenseHelper.ToBase64(osVer)},{LicenseHelper.ToBase64(ExtraData)}"); }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Linq;
    using System.Text;

    internal static class InstanceTokens {
        public static int GetInstanceToken(this InstanceInfo instance) { return GetInstanceToken(instance.InstanceID, instance.InstanceName); }

        /// <summary>
        /// Folds the 16 GUID bytes and the UTF-8 name bytes into one number. Each step shifts left,
        /// XORs in the byte and reduces modulo 997 when the value reaches 997.
        /// </summary>
        public static int GetInstanceToken(Guid instanceId, string instanceName) {
            int i = 0;
            foreach (byte num in instanceId.ToByteArray().Concat(Encoding.UTF8.GetBytes(instanceName))) {
                i <<= 1;
                i ^= num;
                // The value stays below 997 after every step, so the loop never overflows.
                if (i >= 997) { i %= 997; }
            }
            // Shifting the 0..996 range by two gives tokens from 2 to 998, which is always inside
            // the range GetInstanceIndex accepts.
            i += 2;
            return i;
        }

        /// <summary>
        /// Out-of-range tokens map to index 0. Otherwise the result lies in 0..num-1; for token 500
        /// and a policy value of 3, (166 + 2) % 3 gives 0.
        /// </summary>
        public static int GetInstanceIndex(int instanceToken, GARRITO.InstancePolicy policy) { if ((instanceToken <= 0) || (instanceToken >= 1000)) { return 0; } int num = (int)policy; return (instanceToken / num + instanceToken % num) % num; }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Holds the option flags, optional expiry and optional refresh period that come with a
    /// license.
    /// </summary>
    internal class ActivationOptions {
        public readonly bool Trial, SkipInstanceCheck, AllowDeactivation, AllowOffline;

        public readonly DateTimeOffset? ExpiredDate;

        public readonly int? RefreshPeriod;

        public ActivationOptions(bool trial, bool skipInstanceCheck, bool allowDeactivation, bool allowOffline, DateTimeOffset? expiredDate, int? refreshPeriod) { Trial = trial; SkipInstanceCheck = skipInstanceCheck; AllowDeactivation = allowDeactivation; AllowOffline = allowOffline; ExpiredDate = expiredDate; RefreshPeriod = refreshPeriod; }

        /// <summary>
        /// Expects exactly three hex fields: flags, then expiry as Unix seconds, then refresh
        /// period. Either of the last two may be empty, and that leaves it null.
        /// </summary>
        public static ActivationOptions Parse(string value) {
            if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException(); }
            string[] strArray = value.Split(new Char[] { ',' });
            bool flag = strArray.Length != 3;
            if (flag) { throw new ArgumentException(); }
            try {
                // Flag bits 1, 2, 4 and 8 map in order to Trial, SkipInstanceCheck,
                // AllowDeactivation and AllowOffline. For example, "5,," sets Trial and
                // AllowDeactivation with no expiry and no refresh period.
                int num1 = System.Int32.Parse(strArray[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture); long? num2 = strArray[1].Length != 0 ? new Int64?(System.Int64.Parse(strArray[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture)) : new Int64?(); int? num3 = strArray[2].Length != 0 ? new Int32?(System.Int32.Parse(strArray[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture)) : new Int32?(); bool flag1 = ((uint)num1 & 1U) > 0U; bool flag2 = ((uint)num1 & 2U) > 0U; bool flag3 = ((uint)num1 & 4U) > 0U; bool flag4 = ((uint)num1 & 8U) > 0U; return new ActivationOptions(flag1, flag2, flag3, flag4, num2.HasValue ? new DateTimeOffset?(DateTimeOffset.FromUnixTimeSeconds(num2.Value)) : new DateTimeOffset?(), num3);
            } catch { throw new ArgumentException(); }
        }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Globalization;

    internal class LicenseData {
        public int Token { get; set; }

        public DateTimeOffset Date { get; set; }

        public Guid ProductId { get; set; }

        public Version Version { get; set; }

        public string MaskedSerialKey { get; set; }

        public string InstanceName { get; set; }

        public Guid InstanceId { get; set; }

        public Guid ActivationCode { get; set; }

        public DateTimeOffset ActivationDate { get; set; }

        public ActivationOptions ActivationParameters { get; set; }

        public string Features { get; set; }

        public string ExtraData { get; set; }

        /// <summary>
        /// Every comma field is Base64, which is why the comma-separated activation options can sit
        /// inside one field. Any malformed field makes the whole parse return null rather than
        /// throw.
        /// </summary>
        public static LicenseData Parse(string licenseData) {
            if (string.IsNullOrEmpty(licenseData)) { return null; }
            string[] strArray = licenseData.Split(new Char[] { ',' });
            bool flag = strArray.Length < 11;
            if (flag) { return null; }
            try {
                // Token, both dates and the version are hex numbers, and the dates are read as
                // Unix seconds. GUID fields are raw Base64 bytes, and field 9 is handed on to
                // ActivationOptions.Parse.
                return new LicenseData { Token = Int32.Parse(ReadText(strArray[0]), NumberStyles.HexNumber, CultureInfo.InvariantCulture), Date = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(ReadText(strArray[1]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)), ProductId = ReadGuid(strArray[2]), Version = LicenseHelper.NumberToVersion(UInt64.Parse(ReadText(strArray[3]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)), MaskedSerialKey = ReadText(strArray[4]), InstanceId = ReadGuid(strArray[5]), InstanceName = ReadText(strArray[6]), ActivationCode = ReadGuid(strArray[7]), ActivationDate = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(ReadText(strArray[8]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)), ActivationParameters = ActivationOptions.Parse(ReadText(strArray[9])), Features = ReadText(strArray[10]), ExtraData = ReadText(strArray[11]) };
            } catch { return null; }
        }

        private static string ReadText(string str) { return LicenseHelper.TextFromBase64(str); }

        private static Guid ReadGuid(string str) { return new Guid(LicenseHelper.FromBase64(str)); }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Text;
    using System.Linq;

    internal static class LicenseUnpacker {
        private const int Const_CreateAESIterationsA1 = 100, Const_CreateAESIterationsA2 = 1000;

        /// <summary>
        /// A fixed fallback instance. Unpack tries it when a license names this GUID's prefix
        /// instead of the caller's instance.
        /// </summary>
        public static readonly InstanceInfo BuiltInInstanceData = new InstanceInfo("**", new Guid("7AE31A64-9A6B-4AA6-A0D4-D7C4E1DFF977"), "*", "*", "", "");

        /// <summary>
        /// Maps a product code to the product GUID used in A1 decryption. It must be assigned
        /// before any A1 license can decode.
        /// </summary>
        public static Func<string, Guid> A1ProductIDSelector = null;

        /// <summary>
        /// Expects product code, instance prefix, payload and signature, separated by semicolons.
        /// An optional leading format tag makes five parts, and four parts imply A1.
        /// </summary>
        public static LicenseData Unpack(string licenseData, Guid instanceId, string instanceName, string productCode = null) {
            if (string.IsNullOrEmpty(licenseData)) { return null; }
            string[] strArray = licenseData.Split(new Char[] { ';' });
            string format = string.Empty, str1 = string.Empty, str2 = string.Empty, str3 = string.Empty, str4 = string.Empty;
            bool flag1 = strArray.Length == 4;
            if (flag1) {
                format = "A1"; str1 = strArray[0]; str2 = strArray[1]; str3 = strArray[2]; str4 = strArray[3];
            }
            else {
                bool flag2 = strArray.Length == 5;
                if (flag2) {
                    format = strArray[0]; str1 = strArray[1]; str2 = strArray[2]; str3 = strArray[3]; str4 = strArray[4];
                }
            }
            bool flag3 = string.IsNullOrEmpty(productCode);
            // With no product code given, the one in the blob is trusted. Otherwise the two must
            // match, ignoring case.
            if (flag3) { productCode = str1; } else if (string.Compare(productCode, str1, StringComparison.OrdinalIgnoreCase) != 0) { return null; }
            LicenseData b = null;
            // Both checks compare against the first 8 hex digits of the GUID written without
            // braces or hyphens.
            bool flag4 = string.Compare(instanceId.ToString("N").Substring(0, 8), str2, StringComparison.OrdinalIgnoreCase) == 0, flag5 = string.Compare(LicenseUnpacker.BuiltInInstanceData.InstanceID.ToString("N").Substring(0, 8), str2, StringComparison.OrdinalIgnoreCase) == 0;
            if (flag4) { b = Decode(str3, str4, format, instanceId, instanceName, productCode); }
            // The built-in instance is tried only when decoding for the caller's instance gave
            // nothing.
            if (b == null & flag5) { b = Decode(str3, str4, format, LicenseUnpacker.BuiltInInstanceData.InstanceID, LicenseUnpacker.BuiltInInstanceData.InstanceName, productCode); }
            return b;
        }

        /// <summary>
        /// Both parts are Base32. Decoding errors, an unset A1 selector and unknown format tags all
        /// end in null.
        /// </summary>
        private static LicenseData Decode(string v, string signature, string format, Guid instanceId, string instanceName, string productCode) {
            try {
                byte[] cipher = Base32Codec.FromBase32(v), sgn = Base32Codec.FromBase32(signature);
                switch (format) {
                case "A1": return UnpackA1(cipher, sgn, instanceId, instanceName, productCode);
                case "A2": return UnpackA2(cipher, sgn, instanceId, instanceName, productCode);
                case "L2": return UnpackL2(cipher, sgn, instanceId, instanceName, productCode);
                default: return null;
                }
            }
            catch { }
            return null;
        }

        private static LicenseData UnpackA1(byte[] cipher, byte[] sign, Guid instanceId, string instanceName, string productCode) {
            if (A1ProductIDSelector == null) { throw new InvalidOperationException(); }
            Guid pid = A1ProductIDSelector(productCode);
            if (LicenseHelper.VerifySign(cipher, sign)) {
                // A1 decrypts only after the signature over the cipher checks out. It keys with
                // the product code and the selector's product GUID, using the A1 count and SHA1.
                return LicenseData.Parse(LicenseHelper.Decrypt(cipher, productCode, pid.ToString("N"), instanceId, Const_CreateAESIterationsA1, GARRITO.HashAlgorithmName.SHA1));
            }
            return null;
        }

        /// <summary>
        /// A2 verifies the same way, but uses the instance GUID text in place of the product GUID,
        /// the larger count and SHA256.
        /// </summary>
        private static LicenseData UnpackA2(byte[] cipher, byte[] sign, Guid instanceId, string instanceName, string productCode) { if (LicenseHelper.VerifySign(cipher, sign)) { return LicenseData.Parse(LicenseHelper.Decrypt(cipher, productCode, instanceId.ToString("N"), instanceId, Const_CreateAESIterationsA2, GARRITO.HashAlgorithmName.SHA256)); } return null; }

        /// <summary>
        /// L2 carries no ciphertext here: both decoded byte arrays are read as UTF-8 text and
        /// handed to activation.
        /// </summary>
        private static LicenseData UnpackL2(byte[] cipher, byte[] sign, Guid instanceId, string instanceName, string productCode) { string str1 = Encoding.UTF8.GetString(cipher), str2 = Encoding.UTF8.GetString(sign); LicenseData b = null; ActivateL2(str1, str2, instanceId, instanceName, ref b); return b; }

        /// <summary>
        /// A nonzero status or a missing result means failure. Token is 0 and both dates are the
        /// current time, because the activation result supplies neither; a missing version becomes
        /// the version for 0.
        /// </summary>
        private static void ActivateL2(string str1, string str2, Guid instanceId, string instanceName, ref LicenseData result) { try { ActivationLicense info; if (ActivationLicense.TryActivateLicense("L2", str1, str2, instanceId, instanceName, out info) != 0 || info == null) { result = null; return; } result = new LicenseData { Token = 0, Date = DateTimeOffset.Now, ProductId = info.ProductId, Version = info.TargetVersion ?? LicenseHelper.NumberToVersion(0), MaskedSerialKey = info.MaskedSerialKey, InstanceId = instanceId, InstanceName = instanceName, ActivationCode = info.ActivationCode, ActivationDate = DateTimeOffset.Now, ActivationParameters = info.ActivationParameters, Features = info.Features, ExtraData = info.ExtraData ?? "" }; } catch { result = null; } }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    using System;
    using System.Collections;

    internal static class OfflinePasswords {
        public static readonly Char HYPHEN = '-';

        public const int PasswordLength = 16;

        /// <summary>
        /// Hyphens are ignored. The prefix must match, ignoring case, and leave exactly 16
        /// characters, which come back uppercased; any mismatch yields an empty string.
        /// </summary>
        public static string ParsePassword(string prefix, string passwordWithPrefix) {
            string str1 = HYPHEN.ToString();
            passwordWithPrefix = passwordWithPrefix.Replace(str1, string.Empty); var str2 = passwordWithPrefix;
            if (str2.Length != PasswordLength + prefix.Length) { return string.Empty; }
            if (!str2.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { return string.Empty; }
            return str2.Substring(prefix.Length).ToUpperInvariant();
        }

        public static string UnmixPassword(string password, int offlineIndicator) {
            if (password.Length != PasswordLength) { return string.Empty; }
            byte[] buffer = Base32Codec.FromBase32(password);
            // Sixteen Base32 characters carry 80 bits, so a valid password decodes to exactly 10
            // bytes.
            if (buffer.Length != 10) { return string.Empty; }
            var bits = new BitArray(buffer);
            var off = new BitArray(new int[] { offlineIndicator });
            // Only the low 20 bits of the indicator are used, repeated four times. Even bits are
            // XNORed and odd bits XORed with them, so running this twice restores the input; with
            // indicator 0, every even bit flips.
            for (int i = 0; i < 80; i++) { bits[i] = (i % 2) == 0 ? bits[i] ? off[i % 20] : !off[i % 20] : bits[i] ? !off[i % 20] : off[i % 20]; }
            var buffer2 = new byte[10];
            bits.CopyTo(buffer2, 0);
            return Base32Codec.ToBase32(buffer2);
        }
    }
}
