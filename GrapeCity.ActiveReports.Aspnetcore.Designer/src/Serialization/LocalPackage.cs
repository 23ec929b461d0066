/*
 * Turns license strings and local activation packages into license data after checking signatures,
 * instance tokens and dated key groups. Unpack splits a semicolon-separated string, matches its
 * token against the caller's instance or a built-in instance, and dispatches by schema to
 * signature checks and decryption; schema L2 goes to LicenseRecord.ActivateSchemaLicense instead.
 * Activate reads a package in fixed line order: a schema and serial header, a signed key-data
 * line, then "code:value" key-group lines that are decrypted with the unmixed password and matched
 * to the instance index and current month. Most failures come back as null or an ActivationResult
 * code rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class LicenseParser
    {
        /// <summary>
        /// Passed as the iteration argument of CryptoHelper.Decrypt: 100 for A1 licenses and 1000
        /// for A2 licenses.
        /// </summary>
        private const int Const_CreateAESIterationsA1 = 100;
        private const int Const_CreateAESIterationsA2 = 1000;

        /// <summary>
        /// Fallback instance. Unpack also accepts a token equal to the first 8 hex digits of this
        /// ID, and then unpacks with this ID and name instead of the caller's.
        /// </summary>
        public static readonly InstanceInfo BuiltInInstanceData = new InstanceInfo("**", new Guid("7AE31A64-9A6B-4AA6-A0D4-D7C4E1DFF977"), "*", "*", "", "");

        /// <summary>
        /// Must be assigned before an A1 license is unpacked, because it maps the product code to
        /// the GUID used as A1 decryption input. While it is null, DoUnpackSchemaA1 throws and
        /// DoUnpackSchema turns that into a null result.
        /// </summary>
        public static Func<string, Guid> A1ProductIDSelector = null;

        /// <summary>
        /// Returns null for empty input, for a product code that differs from the license's own, or
        /// when no matching instance yields a license. If productCode is omitted, the code embedded
        /// in the license is used.
        /// </summary>
        public static License Unpack(string licenseData, Guid instanceId, string instanceName, string productCode = null)
        {
            if (string.IsNullOrEmpty(licenseData))
                return null;

            string[] parts = licenseData.Split(';');

            string schema = string.Empty, outputProductCode = string.Empty, tokenId = string.Empty, sign = string.Empty, data = string.Empty;

            // Four fields are the layout without a schema, taken as A1; five put the schema first.
            // Any other count leaves the token empty, so neither token comparison matches and the
            // result is null.
            if (parts.Length == 4)
            {
                schema = "A1";
                outputProductCode = parts[0];
                tokenId = parts[1];
                sign = parts[2];
                data = parts[3];
            }
            else if (parts.Length == 5)
            {
                schema = parts[0];
                outputProductCode = parts[1];
                tokenId = parts[2];
                sign = parts[3];
                data = parts[4];
            }

            if (string.IsNullOrEmpty(productCode))
                productCode = outputProductCode;
            else if (string.Compare(productCode, outputProductCode, StringComparison.OrdinalIgnoreCase) != 0)
                return null;

            // A token is the first 8 hex digits of an instance GUID in "N" format, compared
            // ignoring case. For example, instance 1234abcd-0000-… matches token "1234ABCD".
            License result = null;

            // 通贯的CODE
            bool isValidSerial = string.Compare(instanceId.ToString("N").Substring(0, 8), tokenId, StringComparison.OrdinalIgnoreCase) == 0;
            // A token can match both. The caller's instance is tried first, and the built-in one
            // is tried only when that produced nothing.
            bool isPermitCode = string.Compare(BuiltInInstanceData.InstanceID.ToString("N").Substring(0, 8), tokenId, StringComparison.OrdinalIgnoreCase) == 0;

            // 通贯CODE
            if (isValidSerial)
                result = DoUnpackSchema(sign, data, schema, instanceId, instanceName, productCode);

            // 如果没有解析出来,Permit的CODE
            if (result == null && isPermitCode)
                result = DoUnpackSchema(sign, data, schema, BuiltInInstanceData.InstanceID, BuiltInInstanceData.InstanceName, productCode);

            return result;
        }

        /// <summary>
        /// Both strings are Base32-decoded and handed to the handler for the exact schema name
        /// ("A1", "A2" or "L2"). Any exception, such as bad Base32, a missing A1 selector, or a
        /// failed decryption or parse, becomes null.
        /// </summary>
        private static License DoUnpackSchema(string encryptedData, string signature, string schema, Guid instanceId, string instanceName, string productCode)
        {
            License result = null;
            byte[] key, sign;

            try
            {
                key = Base32Encoder.FromBase32(encryptedData);
                sign = Base32Encoder.FromBase32(signature);

                switch (schema)
                {
                    case "A1":
                        result = DoUnpackSchemaA1(key, sign, instanceId, instanceName, productCode);
                        break;
                    case "A2":
                        result = DoUnpackSchemaA2(key, sign, instanceId, instanceName, productCode);
                        break;
                    case "L2":
                        result = DoUnpackSchemaL2(key, sign, instanceId, instanceName, productCode);
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            catch
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// The signature is checked first. Decryption then uses the product GUID from
        /// A1ProductIDSelector in "N" format, the instance ID, 100 iterations and SHA-1.
        /// </summary>
        private static License DoUnpackSchemaA1(byte[] encryptedData, byte[] signature, Guid instanceId, string instanceName, string productCode)
        {
            if (A1ProductIDSelector == null)
                throw new InvalidOperationException();

            Guid productId = A1ProductIDSelector(productCode);

            if (CryptoHelper.VerifySign(encryptedData, signature))
                return License.Parse(CryptoHelper.Decrypt(encryptedData, productCode, productId.ToString("N"), instanceId, Const_CreateAESIterationsA1, GARRITO.HashAlgorithmName.SHA1));

            return null;
        }

        /// <summary>
        /// Same as A1, except that the instance GUID in "N" format replaces the product GUID, with
        /// 1000 iterations and SHA-256.
        /// </summary>
        private static License DoUnpackSchemaA2(byte[] encryptedData, byte[] signature, Guid instanceId, string instanceName, string productCode)
        {
            if (CryptoHelper.VerifySign(encryptedData, signature))
                return License.Parse(CryptoHelper.Decrypt(encryptedData, productCode, instanceId.ToString("N"), instanceId, Const_CreateAESIterationsA2, GARRITO.HashAlgorithmName.SHA256));

            return null;
        }

        /// <summary>
        /// For L2, both decoded byte arrays are read as UTF-8 text. The first is the signed
        /// key-data line and the second is the Base64 key-group text checked by
        /// ActivateSchemaLicense.
        /// </summary>
        private static License DoUnpackSchemaL2(byte[] activationCode, byte[] signature, Guid instanceId, string instanceName, string productCode)
        {
            string content = Encoding.UTF8.GetString(activationCode);
            string sign = Encoding.UTF8.GetString(signature);

            License result = null;

            LoadFromActivationPackageL2(content, sign, instanceId, instanceName, out result);

            return result;
        }

        private static void LoadFromActivationPackageL2(string packedData, string packedSign, Guid instanceId, string instanceName, out License result)
        {
            try
            {
                // A non-OK result or a missing record gives null. Exceptions thrown during
                // activation also give null.
                if (LicenseRecord.ActivateSchemaLicense("L2", packedData, packedSign, instanceId, instanceName, out LicenseRecord data) != GARRITO.ActivationResult.OK || data == null)
                {
                    result = null;
                    return;
                }

                // The token is 0, both dates are the current local time, a missing target version
                // falls back to CryptoHelper.NumberToVersion(0), and null extra data becomes an
                // empty string.
                result = new License
                {
                    Token = 0,
                    Date = DateTimeOffset.Now,
                    ProductId = data.ProductId,
                    Version = data.TargetVersion ?? CryptoHelper.NumberToVersion(0UL),
                    MaskedSerialKey = data.MaskedSerialKey,
                    InstanceId = instanceId,
                    InstanceName = instanceName,
                    ActivationCode = data.ActivationCode,
                    ActivationDate = DateTimeOffset.Now,
                    ActivationParameters = data.ActivationParameters,
                    Features = data.Features,
                    ExtraData = data.ExtraData ?? string.Empty
                };
            }
            catch
            {
                result = null;
            }
        }
    }

    internal static class PasswordHelper
    {
        public const int PasswordLength = 16;

        /// <summary>
        /// Hyphens are removed anywhere. The remainder must be the prefix (any case) followed by
        /// exactly 16 characters, and anything else returns an empty string. For example, prefix
        /// "AB" and "ab12-3456-7890-CDEF-GH" give the 18 characters "ab1234567890CDEFGH", which
        /// returns "1234567890CDEFGH".
        /// </summary>
        public static string ParsePassword(string prefix, string passwordWithPrefix)
        {
            string Const_Hyphen = HYPHEN.ToString();

            passwordWithPrefix = passwordWithPrefix.Replace(Const_Hyphen, string.Empty);

            if (passwordWithPrefix.Length != PasswordLength + prefix.Length)
                return string.Empty;

            if (!passwordWithPrefix.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            return passwordWithPrefix.Substring(prefix.Length).ToUpperInvariant();
        }

        /// <summary>
        /// Only a 16-character password that Base32-decodes to exactly 10 bytes is processed;
        /// otherwise an empty string is returned. Each of the 80 bits is combined with seed bit i %
        /// 20: even positions keep the bit when it equals the seed, odd positions XOR with it.
        /// Applying the same indicator twice restores the input. With indicator 0, every even bit
        /// is inverted and odd bits stay unchanged.
        /// </summary>
        public static string UnmixPassword(string password, int offlineIndicator)
        {
            if (password.Length != PasswordLength)
                return string.Empty;

            byte[] binary = Base32Encoder.FromBase32(password);

            if (binary.Length != 10) // 32P = 10B
                return string.Empty;

            var data = new System.Collections.BitArray(binary);
            // A BitArray built from an int lists its bits lowest first, so seed[0] is the lowest
            // bit and only bits 0–19 are ever read.
            var seed = new System.Collections.BitArray(new int[] { offlineIndicator });

            for (int i = 0; i < 80; i++)
                data[i] = (i % 2 == 0) ? ((data[i]) ? seed[i % 20] : !seed[i % 20]) : ((data[i]) ? !seed[i % 20] : seed[i % 20]);

            // The mixed bits are written into a new 10-byte array and re-encoded as Base32, giving
            // 16 characters again.
            binary = new byte[10];
            data.CopyTo(binary, 0);

            return Base32Encoder.ToBase32(binary);
        }

        public static readonly char HYPHEN = '-';
    }

    /// <summary>
    /// Holds the fields decoded from an L2 key-data line (Part1 keeps the raw line). Key-group
    /// verification fills in InstanceIndex, the expiry inside ActivationParameters and, in
    /// Activate, Part2 with the decrypted group.
    /// </summary>
    internal class LicenseRecord
    {
        public string Schema { get; set; }

        public Guid ProductId { get; set; }

        public string MaskedSerialKey { get; set; }

        public Version TargetVersion { get; set; }

        public string Features { get; set; }

        public string ExtraData { get; set; }

        public ActivationOptions ActivationParameters { get; set; }

        public Guid ActivationCode { get; set; }

        public GARRITO.InstancePolicy InstancePolicy { get; set; }

        public string PasswordPrefix { get; set; }

        public int InstanceIndex { get; set; }

        public string Part1 { get; set; }

        public string Part2 { get; set; }

        /// <summary>
        /// The reader must be at the start of the package. The header is read first, then the L2
        /// content. Schemas other than L2 return LocalPackageInvalidSchema, and exceptions raised
        /// after the header is read return LocalPackageError.
        /// </summary>
        internal static GARRITO.ActivationResult Activate(StreamReader sr, string serialKey, string password, int offlineIndicator, InstanceInfo instanceData, out LicenseRecord data)
        {
            data = null;

            // 格式指定
            GARRITO.ActivationResult valid = TryParseActivationPackageSchema(sr, serialKey, out string schema);
            if (valid != GARRITO.ActivationResult.OK)
                return valid;

            try
            {
                if (schema == "L2")
                {
                    return TryParseActivationPackageContentL2(sr, serialKey, password, offlineIndicator, instanceData, out data);
                }

                return GARRITO.ActivationResult.LocalPackageInvalidSchema;
            }
            catch
            {
                return GARRITO.ActivationResult.LocalPackageError;
            }
        }

        /// <summary>
        /// The first line must be "SCHEMA:SERIAL" with exactly one colon and both parts non-empty.
        /// The schema is upper-cased, so "l2" is accepted. Both serials are passed through
        /// SerialKeyFormatter and then compared ordinally.
        /// </summary>
        private static GARRITO.ActivationResult TryParseActivationPackageSchema(StreamReader sr, string serialKey, out string schema)
        {
            schema = "";

            string[] parts;

            parts = sr.ReadLine()?.Split(':');

            if (parts == null || parts.Length != 2)
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            schema = parts[0];
            string serial = parts[1];

            if (string.IsNullOrEmpty(schema) || string.IsNullOrEmpty(serial))
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            schema = schema.ToUpperInvariant();

            SerialKeyFormatter.TryFormatSerialKey(ref serialKey, true, true, "");
            SerialKeyFormatter.TryFormatSerialKey(ref serial, true, true, "");

            if (string.CompareOrdinal(serialKey, serial) != 0)
                return GARRITO.ActivationResult.LocalPackageInvalidKey;

            return GARRITO.ActivationResult.OK;
        }

        /// <summary>
        /// The checks run in order: key-data signature and fields, masked serial key, password
        /// prefix, unmixing, and finally the remaining lines as key groups. Each failed stage
        /// returns its own result code.
        /// </summary>
        private static GARRITO.ActivationResult TryParseActivationPackageContentL2(StreamReader sr, string serialKey, string password, int offlineIndicator, InstanceInfo instanceData, out LicenseRecord data)
        {
            string line = sr.ReadLine();

            if (string.IsNullOrEmpty(line))
            {
                data = null;
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;
            }

            GARRITO.ActivationResult ret = TryExtractKeyDataL2(line, out data);
            if (ret != GARRITO.ActivationResult.OK || data == null)
                return ret;

            // 检查mask key一致性
            if (!TryVerifyMaskedSerialKey(data.MaskedSerialKey, serialKey))
                return GARRITO.ActivationResult.LocalPackageInvalidKey;

            // 检查密码前缀
            if (!TryVerifyPasswordPrefix(data.PasswordPrefix, ref password))
                return GARRITO.ActivationResult.LocalPackageInvalidPassword;

            // 密码解码
            try
            {
                // A negative offlineIndicator skips unmixing, so the prefix-stripped password is
                // used as is.
                if (offlineIndicator >= 0)
                    password = PasswordHelper.UnmixPassword(password, offlineIndicator);
            }
            catch
            {
                return GARRITO.ActivationResult.LocalPackageInvalidPassword;
            }

            ret = TryVerifyKeyData(ReadLines(sr), password, data, instanceData);
            if (ret != GARRITO.ActivationResult.OK)
                return ret;

            return GARRITO.ActivationResult.OK;
        }

        /// <summary>
        /// Lines are produced lazily, so the stream is read only as far as GetKeyGroups enumerates
        /// before it stops.
        /// </summary>
        private static IEnumerable<string> ReadLines(StreamReader sr)
        {
            string line;

            while ((line = sr.ReadLine()) != null)
                yield return line;
        }

        /// <summary>
        /// Both keys must format successfully, and the formatted keys are then compared ignoring
        /// case.
        /// </summary>
        private static bool TryVerifyMaskedSerialKey(string serialKey1, string serialKey2)
        {
            if (SerialKeyFormatter.TryFormatSerialKey(ref serialKey1, true, true, ""))
                if (SerialKeyFormatter.TryFormatSerialKey(ref serialKey2, true, true, ""))
                    return string.Compare(serialKey1, serialKey2, StringComparison.OrdinalIgnoreCase) == 0;

            return false;
        }

        /// <summary>
        /// On failure the password becomes an empty string, and the caller returns
        /// LocalPackageInvalidPassword.
        /// </summary>
        private static bool TryVerifyPasswordPrefix(string prefix, ref string activationPassword)
        {
            activationPassword = PasswordHelper.ParsePassword(prefix, activationPassword);
            return !string.IsNullOrEmpty(activationPassword);
        }

        /// <summary>
        /// The line must split on ':' and ';' into exactly three pieces: a prefix, the Base32
        /// payload and the Base32 signature. The signed payload must be a UTF-8 list of exactly
        /// nine comma-separated fields. A malformed GUID or number throws instead of returning a
        /// code.
        /// </summary>
        private static GARRITO.ActivationResult TryExtractKeyDataL2(string str, out LicenseRecord data)
        {
            data = null;

            if (string.IsNullOrEmpty(str))
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            string[] ps = str.Split(new char[] { ':', ';' });

            if (ps.Length != 3)
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            string prefix = ps[0];

            byte[] key = Base32Encoder.FromBase32(ps[1]);
            byte[] sign = Base32Encoder.FromBase32(ps[2]);

            // signature检查
            if (!CryptoHelper.CryptoVerify(key, sign))
                return GARRITO.ActivationResult.LocalPackageInvalidLicense;

            // TARGET INFO
            string[] ds = Encoding.UTF8.GetString(key).Split(',');

            if (ds.Length != 9)
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            // [ActivationCode],[PasswordPrefix],[MaskedSerialKey],[TargetProduct],[InstancePolicy],[Trial],[TargetVersion],[FeaturesBase64],[ExtraDataBase64]

            Guid activationCode = Guid.ParseExact(ds[0], "N");
            string passwordPrefix = ds[1];
            string maskedSerial = ds[2];
            Guid productId = Guid.ParseExact(ds[3], "N");
            GARRITO.InstancePolicy instancePolicy = (GARRITO.InstancePolicy)int.Parse(ds[4], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            // The trial flag is set only when the field is "T" in any case.
            bool isDefaultTrial = string.Compare("T", ds[5], StringComparison.OrdinalIgnoreCase) == 0;
            Version targetVersion = null;
            string targetFeatures;
            string targetExtraData;

            // "U" means no target version. Otherwise a 64-bit number holds four 16-bit parts with
            // major highest. For example, 281483566841860, which is (1<<48)+(2<<32)+(3<<16)+4,
            // gives 1.2.3.4.
            if (string.Compare("U", ds[6], StringComparison.OrdinalIgnoreCase) != 0)
            {
                ulong vx = ulong.Parse(ds[6], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                targetVersion = new Version((int)((vx >> 48) & 0xFFFF), (int)((vx >> 32) & 0xFFFF), (int)((vx >> 16) & 0xFFFF), (int)((vx >> 0) & 0xFFFF));
            }

            targetFeatures = GetBase64Text(ds[7]);
            targetExtraData = GetBase64Text(ds[8]);

            // The fifth ActivationOptions argument, the slot the verification methods later fill
            // with the expiry, starts at the current UTC time.
            data = new LicenseRecord
            {
                Part1 = str,
                Schema = "L2",
                ActivationCode = activationCode,
                PasswordPrefix = passwordPrefix,
                MaskedSerialKey = maskedSerial,
                ProductId = productId,
                InstancePolicy = instancePolicy,
                TargetVersion = targetVersion,
                Features = targetFeatures,
                ExtraData = targetExtraData,
                ActivationParameters = new ActivationOptions(isDefaultTrial, false, false, false, DateTimeOffset.UtcNow, null)
            };

            return GARRITO.ActivationResult.OK;
        }

        private static string GetBase64Text(string base64)
        {
            return CryptoHelper.TextFromBase64(base64);
        }

        /// <summary>
        /// Computes this instance's index under the record's policy and collects matching key
        /// groups up to the current month. Each group is Base32-decoded, decrypted with the masked
        /// serial, password and activation code (1000 iterations, SHA-256), and checked by
        /// VerifyKeyGroup. No eligible group returns LocalPackageInvalidDate, and groups that all
        /// fail return LocalPackageInvalidPassword.
        /// </summary>
        private static GARRITO.ActivationResult TryVerifyKeyData(IEnumerable<string> cp, string password, LicenseRecord data, InstanceInfo instanceData)
        {
            GARRITO.InstancePolicy policy = data.InstancePolicy;

            int ix = CreateAESIterationsL2;
            int instanceIndex = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instanceData), policy);

            string[] ps = GetKeyGroups(cp, ix, instanceIndex).ToArray();

            if (ps.Length == 0)
                return GARRITO.ActivationResult.LocalPackageInvalidDate;

            // Groups are tried from the last collected one backwards, so the latest eligible group
            // that verifies wins. Decryption or check exceptions just skip that group.
            for (int i = ps.Length - 1; i >= 0; i--)
            {
                string source = ps[i];
                string key2 = string.Empty;
                DateTimeOffset? expire = null;

                try
                {
                    key2 = CryptoHelper.Decrypt(Base32Encoder.FromBase32(source), data.MaskedSerialKey, password, data.ActivationCode, 1000, GARRITO.HashAlgorithmName.SHA256); // 解密
                    expire = VerifyKeyGroup(key2, data.ActivationCode, ix, instanceIndex); // 校验
                }
                catch
                {
                }

                if (expire != null)
                {
                    // Year 9999 stands for no expiry and is stored as null.
                    if (expire.Value.Year == 9999)
                        expire = null;

                    ActivationOptions param0 = data.ActivationParameters;

                    data.InstanceIndex = instanceIndex;
                    data.ActivationParameters = new ActivationOptions(param0.Trial, param0.SkipInstanceCheck, param0.AllowDeactivation, param0.AllowOffline, expire, param0.RefreshPeriod);
                    data.Part2 = key2;

                    return GARRITO.ActivationResult.OK;
                }
            }

            return GARRITO.ActivationResult.LocalPackageInvalidPassword;
        }

        /// <summary>
        /// The decoded bytes hold a 16-byte activation code GUID and a 4-byte Int32 in BitConverter
        /// order, followed by a signature over those first 20 bytes. The Int32 packs
        /// (year*100+month)*createAESIterations+instanceIndex. With index 7, a value ending in 07
        /// passes the index check and the digits before it give year*100+month. Any failure returns
        /// null.
        /// </summary>
        private static DateTimeOffset? VerifyKeyGroup(string base64, Guid activationCode, int createAESIterations, int instanceIndex)
        {
            try
            {
                byte[] data = CryptoHelper.FromBase64(base64);

                if (data.Length <= 20)
                    return null;

                if (Environment.OSVersion.Platform != PlatformID.Other)
                    if (!CryptoHelper.CryptoVerify(GetRange(data, 0, 20), GetRange(data, 20, data.Length - 20)))
                        return null;

                Guid guid = new Guid(GetRange(data, 0, 16));

                if (guid != activationCode)
                    return null;

                int days = BitConverter.ToInt32(data, 16);

                if (days % createAESIterations != instanceIndex)
                    return null;

                days = days / createAESIterations;

                int year = days / 100;
                int month = days % 100;

                // The expiry is midnight on the first day of the decoded month. Because the
                // DateTime has unspecified kind, the local offset is applied. A month outside 1–12
                // throws and yields null.
                return new DateTimeOffset(CultureInfo.InvariantCulture.Calendar.ToDateTime(year, month, 1, 0, 0, 0, 0));
            }
            catch
            {
                // Either byte[] range exceeded if data is corrupted, or Guid/DateTime parse or datetime conversion error.
            }

            return null;
        }

        /// <summary>
        /// The length is clamped to what remains after offset, so the copy can be shorter than
        /// requested.
        /// </summary>
        private static byte[] GetRange(byte[] data, int offset, int limit)
        {
            if (offset + limit > data.Length)
                limit = data.Length - offset;

            byte[] copy = new byte[limit];

            Array.Copy(data, offset, copy, 0, limit);

            return copy;
        }

        /// <summary>
        /// Each line is "code:value" with code = monthKey*instanceSeed + index, where monthKey =
        /// year*100+month. Scanning stops at the first null, malformed or non-numeric line, or the
        /// first line whose month is later than the current local month, so lines must be sorted by
        /// month. Lines for other indexes are skipped without stopping. With month key K and index
        /// 3, code K*100+3 is kept and (K+1)*100+3 ends the scan.
        /// </summary>
        private static List<string> GetKeyGroups(IEnumerable<string> licenseKeys, int instanceSeed, int instanceOffset)
        {
            DateTime now = DateTime.Now;
            int instanceYear = CultureInfo.InvariantCulture.Calendar.GetYear(now);
            int instanceMonth = CultureInfo.InvariantCulture.Calendar.GetMonth(now);
            int ymKey = instanceYear * 100 + instanceMonth;

            List<string> ks = new List<string>();

            foreach (string license in licenseKeys)
            {
                if (license == null)
                    break;

                string[] cp = license.Split(':');
                if (cp.Length != 2)
                    break;

                if (!int.TryParse(cp[0], out int cpv))
                    break;

                if (cpv / instanceSeed > ymKey)
                    break;

                if (cpv % instanceSeed == instanceOffset)
                    ks.Add(cp[1]);
            }

            return ks;
        }

        /// <summary>
        /// Only L2 is accepted, in any case. There is no serial, prefix or decryption step:
        /// password is the Base64 key group itself, checked against the index derived from
        /// instanceId and instanceName. Part2 stays unset. Failure returns LicenseError, and
        /// exceptions from parsing the key data reach the caller.
        /// </summary>
        internal static GARRITO.ActivationResult ActivateSchemaLicense(string schema, string activationCode, string password, Guid instanceId, string instanceName, out LicenseRecord data)
        {
            data = null;

            if (string.Compare(schema, "L2", StringComparison.OrdinalIgnoreCase) != 0)
                return GARRITO.ActivationResult.LocalPackageInvalidSchema;

            GARRITO.ActivationResult valid = TryExtractKeyDataL2(activationCode, out data);

            if (valid != GARRITO.ActivationResult.OK || data == null)
                return valid;

            GARRITO.InstancePolicy policy = data.InstancePolicy;

            int ix = CreateAESIterationsL2;
            int instanceIndex = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instanceId, instanceName), policy);

            DateTimeOffset? dto = VerifyKeyGroup(password, data.ActivationCode, ix, instanceIndex);

            if (dto != null)
            {
                if (dto.Value.Year == 9999)
                    dto = null;

                ActivationOptions param = data.ActivationParameters;
                data.InstanceIndex = instanceIndex;
                data.ActivationParameters = new ActivationOptions(param.Trial, param.SkipInstanceCheck, param.AllowDeactivation, param.AllowOffline, dto, param.RefreshPeriod);

                return GARRITO.ActivationResult.OK;
            }

            return GARRITO.ActivationResult.LicenseError;
        }

        /// <summary>
        /// The seed separates codes into a month key and an instance index. A non-negative code's
        /// remainder is 0–99, so an index outside that range never matches.
        /// </summary>
        private static int CreateAESIterationsL2
        {
            get { return 100; }
        }
    }

}
