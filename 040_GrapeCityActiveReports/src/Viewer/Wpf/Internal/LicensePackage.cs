/*
 * Reads and checks a signed, encrypted license package, either from a stream or from stored parts,
 * into a LicensePackage. A stream package has a schema line "SCHEMA:maskedKey", then one signed
 * part-1 line, then part-2 lines. ReadPackage checks the schema line, then ReadL2Package verifies
 * part 1's signature and decodes its fields. It then checks the serial key and password, and
 * searches part 2 for a line that matches this instance and is not in the future.
 * ReadPackedLicense does the same checks on a part-1 line and one already-decrypted part-2 line.
 * Either path ends by writing the instance index and expiry into the package's
 * ActivationParameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// 表示包内容类
    /// </summary>
    internal class LicensePackage
    {
        /// <summary>
        /// Modulus that packs two values into one part-2 count: count % 100 is the instance index
        /// and count / 100 is the year*100+month value.
        /// </summary>
        const int InstanceBase = 100;

        public string Schema { get; set; }
        public Guid ProductId { get; set; }
        public string MaskedSerialKey { get; set; }
        public Version TargetVersion { get; set; }
        public string Features { get; set; }
        public string ExtraData { get; set; }

        /// <summary>
        /// Built in ReadL2Part1 with only the trial flag taken from the package; replaced after a
        /// part-2 line matches, so that it also carries the expiry date.
        /// </summary>
        public ActivationOptions ActivationParameters { get; set; }

        public Guid ActivationCode { get; set; }
        public ActivationApi.InstancePolicy InstancePolicy { get; set; }
        public string PasswordPrefix { get; set; }
        /// <summary>
        /// Set only once a part-2 line has matched this instance; until then it keeps its default.
        /// </summary>
        public int InstanceIndex { get; set; }

        /// <summary>
        /// Part1 holds the raw signed line as read. Part2 holds the decrypted part-2 text and is
        /// set only by the stream path.
        /// </summary>
        public string Part1 { get; set; }
        public string Part2 { get; set; }

        /// <summary>
        /// The reader must be positioned at the package start; it is consumed line by line through
        /// the schema, part 1 and part 2. Any exception thrown while reading part 1 or part 2
        /// becomes LocalPackageError, and package may then still hold a partly filled object.
        /// </summary>
        internal static ActivationApi.ActivationResult ReadPackage(StreamReader reader, string serialKey, string password, int indicator, InstanceInfo instance, out LicensePackage package)
        {
            package = null;
            string schema;
            // 读取 Schema，并获取包类型
            var result = ReadSchema(reader, serialKey, out schema);
            if (result != ActivationApi.ActivationResult.OK)
            {
                return result;
            }

            try
            {
                // ReadSchema has already upper-cased the schema, so "l2" in the file also matches
                // here.
                if (schema == "L2")
                {
                    result = ReadL2Package(reader, serialKey, password, indicator, instance, out package);
                }
                else
                {
                    return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
                }
                return result;
            }
            catch { }
            return ActivationApi.ActivationResult.LocalPackageError;

        }

        /// <summary>
        /// 读取 Schema 行，包含包类型，适应的产品信息。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="serialKey">所需的键。</param>
        /// <param name="schema">返回包类型。</param>
        /// <returns></returns>
        private static ActivationApi.ActivationResult ReadSchema(StreamReader reader, string serialKey, out string schema)
        {
            schema = "";
            // The first line must split into exactly two non-empty fields on ':'; a missing line
            // gives null and is rejected too.
            var fields = reader.ReadLine()?.Split(':');
            if (fields == null || fields.Length != 2)
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            schema = fields[0];
            var maskedKey = fields[1];
            if (string.IsNullOrEmpty(schema) || string.IsNullOrEmpty(maskedKey))
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            // 匹配大小写不敏感
            schema = schema.ToUpperInvariant();

            // The boolean results are ignored. Both keys pass through the same normalisation, and
            // the results are then compared ordinally, case-sensitively.
            SerialKeyHelper.TryFormatSerialKey(ref serialKey, true, true, "");
            SerialKeyHelper.TryFormatSerialKey(ref maskedKey, true, true, "");
            if (string.CompareOrdinal(serialKey, maskedKey) != 0)
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidKey;
            }

            return ActivationApi.ActivationResult.OK;
        }

        /// <summary>
        /// After the schema line, the next line is part 1. The key is checked a second time, now
        /// against the key inside the signed payload, and case-insensitively. The password is
        /// parsed against the package's prefix and unmixed when an indicator is given. Every
        /// remaining line is part 2.
        /// </summary>
        private static ActivationApi.ActivationResult ReadL2Package(StreamReader reader, string serialKey, string password, int indicator, InstanceInfo instance, out LicensePackage package)
        {
            string part1 = reader.ReadLine();
            if (string.IsNullOrEmpty(part1))
            {
                package = null;
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }
            // L2:part1;part2
            var result = ReadL2Part1(part1, out package);
            if (result != ActivationApi.ActivationResult.OK || package == null)
            {
                return result;
            }

            // verify serial key
            if (!ValidateSerialKey(package.MaskedSerialKey, serialKey))
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidKey;
            }

            // ValidatePassword replaces password with the parsed value, so later steps use the
            // parsed form rather than the caller's input.
            if (!ValidatePassword(package.PasswordPrefix, ref password))
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidPassword;
            }

            try
            {
                // A negative indicator skips unmixing; a throw from unmixing is reported as a
                // wrong password rather than a package error.
                if (indicator >= 0)
                {
                    password = PasswordHelper.UnmixPassword(password, indicator);
                }
            }
            catch
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidPassword;
            }

            result = ReadL2Part2(GetPart2Lines(reader), password, package, instance);
            if (result != ActivationApi.ActivationResult.OK)
            {
                return result;
            }

            return ActivationApi.ActivationResult.OK;
        }

        /// <summary>
        /// This enumeration is lazy: lines are read from the reader only while
        /// ReadPart2PossibleLines iterates, so the reader must stay open until then.
        /// </summary>
        private static IEnumerable<string> GetPart2Lines(StreamReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                yield return line;
            }
        }

        /// <summary>
        /// Returns false if either key fails to format; otherwise the keys are compared ignoring
        /// case.
        /// </summary>
        private static bool ValidateSerialKey(string packageSerialKey, string inputSerialKey)
        {
            if (SerialKeyHelper.TryFormatSerialKey(ref packageSerialKey, true, true, ""))
            {
                if (SerialKeyHelper.TryFormatSerialKey(ref inputSerialKey, true, true, ""))
                {
                    return string.Compare(packageSerialKey, inputSerialKey, StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty or null parse result counts as a wrong password.
        /// </summary>
        private static bool ValidatePassword(string packagePasswordPrefix, ref string inputPassword)
        {
            inputPassword = PasswordHelper.ParsePassword(packagePasswordPrefix, inputPassword);
            return !string.IsNullOrEmpty(inputPassword);
        }

        /// <summary>
        /// The line splits on both ':' and ';', so it must have exactly three parts: the schema,
        /// the Base32 payload and the Base32 signature. The schema part is not checked here. Parse
        /// errors in the payload fields throw to the caller.
        /// </summary>
        private static ActivationApi.ActivationResult ReadL2Part1(string line, out LicensePackage package)
        {
            package = null;
            if (string.IsNullOrEmpty(line))
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            // L2:Key;Signature
            var parts = line.Split(new[] { ':', ';' });

            // 如果没有分号，说明包内容损坏，退出
            if (parts.Length != 3)
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            // 验证签名
            byte[] part1Bytes = Base32Encoder.FromBase32(parts[1]);
            byte[] signBytes = Base32Encoder.FromBase32(parts[2]);
            // The signature covers the decoded payload bytes, so no field is read before this
            // check passes.
            if (!LicenseCrypto.VerifyEcdsaSign(part1Bytes, signBytes))
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidLicense;
            }

            // 验证通过后，数据内容可信
            string part1String = Encoding.UTF8.GetString(part1Bytes);
            var fields = part1String.Split(',');
            // Payload fields, in order: activation code (Guid "N"), password prefix, masked serial
            // key, product id, instance policy, trial flag "T", target version or "U", Base64
            // features, Base64 extra data.
            if (fields.Length != 9)
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            var guid = Guid.ParseExact(fields[0], "N");
            string passwordPrefix = fields[1];
            string serialKey = fields[2];
            var productId = Guid.ParseExact(fields[3], "N");
            var instancePolicy = (ActivationApi.InstancePolicy)int.Parse(fields[4], NumberStyles.Integer, CultureInfo.InvariantCulture);
            bool trial = string.Compare("T", fields[5], StringComparison.OrdinalIgnoreCase) == 0;
            Version targetVersion = null;
            if (string.Compare("U", fields[6], StringComparison.OrdinalIgnoreCase) != 0)
            {
                // The version is packed 16 bits per part, major highest; for example,
                // 0x0001000200030004 gives 1.2.3.4. "U" in any case leaves TargetVersion null.
                ulong value = ulong.Parse(fields[6], NumberStyles.Integer, CultureInfo.InvariantCulture);
                int major = (int)((value >> 48) & 0xFFFF);
                int minor = (int)((value >> 32) & 0xFFFF);
                int build = (int)((value >> 16) & 0xFFFF);
                int revision = (int)(value & 0xFFFF);
                targetVersion = new Version(major, minor, build, revision);
            }
            string features = ConvertString(fields[7]);
            string extraData = ConvertString(fields[8]);

            package = new LicensePackage
            {
                Part1 = line,
                Schema = "L2",
                ActivationCode = guid,
                PasswordPrefix = passwordPrefix,
                MaskedSerialKey = serialKey,
                ProductId = productId,
                InstancePolicy = instancePolicy,
                TargetVersion = targetVersion,
                Features = features,
                ExtraData = extraData,
                ActivationParameters = new ActivationOptions(trial, false, false, false, DateTimeOffset.UtcNow, null),
            };

            return ActivationApi.ActivationResult.OK;
        }

        private static string ConvertString(string value)
        {
            return LicenseCrypto.TextFromBase64(value);
        }

        /// <summary>
        /// The instance index comes from this machine's instance token and the package's policy.
        /// The candidate lines are then tried newest first, since the last matching line is taken
        /// to be the latest. An empty candidate list means every line was in the future or
        /// malformed, which is reported as a date error. If no candidate decrypts and verifies, the
        /// result is reported as a password error.
        /// </summary>
        private static ActivationApi.ActivationResult ReadL2Part2(IEnumerable<string> lines, string password, LicensePackage package, InstanceInfo instance)
        {
            var policy = package.InstancePolicy;
            int b = InstanceBase;
            int i = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instance), policy);

            // 找到可用的行列表
            var possibleLines = ReadPart2PossibleLines(lines, b, i);
            // 没有可用行，可能日期不对
            if (possibleLines.Count == 0)
            {
                return ActivationApi.ActivationResult.LocalPackageInvalidDate;
            }

            for (int index = possibleLines.Count - 1; index >= 0; index--)
            {
                var line = possibleLines[index];
                var text = string.Empty;
                DateTimeOffset? expireDate = null;

                // 异常：行很长，但解码出来的数据可能很短，会导致后续解析错误
                try
                {
                    // Decryption is keyed by the masked serial key, the unmixed password and the
                    // activation code, so a wrong password simply fails to verify and the next
                    // line is tried.
                    text = LicenseCrypto.Decrypt(Base32Encoder.FromBase32(line), package.MaskedSerialKey, password, package.ActivationCode, 1000, ActivationApi.HashAlgorithmName.SHA256);
                    expireDate = ReadL2Part2Line(text, package.ActivationCode, b, i);
                }
                catch { }

                if (expireDate != null)
                {
                    // A year of 9999 marks a license with no expiry, which is stored as a null
                    // expiry date.
                    if (expireDate.Value.Year == 9999)
                    {
                        expireDate = null;
                    }

                    var param = package.ActivationParameters;
                    package.InstanceIndex = i;
                    package.ActivationParameters = new ActivationOptions(param.Trial, param.SkipInstanceCheck, param.AllowDeactivation, param.AllowOffline,
                        expireDate, param.RefreshPeriod);
                    package.Part2 = text;

                    return ActivationApi.ActivationResult.OK;
                }
            }

            return ActivationApi.ActivationResult.LocalPackageInvalidPassword;
        }

        /// <summary>
        /// Decoded layout: 16 bytes of activation code, a 4-byte count, then an ECDSA signature
        /// over the first 20 bytes. Any failure returns null instead of throwing.
        /// </summary>
        private static DateTimeOffset? ReadL2Part2Line(string line, Guid activationCode, int instanceBase, int instanceIndex)
        {
            try
            {
                var bytes = LicenseCrypto.FromBase64(line);
                if (bytes.Length <= 20) // guid(16) + count(4) + signature
                {
                    return null;
                }

                // The signature check runs only when the platform is not reported as
                // PlatformID.Other.
                if (System.Environment.OSVersion.Platform != PlatformID.Other)
                {
                    if (!LicenseCrypto.VerifyEcdsaSign(SubArray(bytes, 0, 20), SubArray(bytes, 20, bytes.Length - 20)))
                    {
                        return null;
                    }
                }

                // compare activation code
                if (new Guid(SubArray(bytes, 0, 16)) != activationCode)
                {
                    return null;
                }

                // For example, count 20301207 gives 20301207 % 100 = 7, which must equal the
                // instance index. Then 203012 gives year 2030 and month 12, and the result is the
                // first day of that month.
                var count = BitConverter.ToInt32(bytes, 16);
                if (count % instanceBase != instanceIndex)
                {
                    return null;
                }
                count = count / instanceBase;

                var year = count / 100;
                var month = count % 100;
                return CultureInfo.InvariantCulture.Calendar.ToDateTime(year, month, 1, 0, 0, 0, 0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clamps the length so that the copy never runs past the end of source.
        /// </summary>
        private static byte[] SubArray(byte[] source, int startIndex, int length)
        {
            if (startIndex + length > source.Length)
            {
                length = source.Length - startIndex;
            }

            var bytes = new byte[length];
            Array.Copy(source, startIndex, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Collects the encrypted payloads of lines "count:payload" whose count % instanceBase
        /// equals the instance index. Reading stops at the first line that is malformed, has a
        /// non-numeric count, or has a year-month later than now. Matching lines after that point
        /// are ignored, even if their dates are valid.
        /// </summary>
        private static List<string> ReadPart2PossibleLines(IEnumerable<string> lines, int instanceBase, int instanceIndex)
        {
            // 当前时间
            var now = DateTime.Now;
            // 当前年月编码，用来检查日期
            var year = CultureInfo.InvariantCulture.Calendar.GetYear(now);
            var month = CultureInfo.InvariantCulture.Calendar.GetMonth(now);
            // For example, the twelfth month of 2030 gives 2030*100+12 = 203012, which is compared
            // with count / instanceBase.
            var yearMonth = year * 100 + month;

            var possibleLines = new List<string>();
            foreach (var line in lines)
            {
                if (line == null)
                {
                    break;
                }
                var fields = line.Split(':');
                if (fields.Length != 2)
                {
                    break;
                }

                int count;
                if (!int.TryParse(fields[0], out count))
                {
                    break;
                }

                // 忽略日期错误的许可信息
                if (count / instanceBase > yearMonth)
                {
                    break;
                }
                // 读取实例匹配的行
                if (count % instanceBase == instanceIndex)
                {
                    possibleLines.Add(fields[1]);
                }
            }
            return possibleLines;
        }

        /// <summary>
        /// Unlike ReadPackage, this path does no key or password check and no decryption. part2
        /// must already be the decrypted Base64 line. Exceptions from part-1 parsing are not caught
        /// here, and Part2 is left unset.
        /// </summary>
        internal static ActivationApi.ActivationResult ReadPackedLicense(string schema, string part1, string part2, Guid instanceId, string instanceName, out LicensePackage package)
        {
            // verify schema
            if (string.Compare(schema, "L2", StringComparison.OrdinalIgnoreCase) != 0)
            {
                package = null;
                return ActivationApi.ActivationResult.LocalPackageInvalidSchema;
            }

            var result = ReadL2Part1(part1, out package);
            if (result != ActivationApi.ActivationResult.OK || package == null)
            {
                return result;
            }

            var policy = package.InstancePolicy;
            int b = InstanceBase;
            // The instance token here is built from the given id and name, not from an
            // InstanceInfo.
            int i = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instanceId, instanceName), policy);
            var expireDate = ReadL2Part2Line(part2, package.ActivationCode, b, i);
            if (expireDate != null)
            {
                if (expireDate.Value.Year == 9999)
                {
                    expireDate = null;
                }

                var param = package.ActivationParameters;
                package.InstanceIndex = i;
                package.ActivationParameters = new ActivationOptions(param.Trial, param.SkipInstanceCheck, param.AllowDeactivation, param.AllowOffline,
                    expireDate, param.RefreshPeriod);

                return ActivationApi.ActivationResult.OK;
            }

            // A part-2 line that does not verify, names another activation code or matches another
            // instance gives LicenseError, not a date or password result.
            return ActivationApi.ActivationResult.LicenseError;
        }

    }
}
