/*
 * Parses and checks an offline activation package, either read line by line from a stream or given
 * as a stored pair of parts. The first line names the schema and the serial key, and only schema
 * "L2" is accepted. The L2 part 1 line carries a signed, comma-separated record that becomes a
 * LocalActivationPackage. The remaining lines are dated, encrypted part 2 entries. The newest
 * entry that decrypts with the password and matches this machine's instance index supplies the
 * expiry month. ReadPackedLicense runs the same part 1 and part 2 line checks on a stored pair,
 * with no password and no date filtering.
 */
namespace GARRITO
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Holds the fields decoded from part 1 by ReadL2Part1. InstanceIndex, Part2 and the expiry
    /// inside ActivationParameters are filled in only once a part 2 line is accepted.
    /// </summary>
    class LocalActivationPackage
    {
        private const PlatformID OtherPlatform = (PlatformID)7;

        /// <summary>
        /// Check the returned result, not package: once part 1 parses, package is already assigned
        /// even if a later key, password or part 2 check fails. Exceptions from the L2 body are
        /// turned into LocalPackageError, so the caller gets a result code instead of an exception.
        /// </summary>
        internal static ActivationResult ReadPackage(StreamReader reader, string serialKey, string password, int indicator,
            InstanceData instance, out LocalActivationPackage package)
        {
            package = null;
            string schema;
            var result = ReadSchema(reader, serialKey, out schema);
            if (result != ActivationResult.OK)
            {
                return result;
            }
            try
            {
                // The schema was upper-cased in ReadSchema, so a header of "l2" matches here too.
                return schema == "L2" ? ReadL2Package(reader, serialKey, password, indicator, instance, out package) :
                    ActivationResult.LocalPackageInvalidSchema;
            }
            catch
            {
                return ActivationResult.LocalPackageError;
            }
        }

        /// <summary>
        /// Expects the header line "schema:serialKey" with exactly one colon. A null line (end of
        /// stream) or any other number of pieces gives LocalPackageInvalidSchema. Both keys pass
        /// through TryFormatSerialKey before an ordinal, case-sensitive comparison.
        /// </summary>
        private static ActivationResult ReadSchema(StreamReader reader, String serialKey, out string schema)
        {
            schema = "";
            var line = reader.ReadLine();
            var parts = line?.Split(new[] { ':' });
            if (parts == null || parts.Length != 2)
            {
                return ActivationResult.LocalPackageInvalidSchema;
            }
            schema = parts[0];
            var packageSerialKey = parts[1];
            if (string.IsNullOrEmpty(packageSerialKey) || string.IsNullOrEmpty(packageSerialKey))
            {
                return ActivationResult.LocalPackageInvalidSchema;
            }
            schema = schema.ToUpperInvariant();
            SerialKeyHelper.TryFormatSerialKey(ref serialKey);
            SerialKeyHelper.TryFormatSerialKey(ref packageSerialKey);
            if (string.CompareOrdinal(serialKey, packageSerialKey) != 0)
            {
                return ActivationResult.LocalPackageInvalidKey;
            }
            return ActivationResult.OK;
        }

        /// <summary>
        /// The order of steps matters. Part 1 is parsed first because the key and password checks
        /// need its MaskedSerialKey and PasswordPrefix. The password must reach its final form
        /// before part 2, because it is one of the decryption inputs there.
        /// </summary>
        private static ActivationResult ReadL2Package(StreamReader reader, string serialKey, string password, int indicator,
            InstanceData instance, out LocalActivationPackage package)
        {
            var part1Line = reader.ReadLine();
            if (string.IsNullOrEmpty(part1Line))
            {
                package = null;
                return ActivationResult.LocalPackageInvalidSchema;
            }
            var result = ReadL2Part1(part1Line, out package);
            if (result != ActivationResult.OK || package == null)
            {
                return result;
            }
            if (!ValidateSerialKey(package.MaskedSerialKey, serialKey))
            {
                return ActivationResult.LocalPackageInvalidKey;
            }
            if (!ValidatePassword(package.PasswordPrefix, ref password))
            {
                return ActivationResult.LocalPackageInvalidPassword;
            }

            try
            {
                // A negative indicator leaves the password as ParsePassword returned it. Any
                // exception while unmixing is reported as an invalid password.
                if (indicator >= 0)
                {
                    password = PasswordHelper.UnmixPassword(password, indicator);
                }
            }
            catch
            {
                return ActivationResult.LocalPackageInvalidPassword;
            }

            // The remaining lines are yielded lazily, so the reader must stay open until
            // ReadL2Part2 has enumerated them.
            var part2Lines = GetPart2Lines(reader);
            result = ReadL2Part2(part2Lines, password, package, instance);
            if (result != ActivationResult.OK)
            {
                return result;
            }
            return ActivationResult.OK;
        }

        private static IEnumerable<string> GetPart2Lines(StreamReader reader)
        {
            while (true)
            {
                var line = reader.ReadLine();
                if (line == null)
                {
                    yield break;
                }
                yield return line;
            }
        }

        /// <summary>
        /// Both keys must format successfully; only then are they compared without regard to case.
        /// </summary>
        private static bool ValidateSerialKey(string packageSerialKey, string inputSerialKey)
        {
            return SerialKeyHelper.TryFormatSerialKey(ref packageSerialKey) && SerialKeyHelper.TryFormatSerialKey(ref inputSerialKey) &&
                string.Compare(packageSerialKey, inputSerialKey, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// The input password is replaced by what ParsePassword derives from it and the package
        /// prefix. A null or empty result rejects the password.
        /// </summary>
        private static bool ValidatePassword(string packagePasswordPrefix, ref string inputPassword)
        {
            inputPassword = PasswordHelper.ParsePassword(packagePasswordPrefix, inputPassword);
            return !string.IsNullOrEmpty(inputPassword);
        }
        
        public string Schema { get; set; }

        public Guid ProductId { get; set; }

        public string MaskedSerialKey { get; set; }

        public Version TargetVersion { get; set; }

        public string Features { get; set; }

        public string ExtraData { get; set; }

        public ActivationParameters ActivationParameters { get; set; }

        public Guid ActivationCode { get; set; }

        public InstancePolicy InstancePolicy { get; set; }

        public string PasswordPrefix { get; set; }

        public int InstanceIndex { get; set; }

        public string Part1 { get; set; }

        public string Part2 { get; set; }


        /// <summary>
        /// The line, split on ':' and ';', must give exactly three pieces. Piece 0 is not read.
        /// Piece 1 is both checked with VerifyEcdsaSign against piece 2 and then read as UTF-8 text
        /// holding the record.
        /// </summary>
        private static ActivationResult ReadL2Part1(string line, out LocalActivationPackage package)
        {
            package = null;
            if (string.IsNullOrEmpty(line))
            {
                return ActivationResult.LocalPackageInvalidSchema;
            }
            var parts = line.Split(new[] { ':', ';' });
            if (parts.Length != 3)
            {
                return ActivationResult.LocalPackageInvalidSchema;
            }
            var signature = Base32.FromBase32(parts[1]);
            var hash = Base32.FromBase32(parts[2]);
            if (!Crypto.VerifyEcdsaSign(signature, hash))
            {
                return ActivationResult.LocalPackageInvalidLicense;
            }
            // The nine fields are: activation code, password prefix, masked serial key, product
            // id, instance policy, trial flag, target version, features and extra data. A
            // malformed Guid or number throws here. ReadPackage catches that, but
            // ReadPackedLicense does not.
            var strs = Encoding.UTF8.GetString(signature).Split(new[] { ',' });
            if (strs.Length != 9)
            {
                return ActivationResult.LocalPackageInvalidSchema;
            }
            var ac = Guid.ParseExact(strs[0], "N");
            var pw = strs[1];
            var sk = strs[2];
            var pid = Guid.ParseExact(strs[3], "N");
            var ip = (InstancePolicy)int.Parse(strs[4], NumberStyles.Integer, CultureInfo.InvariantCulture);
            // Only "T" (any case) marks a trial; any other value means not a trial.
            var trial = string.Compare("T", strs[5], StringComparison.OrdinalIgnoreCase) == 0;
            Version tv = null;
            // "U" means no target version. Any other value is a ulong packing four 16-bit parts
            // from high to low. For example, 281483566841860 is 0x0001000200030004, which gives
            // 1.2.3.4.
            if (string.Compare("U", strs[6], StringComparison.OrdinalIgnoreCase) != 0)
            {
                var tv_value = ulong.Parse(strs[6], NumberStyles.Integer, CultureInfo.InvariantCulture);
                tv = new Version(
                    (int)((tv_value >> 48) & 0xFFFF),
                    (int)((tv_value >> 32) & 0xFFFF),
                    (int)((tv_value >> 16) & 0xFFFF),
                    (int)(tv_value & 0xFFFF));
            }
            // Features and extra data are Base64 text decoded by Crypto.TextFromBase64.
            var fts = ConvertString(strs[7]);
            var ex = ConvertString(strs[8]);

            package = new LocalActivationPackage
            {
                Part1 = line,
                Schema = "L2",
                ActivationCode = ac,
                PasswordPrefix = pw,
                MaskedSerialKey = sk,
                ProductId = pid,
                InstancePolicy = ip,
                TargetVersion = tv,
                Features = fts,
                ExtraData = ex,
                ActivationParameters = new ActivationParameters(trial, false, false, false, DateTimeOffset.UtcNow, null),
            };
            // The expiry set in ActivationParameters above is only the current UTC time.
            // ReadL2Part2 or ReadPackedLicense replaces it with the month from part 2.
            return ActivationResult.OK;
        }

        private static string ConvertString(string value)
        {
            return Crypto.TextFromBase64(value);
        }

        /// <summary>
        /// Decryption takes the masked serial key, the password and the activation code. With a
        /// wrong password every candidate fails, so the method ends with
        /// LocalPackageInvalidPassword.
        /// </summary>
        private static ActivationResult ReadL2Part2(IEnumerable<string> lines, string password, LocalActivationPackage package, InstanceData instance)
        {
            var instancePolicy = package.InstancePolicy;
            var baseFactor = InstanceBase;
            var instanceIndex = InstanceDataHelper.GetInstanceIndex(InstanceDataHelper.GetInstanceToken(instance), instancePolicy);

            var olines = ReadPart2PossibleLines(lines, baseFactor, instanceIndex);
            if (!olines.Any())
            {
                // No candidate means every line up to the first stop was for another instance
                // index, or the first line was already dated after the current month. That is
                // reported as a date problem.
                return ActivationResult.LocalPackageInvalidDate;
            }

            //直近の月から過去に向かって順に調べていく
            for (var i = olines.Count - 1; i >= 0; i--)
            {
                var line = string.Empty;
                DateTimeOffset? ed = null;
                try
                {
                    var cyphertext = Base32.FromBase32(olines[i]);
                    line = Crypto.Decrypt(
                        cyphertext,
                        package.MaskedSerialKey,
                        password,
                        package.ActivationCode,
                        1000,
                        HashAlgorithmName.SHA256
                    );
                    ed = ReadL2Part2Line(line, package.ActivationCode, baseFactor, instanceIndex);
                }
                catch
                {
                    // A line that fails to decode, decrypt or parse is skipped, and the next older
                    // one is tried.
                    continue;
                }

                // A null means the activation code or instance index inside the decrypted line did
                // not match, or the line was rejected.
                if (ed == null) { continue; }
                if (ed.Value.Year == 9999)
                {
                    ed = null; // 無期限
                }
                // ActivationParameters is rebuilt with the same flags and only the expiry changed.
                // The decrypted line is kept in Part2.
                var ap = package.ActivationParameters;
                package.InstanceIndex = instanceIndex;
                package.ActivationParameters = new ActivationParameters(ap.Trial, ap.SkipInstanceCheck, ap.AllowDeactivation, ap.AllowOffline, ed, ap.RefreshPeriod);
                package.Part2 = line;
                return ActivationResult.OK;
            }
            return ActivationResult.LocalPackageInvalidPassword;
        }

        /// <summary>
        /// The line is Base64 for more than 20 bytes. Bytes 0 to 15 are the activation code Guid
        /// and bytes 16 to 19 an Int32 read with BitConverter. The Int32 encodes (year * 100 +
        /// month) * instanceBase + instanceIndex. For example, 99991205 gives index 5 and then
        /// 999912, which is month 12 of year 9999.
        /// </summary>
        private static DateTimeOffset? ReadL2Part2Line(string line, Guid activationCode, int instanceBase, int instanceIndex)
        {
            try
            {
                var data = Crypto.FromBase64(line);
                if (data.Length <= 20)
                {
                    return null;
                }
                if (Environment.OSVersion.Platform != OtherPlatform
                    && !Crypto.VerifyEcdsaSign(SubArray(data, 0, 20), SubArray(data, 20, data.Length - 20)))
                {
                    return null;
                }
                if (new Guid(SubArray(data, 0, 16)) != activationCode)
                {
                    return null;
                }
                var encExpDate = BitConverter.ToInt32(data, 16);
                if ((encExpDate % instanceBase) != instanceIndex)
                {
                    return null;
                }
                encExpDate /= instanceBase;
                var year = encExpDate / 100;
                var month = encExpDate % 100;
                // Calendar.ToDateTime gives an unspecified-kind value, so the offset is the local
                // one; the expiry is local midnight on the first of the month. A month of 0 or
                // above 12 throws, is caught, and returns null.
                var seiko = new DateTimeOffset(CultureInfo.InvariantCulture.Calendar.ToDateTime(year, month, 1, 0, 0, 0, 0));
                return seiko;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// A range running past the end is clamped. For a 25-byte source, start 20 and length 10
        /// give 5 bytes.
        /// </summary>
        private static byte[] SubArray(byte[] source, int startIndex, int length)
        {
            if (startIndex + length > source.Length)
            {
                length = source.Length - startIndex;
            }
            var result = new byte[length];
            Array.Copy(source, startIndex, result, 0, length);
            return result;
        }

        /// <summary>
        /// Lines have the form "encoded:payload", where the encoded number uses the same layout as
        /// in ReadL2Part2Line. Scanning stops at the first malformed line or the first line for a
        /// month after the current local one, so lines must be in ascending date order. Only lines
        /// whose remainder equals this instance index are kept, in file order.
        /// </summary>
        private static List<string> ReadPart2PossibleLines(IEnumerable<string> lines, int instanceBase, int instanceIndex)
        {
            var today = DateTime.Now;
            var year = CultureInfo.InvariantCulture.Calendar.GetYear(today);
            var month = CultureInfo.InvariantCulture.Calendar.GetMonth(today);
            // For example, month 6 of a year Y gives Y * 100 + 6, which is compared against
            // encExpDate / instanceBase.
            var lastDate = year * 100 + month;
            var possibleLines = new List<string>();
            foreach (var line in lines)
            {
                if (line == null)
                {
                    break;
                }
                var parts = line.Split(new[] { ':' });
                if (parts.Length != 2)
                {
                    break;
                }
                if (!int.TryParse(parts[0], out var encExpDate))
                {
                    break;
                }
                var expDate = encExpDate / instanceBase;
                if (expDate > lastDate)
                {
                    break;
                }
                if (encExpDate % instanceBase == instanceIndex)
                {
                    possibleLines.Add(parts[1]);
                }
            }
            return possibleLines;
        }

        /// <summary>
        /// Because the index is the remainder modulo 100, only indexes 0 to 99 can match a
        /// non-negative encoded value.
        /// </summary>
        private static int InstanceBase => 100;

        /// <summary>
        /// Rebuilds a package from a stored schema, part 1 line and part 2 line. Here part2 is the
        /// already decrypted Base64 line, checked directly against the instance index from
        /// instanceId and instanceName. Any rejection of it gives LicenseError.
        /// </summary>
        internal static ActivationResult ReadPackedLicense(string schema, string part1, string part2, Guid instanceId, string instanceName, out LocalActivationPackage package)
        {
            if (string.Compare(schema, "L2", StringComparison.OrdinalIgnoreCase) != 0)
            {
                package = null;
                return ActivationResult.LocalPackageInvalidSchema;
            }

            var result = ReadL2Part1(part1, out package);
            if (result != ActivationResult.OK || package == null)
            {
                return result;
            }

            var instancePolicy = package.InstancePolicy;
            var baseFactor = InstanceBase;
            var instanceIndex = InstanceDataHelper.GetInstanceIndex(InstanceDataHelper.GetInstanceToken(instanceId, instanceName), instancePolicy);

            DateTimeOffset? ed = ReadL2Part2Line(part2, package.ActivationCode, baseFactor, instanceIndex);
            if (ed == null)
            {
                return ActivationResult.LicenseError;
            }
            if (ed.Value.Year == 9999)
            {
                ed = null; // 無期限
            }
            var ap = package.ActivationParameters;
            package.InstanceIndex = instanceIndex;
            package.ActivationParameters = new ActivationParameters(ap.Trial, ap.SkipInstanceCheck, ap.AllowDeactivation, ap.AllowOffline, ed, ap.RefreshPeriod);
            return ActivationResult.OK;
        }
    }
}
