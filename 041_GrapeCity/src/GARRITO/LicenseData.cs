/*
 * Turns a packed license string into a LicenseData record. LicensePacker.Unpack splits the
 * semicolon-separated package and checks the product code and the 8-character instance mark. It
 * tries the caller's instance first and the built-in wildcard instance second. UnpackCore decodes
 * the Base32 parts and dispatches on the scheme. Schemes A1 and A2 verify an RSA signature, then
 * AES-decrypt a comma-separated payload that LicenseData.Parse reads field by field, while L2
 * hands its parts to LocalActivationPackage. Failures along this path turn into null, though
 * ActivationParameters.Parse throws when called on its own.
 */
using System;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;

namespace GARRITO
{
    #region LicenseData

    /// <summary>
    /// Activation options decoded from a three-field hex string. Fields are readonly once
    /// constructed.
    /// </summary>
    internal class ActivationParameters
    {
        public readonly bool Trial;
        public readonly bool SkipInstanceCheck;
        public readonly bool AllowDeactivation;
        public readonly bool AllowOffline;
        public readonly DateTimeOffset? ExpiredDate;
        public readonly int? RefreshPeriod;

        public ActivationParameters(bool trial, bool skipInstanceCheck, bool allowDeactivation,
            bool allowOffline, DateTimeOffset? expiredDate, int? refreshPeriod)
        {
            Trial = trial;
            SkipInstanceCheck = skipInstanceCheck;
            AllowDeactivation = allowDeactivation;
            AllowOffline = allowOffline;
            ExpiredDate = expiredDate;
            RefreshPeriod = refreshPeriod;
        }

