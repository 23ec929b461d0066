/*
 * Checks a text license record made of a header line, a signed info line and then numbered token
 * lines, and builds a License from it, returning a StatusCode for each kind of failure. Load reads
 * the header through VerifyProductKeyVersion and dispatches on its prefix. VerifyProductKeyV2 then
 * checks the ECDSA-signed info line, derives a key from the record's seed and optional lease days,
 * and scans the remaining lines for a token in this fingerprint's slot. Verify checks the same
 * info line plus one token passed in directly. The reader must sit at the header, because each
 * stage consumes lines in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Plain mutable holder: VerifyLicenseInfoLine fills most properties, and the token checks later
/// set SlotIndex, MatchedToken and the expiry inside Terms.
/// </summary>
internal class License
{
    string m_licname;
    Guid m_id;
    string m_description;
    Version? m_versionTarget;
    string m_dispname;
    string m_dispemail;
    ActivationFlags m_fea;
    Guid m_productId;
    SizeLimit m_licbits;
    string m_userKey;
    int m_daykey;
    string m_sinstkey;
    string m_ahash;
    public string Format
    {
        get => m_licname;
        set => m_licname = value;
    }
    public Guid LicenseId
    {
        get => m_id;
        set => m_id = value;
    }
    public string ProductName
    {
        get => m_description;
        set => m_description = value;
    }
    public Version? TargetVersion
    {
        get => m_versionTarget;
        set => m_versionTarget = value;
    }
    public string OwnerName
    {
        get => m_dispname;
        set => m_dispname = value;
    }
    public string OwnerContact
    {
        get => m_dispemail;
        set => m_dispemail = value;
    }
    public ActivationFlags Terms
    {
        get => m_fea;
        set => m_fea = value;
    }
    public Guid ProductId
    {
        get => m_productId;
        set => m_productId = value;
    }
    public SizeLimit Edition
    {
        get => m_licbits;
        set => m_licbits = value;
    }
    public string Seed
    {
        get => m_userKey;
        set => m_userKey = value;
    }
    public int SlotIndex
    {
        get => m_daykey;
        set => m_daykey = value;
    }
    public string RawRecord
    {
        get { return m_ahash; }
        set { m_ahash = value; }
    }
    public string MatchedToken
    {
        get => m_sinstkey;
        set => m_sinstkey = value;
    }
    /// <summary>
    /// The header check runs before the try, so anything it throws reaches the caller, while
    /// exceptions on the V2 path become Code7000.
    /// </summary>
    internal static StatusCode Load(StreamReader reader, string productKey,
        string signingKey, int leaseDays, HardwareFingerprint buildMode,
        out License? licenseData) {
        licenseData = null;
        StatusCode v1Result = VerifyProductKeyVersion(reader, productKey, out string keyVersion);
        if (v1Result != StatusCode.None) {
            return v1Result;
        }
        try {
            // The prefix was upper-cased during the header check, so "l2" is accepted here too;
            // every other prefix gives Code7002.
            switch (keyVersion) {
                case "L2":
                    return VerifyProductKeyV2(reader, productKey, signingKey, leaseDays,
                        buildMode, out licenseData);
                default:
                    return StatusCode.Code7002;
            }
        }
        catch {
            return StatusCode.Code7000;
        }
    }

    private static StatusCode VerifyProductKeyVersion(StreamReader reader, string productKey,
        out string keyVersion) {

        keyVersion = "";
        // The header must look like "prefix:key". A missing line becomes an empty array, which
        // fails the length test with Code7002, as does a line with no colon or more than one.
        string[] licenseLine1Comp = reader.ReadLine()?.Split(':') ?? Array.Empty<string>();
        if (licenseLine1Comp.Length != 2) {
            return StatusCode.Code7002;
        }
        keyVersion = licenseLine1Comp[0];
        string licenseVersion = licenseLine1Comp[1];
        if (string.IsNullOrEmpty(licenseVersion) || string.IsNullOrEmpty(licenseVersion)) {
            return StatusCode.Code7002;
        }
        keyVersion = keyVersion.ToUpperInvariant();

        // Both keys go through the same normalization before the ordinal compare, so only
        // differences that the formatter keeps cause Code7003.
        KeyFormatter.TryNormalizeKey(ref productKey, true, true, "");
        KeyFormatter.TryNormalizeKey(ref licenseVersion, true, true, "");
        if (string.CompareOrdinal(productKey, licenseVersion) != 0) {
            return StatusCode.Code7003;
        }
        return StatusCode.None;
    }

    private static StatusCode VerifyProductKeyV2(StreamReader reader, string productKey,
        string signingKey, int leaseDays, HardwareFingerprint buildMode,
        out License? licenseData) {

        string? infoLine;
        StatusCode result;

        // second line is the user info
        infoLine = reader.ReadLine();

        if (string.IsNullOrEmpty(infoLine)) {
            licenseData = null;
            return StatusCode.Code7002;
        }

        // A null licenseData with no error status is also passed back as the result, so the later
        // steps never see a null record.
        result = VerifyLicenseInfoLine(infoLine, out licenseData);
        if (result != StatusCode.None || licenseData == null) {
            return result;
        }
        if (!DoProductMatch(licenseData.ProductName, productKey)) {
            return StatusCode.Code7003;
        }
        // The signing key is replaced by a key derived from the signed record's seed; an empty
        // result stops with Code7004.
        if (!GetLicenseDataWithProductKeyProcessed(licenseData.Seed, ref signingKey)) {
            return StatusCode.Code7004;
        }
        try {
            // A negative leaseDays skips the mixing step; zero or more mixes the day count into
            // the key, and any exception is reported as Code7004 rather than Load's Code7000.
            if (leaseDays >= 0) {
                signingKey = KeyParser.MixKey(signingKey, leaseDays);
            }
        }
        catch {
            return StatusCode.Code7004;
        }

        result = VerifyRemainingKeyLines(GetRemainingLinesWithValues(reader), signingKey, licenseData, buildMode);
        if (result != StatusCode.None) {
            return result;
        }

        return StatusCode.None;
    }

    /// <summary>
    /// Lazy: lines are read only as GetYearMonthStep pulls them, and that scan can stop early,
    /// leaving later lines unread.
    /// </summary>
    static IEnumerable<string> GetRemainingLinesWithValues(StreamReader reader) {
        string? line;
        while ((line = reader.ReadLine()) is not null) {
            yield return line;
        }
    }

    /// <summary>
    /// A failed normalization on either side counts as no match; the final compare ignores case.
    /// </summary>
    static bool DoProductMatch(string desiredProduct, string actualProduct) {
        return KeyFormatter.TryNormalizeKey(ref desiredProduct, true, true, "") &&
               KeyFormatter.TryNormalizeKey(ref actualProduct, true, true, "") &&
               string.Compare(desiredProduct, actualProduct, StringComparison.OrdinalIgnoreCase) == 0;
    }

    static bool GetLicenseDataWithProductKeyProcessed(string hintHash, ref string productKey) {
        productKey = KeyParser.ExtractKey(hintHash, productKey);
        return !string.IsNullOrEmpty(productKey);
    }

    static StatusCode VerifyLicenseInfoLine(string infoLine, out License? recoveredLicenseData) {
        recoveredLicenseData = null;
        if (string.IsNullOrEmpty(infoLine)) {
            return StatusCode.Code7002;
        }
        // Splitting on both ':' and ';' must give exactly three parts: an unused prefix, the
        // Base32 payload and its Base32 signature. The signature is checked before any field is
        // parsed, so an altered payload gives Code7006.
        string[] licPartString = infoLine.Split(new[] { ':', ';' });
        if (licPartString.Length != 3) {
            return StatusCode.Code7002;
        }
        byte[] licenseComponent = Base32.Decode(licPartString[1]);
        byte[] licenseSignature = Base32.Decode(licPartString[2]);
        if (!CryptoUtil.VerifyEcdsa(licenseComponent, licenseSignature)) {
            return StatusCode.Code7006;
        }
        // The nine fields are read in order: product id GUID, seed, product name, license id GUID,
        // edition number, a "T" flag, a packed version or "U", and a Base64 owner name and
        // contact. A bad GUID or number throws, which Load turns into Code7000 but Verify does not
        // catch.
        string[] licensedata = Encoding.UTF8.GetString(licenseComponent).Split(',');
        if (licensedata.Length != 9) {
            return StatusCode.Code7002;
        }
        Guid pid = Guid.ParseExact(licensedata[0], "N");
        string keyname = licensedata[1];
        string email = licensedata[2];
        Guid exlid = Guid.ParseExact(licensedata[3], "N");
        SizeLimit mode = (SizeLimit)int.Parse(licensedata[4], NumberStyles.Integer, CultureInfo.InvariantCulture);
        bool bl = string.Compare("T", licensedata[5], StringComparison.OrdinalIgnoreCase) == 0;
        Version? v = null;
        // The version packs four 16-bit parts from high to low, e.g. 281483566841860
        // (0x0001000200030004) becomes 1.2.3.4.
        if (string.Compare("U", licensedata[6], StringComparison.OrdinalIgnoreCase) != 0) {
            ulong version = ulong.Parse(licensedata[6], NumberStyles.Integer, CultureInfo.InvariantCulture);
            v = new Version((int)((version >> 48) & 0xFFFF), (int)((version >> 32) & 0xFFFF), (int)((version >> 16) & 0xFFFF), (int)(version & 0xFFFF));
        }
        string dispname = DecodeLicenseString(licensedata[7]);
        string dispemail = DecodeLicenseString(licensedata[8]);
        // Terms starts with only the "T" flag, and its fifth argument is the current time; the
        // token checks replace that argument with the token's expiry.
        recoveredLicenseData = new License() {
            RawRecord = infoLine,
            Format = "L2",
            ProductId = pid,
            Seed = keyname,
            ProductName = email,
            LicenseId = exlid,
            Edition = mode,
            TargetVersion = v,
            OwnerName = dispname,
            OwnerContact = dispemail,
            Terms = new ActivationFlags(bl, false, false, false, DateTimeOffset.UtcNow, null),
        };
        return StatusCode.None;
    }

    static string DecodeLicenseString(string str) {
        return CryptoUtil.Base64Decode(str);
    }

    /// <summary>
    /// The slot digit comes from the fingerprint checksum and the edition. Candidate lines are
    /// tried from last to first, so the last listed line that decrypts and yields a valid expiry
    /// wins. No candidates gives Code7005, and no valid candidate gives Code7004.
    /// </summary>
    static StatusCode VerifyRemainingKeyLines(IEnumerable<string> lines, string productKey, License licenseInfo, HardwareFingerprint buildMode) {
        SizeLimit mode = licenseInfo.Edition;

        int steplimit = StepLimit;
        int daymod = Checksums.ComputeChecksum(buildMode);
        int dmod = Checksums.ComputeDigit(daymod, mode);

        List<string> uslines = GetYearMonthStep(lines, steplimit, dmod);
        if (uslines.Count == 0) {
            return StatusCode.Code7005;
        }

        for (int i = uslines.Count - 1; i >= 0; i--) {
            string ulinedat = uslines[i];

            string userhash = string.Empty;
            DateTimeOffset? trlexpiry = null;

            try {
                // Decryption uses the record's product name, the derived key, the product id, 1000
                // iterations and SHA-256. Any exception leaves trlexpiry null, and the next
                // earlier candidate is tried.
                userhash = CryptoUtil.DecryptAesToString(Base32.Decode(ulinedat), licenseInfo.ProductName, productKey, licenseInfo.ProductId, 1000, HashAlgorithmName.SHA256);
                trlexpiry = ParseTokenExpiry(userhash, licenseInfo.ProductId, steplimit, dmod);
            }
            catch {
            }
            if (trlexpiry.HasValue) {
                if (trlexpiry.Value.Year == 9999) {
                    // consider 9999 as not having an expiry
                    trlexpiry = null;
                }
                ActivationFlags f = licenseInfo.Terms;
                licenseInfo.SlotIndex = dmod;
                licenseInfo.Terms = new ActivationFlags(f.IsPrimary, f.IsSecondary, f.IsOffline, f.IsTemporary, trlexpiry, f.GracePeriod);
                licenseInfo.MatchedToken = userhash;
                return StatusCode.None;
            }
        }

        return StatusCode.Code7004;
    }

    /// <summary>
    /// Checks an info line and one token without a stream. The slot comes from productId and
    /// saveSeed, while the token's embedded GUID is compared with the signed record's ProductId. A
    /// token that does not validate gives Code3000.
    /// </summary>
    internal static StatusCode Verify(string keyName, string licenseBase64, string userTrialStringBase64, Guid productId, string saveSeed, out License? licenseInfo) {
        if (!string.Equals(keyName, "L2", StringComparison.OrdinalIgnoreCase)) {
            licenseInfo = null;
            return StatusCode.Code7002;
        }
        StatusCode result = VerifyLicenseInfoLine(licenseBase64, out licenseInfo);
        if (result != StatusCode.None || licenseInfo == null) {
            return result;
        }
        SizeLimit mode = licenseInfo.Edition;

        int steplimit = StepLimit;
        int daymod = Checksums.ComputeChecksum(productId, saveSeed);
        int dmod = Checksums.ComputeDigit(daymod, mode);
        DateTimeOffset? trlexpiry = ParseTokenExpiry(userTrialStringBase64, licenseInfo.ProductId, steplimit, dmod);
        if (trlexpiry.HasValue) {
            if (trlexpiry.Value.Year == 9999) {
                trlexpiry = null;
            }
            ActivationFlags f = licenseInfo.Terms;
            licenseInfo.SlotIndex = dmod;
            licenseInfo.Terms = new ActivationFlags(f.IsPrimary, f.IsSecondary, f.IsOffline, f.IsTemporary, trlexpiry, f.GracePeriod);
            return StatusCode.None;
        }
        return StatusCode.Code3000;
    }

    /// <summary>
    /// The decoded token is 20 signed bytes followed by a signature: a 16-byte product GUID, then a
    /// 4-byte int read with machine byte order. The int is (year*100+month)*steplimit+slot; e.g.
    /// 20300307 with steplimit 100 and slot 7 gives year 2030, month 3, and the expiry is the first
    /// day of that month. Any decode, range or signature failure returns null.
    /// </summary>
    static DateTimeOffset? ParseTokenExpiry(string b64, Guid productId, int steplimit, int dmod) {
        try {
            byte[] seed = CryptoUtil.Base64DecodeBytes(b64);
            if (seed.Length <= 20) {
                return null;
            }
            if (!CryptoUtil.VerifyEcdsa(Slice(seed, 0, 20), Slice(seed, 20, seed.Length - 20))) {
                return null;
            }
            if (new Guid(Slice(seed, 0, 16)) != productId) {
                return null;
            }
            int stepbased = BitConverter.ToInt32(seed, 16);
            if ((stepbased % steplimit) != dmod) {
                return null;
            }
            stepbased /= steplimit;
            int year = stepbased / 100;
            int month = stepbased % 100;
            return new DateTimeOffset(CultureInfo.InvariantCulture.Calendar.ToDateTime(year, month, 1, 0, 0, 0, 0));
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// Clamps the length to the bytes left after offset, so a short array gives a shorter slice
    /// instead of a copy error.
    /// </summary>
    static byte[] Slice(byte[] seed, int offset, int length) {
        if (offset + length > seed.Length) {
            length = seed.Length - offset;
        }
        byte[] result = new byte[length];
        System.Array.Copy(seed, offset, result, 0, length);
        return result;
    }

    /// <summary>
    /// Each line is "number:payload", with the number laid out as year*100+month, then times
    /// steplimit plus a slot. The scan ends at the first line that does not split into two parts,
    /// is not an integer, or has a year-month above the current local one. For example, with limit
    /// 203006 a line numbered 20300703 ends the scan. Lines for other slots are skipped without
    /// ending it.
    /// </summary>
    static List<string> GetYearMonthStep(IEnumerable<string> lines, int steplimit, int dmod) {
        DateTime curr = DateTime.Now;
        int currYear = CultureInfo.InvariantCulture.Calendar.GetYear(curr);
        int currMon = CultureInfo.InvariantCulture.Calendar.GetMonth(curr);
        int limit = (currYear * 100) + currMon;
        List<string> steps = new List<string>();
        foreach (string line in lines) {
            if (line == null) {
                break;
            }
            string[] dmods = line.Split(':');
            if (dmods.Length != 2) {
                break;
            }
            if (!int.TryParse(dmods[0], out int indiv)) {
                break;
            }
            if (indiv / steplimit > limit) {
                break;
            }
            if ((indiv % steplimit) == dmod) {
                steps.Add(dmods[1]);
            }
        }
        return steps;
    }

    /// <summary>
    /// A factor of 100 keeps the slot in the last two decimal digits of each step number, so a slot
    /// of 100 or more can never match.
    /// </summary>
    static int StepLimit => 100;
}