        /// <summary>
        /// Expects exactly three comma-separated hex fields: a flag mask, an optional expiry in
        /// Unix seconds, and an optional refresh period. An empty optional field yields null. Flag
        /// bits 1, 2, 4 and 8 set Trial, SkipInstanceCheck, AllowDeactivation and AllowOffline. For
        /// example, "5,," means trial with deactivation allowed and no expiry or refresh period.
        /// Null or empty input throws ArgumentNullException; a wrong field count throws
        /// ArgumentException.
        /// </summary>
        public static ActivationParameters Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException();
            var units = value.Split(',');
            if (units.Length != 3)
                throw new ArgumentException();
            try
            {
                var flags = int.Parse(units[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var expiredDate = units[1].Length > 0
                    ? (long?)long.Parse(units[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                    : (long?)null;
                var refreshPeriod =
                    units[2].Length > 0
                        ? (int?)
                        int.Parse(units[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                        : (int?)null;
                var trial = (flags & 0x1) > 0;
                var skipInstanceCheck = (flags & 0x2) > 0;
                var allowDeactivation = (flags & 0x4) > 0;
                var allowOffline = (flags & 0x8) > 0;
                var dtExpiredDate =
                    expiredDate != null
                        ? (DateTimeOffset?)DateTimeOffset.FromUnixTimeSeconds(expiredDate.Value)
                        : (DateTimeOffset?)null;
                return new ActivationParameters(trial, skipInstanceCheck, allowDeactivation, allowOffline,
                    dtExpiredDate, refreshPeriod);
            }
            catch
            {
            }
            // Reached only after the empty catch swallows a parse or range error, so every such
            // failure surfaces as a plain ArgumentException.
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// License fields recovered from an A1/A2 payload by Parse or built from an L2 package by
    /// UnpackL2Core.
    /// </summary>
    internal class LicenseData
    {
        public int Token { get; set; }
        public DateTimeOffset Date { get; set; }
        public Guid ProductId { get; set; }
        public Version Version { get; set; }
        public string MaskedSerialKey { get; set; }
        public string InstanceName { get; set; }
        public Guid InstanceId { get; set; }
        public Guid ActivationCode { get; set; }
        public DateTimeOffset ActivationDate { get; set; }
        public ActivationParameters ActivationParameters { get; set; }
        public string Features { get; set; }
        public string ExtraData { get; set; }
        /// <summary>
        /// Every comma-separated field is unpadded Base64. String fields hold UTF-8 text and GUID
        /// fields hold 16 raw bytes. The token, the two dates and the version hold hex text: the
        /// dates as Unix seconds and the version in the VersionToNumber layout. Field order is
        /// token, date, product ID, version, masked key, instance ID, instance name, activation
        /// code, activation date, activation parameters, features, extra data. Empty input, too few
        /// fields, or any decoding failure, including one from ActivationParameters.Parse, yields
        /// null.
        /// </summary>
        public static LicenseData Parse(string licenseData)
        {

            if (string.IsNullOrEmpty(licenseData))
            {
                return null;
            }

            var units = licenseData.Split(',');

            if (units.Length < 11)
            {
                return null;
            }
            try
            {
                return new LicenseData
                {
                    Token = int.Parse(ConvertString(units[0]), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                    Date = DateTimeOffset.FromUnixTimeSeconds(long.Parse(ConvertString(units[1]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                    ProductId = ConvertGuid(units[2]),
                    Version = Crypto.NumberToVersion(ulong.Parse(ConvertString(units[3]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                    MaskedSerialKey = ConvertString(units[4]),
                    InstanceId = ConvertGuid(units[5]),
                    InstanceName = ConvertString(units[6]),
                    ActivationCode = ConvertGuid(units[7]),
                    ActivationDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(ConvertString(units[8]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                    ActivationParameters = GARRITO.ActivationParameters.Parse(ConvertString(units[9])),
                    Features = ConvertString(units[10]),
                    ExtraData = ConvertString(units[11]),
                };
            }
            catch
            {
                return null;
            }

        }

        private static string ConvertString(string value)
        {
            return Crypto.TextFromBase64(value);
        }

        /// <summary>
        /// The field must decode to exactly 16 bytes, or the Guid constructor throws and Parse
        /// returns null.
        /// </summary>
        private static Guid ConvertGuid(string value)
        {
            return new Guid(Crypto.FromBase64(value));
        }
    }

    #endregion

    /// <summary>
    /// BuiltInInstanceData is a wildcard instance. A package whose instance mark matches its ID
    /// prefix can be unpacked under it, whatever machine instance the caller passes.
    /// </summary>
    static class LicensePacker
    {
        public static readonly InstanceData BuiltInInstanceData= new InstanceData("**",new Guid("7AE31A64-9A6B-4AA6-A0D4-D7C4E1DFF977"), "*", "*", "");
        /// <summary>
        /// Must be assigned before an A1 package is unpacked. UnpackA1 throws
        /// InvalidOperationException when it is null, and UnpackCore turns that into a null
        /// license.
        /// </summary>
        public static Func<string, Guid> A1ProductIDSelector = null;
        /// <summary>
        /// Iteration counts for the AES key derivation of schemes A1 and A2.
        /// </summary>
        private const int Const_CreateAESIterationsA1 = 100;
        private const int Const_CreateAESIterationsA2 = 1000;
        /// <summary>
        /// A package has five semicolon-separated parts (scheme, product code, instance mark,
        /// encrypted data, signature), or four with no scheme, which is treated as A1. Any other
        /// part count leaves every part empty, and the empty mark then matches neither instance, so
        /// the result is null.
        /// </summary>
        public static LicenseData Unpack(string licenseData, Guid instanceId, string instanceName, string productCode = null)
        {
            if (string.IsNullOrEmpty(licenseData))
                return null;
            var units = licenseData.Split(';');
            var ecryptedText = string.Empty;
            var scheme = string.Empty;
            var pid = string.Empty;
            var signText = string.Empty;
            var instanceMark = string.Empty;
            if (units.Length == 4)
            {
                // 没有版本号，视为 A1 版本
                scheme = "A1";
                pid = units[0];
                instanceMark = units[1];
                ecryptedText = units[2];
                signText = units[3];
            }
            else if (units.Length == 5)
            {
                scheme = units[0];
                pid = units[1];
                instanceMark = units[2];
                ecryptedText = units[3];
                signText = units[4];
            }
            // Without a productCode, the one in the package is accepted as is. With one, a package
            // for another product (compared ignoring case) returns null before any decoding.
            if (string.IsNullOrEmpty(productCode))
            {
                productCode = pid;
            }
            else if (string.Compare(productCode, pid, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return null;
            }
            LicenseData license = null;
            // The mark is compared, ignoring case, with the first 8 hex digits of the GUID in "N"
            // format. The caller's instance is tried first, and the built-in instance is tried
            // only if that yields nothing.
            var validInstanceMark = string.Compare(instanceId.ToString("N").Substring(0, 8), instanceMark,
            StringComparison.OrdinalIgnoreCase) == 0;
            var validBuiltinInstanceMark =
            string.Compare(BuiltInInstanceData.InstanceID.ToString("N").Substring(0, 8), instanceMark,
                StringComparison.OrdinalIgnoreCase) == 0;
            if (validInstanceMark)
            {
                license = UnpackCore(ecryptedText, signText, scheme, instanceId, instanceName, productCode);
            }
            if (license == null && validBuiltinInstanceMark)
            {
                license = UnpackCore(ecryptedText, signText, scheme, BuiltInInstanceData.InstanceID,
                    BuiltInInstanceData.InstanceName, productCode);
            }
            return license;
        }

        /// <summary>
        /// Unknown scheme names, and any exception from Base32 decoding, signature checks,
        /// decryption or parsing, all end in null.
        /// </summary>
        private static LicenseData UnpackCore(string ecryptedText, string signText, string schema, Guid instanceId, string instanceName, string productCode)
        {
            try
            {
                var ecryptedData = Base32.FromBase32(ecryptedText);
                var signData = Base32.FromBase32(signText);
                LicenseData license;
                switch (schema)
                {
                    case "A1":
                        license = UnpackA1(ecryptedData, signData, instanceId, instanceName, productCode);
                        break;
                    case "A2":
                        license = UnpackA2(ecryptedData, signData, instanceId, instanceName, productCode);
                        break;
                    case "L2":
                        license = UnpackL2(ecryptedData, signData, instanceId, instanceName, productCode);
                        break;
                    default:
                        license = null;
                        break;
                }
                return license;
            }
            catch
            {
            }
            return null;
        }

        private static LicenseData UnpackA1(byte[] ecryptedData, byte[] signData, Guid instanceId, string instanceName, string productCode)
        {
            if (null == A1ProductIDSelector)
            {
                throw new InvalidOperationException();
            }
            var productId = A1ProductIDSelector.Invoke(productCode);
            // The signature is checked over the ciphertext before decryption. The AES IV is
            // derived from the product code and the key from the product ID as 32 hex digits, with
            // the instance ID as salt.
            if (Crypto.VerifySign(ecryptedData, signData))
            {
                return LicenseData.Parse(Crypto.Decrypt(ecryptedData, productCode, productId.ToString("N"), instanceId,
                    Const_CreateAESIterationsA1, HashAlgorithmName.SHA1));
            }
            return null;
        }

        private static LicenseData UnpackA2(byte[] ecryptedData, byte[] signData, Guid instanceId, string instanceName, string productCode)
        {
            if (Crypto.VerifySign(ecryptedData, signData))
            {
                // Differs from A1 in three ways: the AES key comes from the instance ID's 32 hex
                // digits, 1000 iterations are used, and no selector is needed.
                return LicenseData.Parse(Crypto.Decrypt(ecryptedData, productCode, instanceId.ToString("N"), instanceId,
                    Const_CreateAESIterationsA2, HashAlgorithmName.SHA256));
            }
            return null;
        }

        private static LicenseData UnpackL2(byte[] ecryptedData, byte[] signData, Guid instanceId, string instanceName, string productCode)
        {
            // For L2 the two Base32 parts carry UTF-8 text that LocalActivationPackage reads, not
            // RSA ciphertext and a signature.
            var part1 = Encoding.UTF8.GetString(ecryptedData);
            var part2 = Encoding.UTF8.GetString(signData);
            LicenseData msgBox = null;
            UnpackL2Core(part1, part2, instanceId, instanceName, ref msgBox);
            return msgBox;
        }

        private static void UnpackL2Core(string part1, string part2, Guid instanceId, string instanceName, ref LicenseData license)
        {

            try
            {
                LocalActivationPackage package;
                if ((ActivationResult.OK != LocalActivationPackage.ReadPackedLicense("L2", part1, part2, instanceId, instanceName, out package)) || package == null)
                {
                    license = null;
                    return;
                }
                license = new LicenseData
                {
                    Token = 0,
                    Date = DateTimeOffset.Now,
                    ProductId = package.ProductId,
                    Version = package.TargetVersion ?? Crypto.NumberToVersion(0UL),
                    MaskedSerialKey = package.MaskedSerialKey,
                    InstanceId = instanceId,
                    InstanceName = instanceName,
                    ActivationCode = package.ActivationCode,
                    ActivationDate = DateTimeOffset.Now,
                    ActivationParameters = package.ActivationParameters,
                    Features = package.Features,
                    ExtraData = package.ExtraData ?? ""
                };
            }
            catch
            {
                license = null;
            }

        }
    }
}
