/*
 * Wraps one LicenseData record and its native text. The constructor parses the feature and
 * extra-data fields once with JsonHelper. Expiry, days left and activation state are derived from
 * them on each read, and subclasses may override the expiry. Compare ranks licenses so a holder
 * can pick the best one. The design-time subclass is tied to a product and a file name, and the
 * runtime subclass to a build date and machine.
 */
using System;
using System.Collections.Generic;

namespace GARRITO
{

    internal abstract class SA3ComponentLicense
    {
        private LicenseData _data;
        private string _nativeData;
        protected LicenseData Data { get { return _data;} }
        public string NativeData { get { return _nativeData; } }
        public Guid ProductId { get { return _data?.ProductId ?? Guid.Empty; } }
        public string SerialKey { get { return _data?.MaskedSerialKey ?? string.Empty; } }
        public string BasedSerialKey {
            get
            {
                if (_data != null)
                {
                    return GetBaseKey(_data);
                }
                return string.Empty;
            }
        }
        public DateTimeOffset Date { get { return _data?.Date ?? DateTimeOffset.MinValue; } }
        public Version Version { get { return _data?.Version ?? new Version(); } }
        /// <summary>
        /// A version number of zero marks a license valid for every version, matching the rule in
        /// ProductDescriptor.Accepts.
        /// </summary>
        public bool ApplyToAllVersion { get { return _data != null && Crypto.VersionToNumber(_data.Version) == 0; } }

        // dynamic
        public string Edition { get; private set; }
        public HashSet<string> Features { get; private set; }
        public int GracePeriod { get; private set; }
        public bool AllowPlugIn { get; private set; }
        public bool BuiltInTrial { get; private set; }
        public string LocalUsage { get; private set; }
        public long LocalExpiration { get; private set; }
        public abstract string DisplayName { get; }
        public bool CanRefresh { get { return _data != null && _data.ActivationParameters.AllowDeactivation; } }
        public bool CanDeactivate { get { return _data != null && _data.ActivationParameters.AllowDeactivation; } }
        public bool Trial { get { return _data != null && _data.ActivationParameters.Trial; } }
        /// <summary>
        /// Counts whole calendar days from today to the local date of expiry: expiry tomorrow gives
        /// 1, today gives 0 and yesterday gives -1. It is null when there is no expiry.
        /// </summary>
        public int? LeftDays {
            get {
                var expiredDate = ExpiredDate;
                if (expiredDate == null)
                {
                    return null;
                }
                return (int)(expiredDate.Value.LocalDateTime.Date - DateTime.Today.Date).TotalDays;
            } 
        }
        /// <summary>
        /// Null propagates, so a license without an expiry also has no grace-day count.
        /// </summary>
        public int? LeftGraceDays { get { return (LeftDays) + GracePeriod; } }
        /// <summary>
        /// Takes the earlier of the activation expiry and the LOCAL_EXPIRATION Unix-seconds value,
        /// where zero means no local limit, and returns it in local time.
        /// </summary>
        public virtual DateTimeOffset? ExpiredDate {
            get
            {
                var result = _data?.ActivationParameters.ExpiredDate;
                var localExpiration = LocalExpiration;
                if (localExpiration != 0)
                {
                    var d = DateTimeOffset.FromUnixTimeSeconds(localExpiration);
                    result = result == null || result.Value >= d ? d : result;
                }
                return result?.ToLocalTime();
            }
        }
        /// <summary>
        /// With GracePeriod 7, LeftDays -3 gives 4 and so GracePeriod, while LeftDays -8 gives -1
        /// and so Expired. A null record is Invalid, and no expiry is Valid.
        /// </summary>
        public ActivationState State
        {
            get
            {
                if (_data == null)
                {
                    return ActivationState.Invalid;
                }
                var leftDeys = LeftDays;
                if (leftDeys == null)
                {
                    return ActivationState.Valid;
                }
                if (leftDeys >= 0)
                {
                    return ActivationState.Valid;
                }
                var leftGraceDays = GracePeriod + leftDeys;
                if (leftGraceDays >= 0)
                {
                    return ActivationState.GracePeriod;
                }
                return ActivationState.Expired;
            }
        }
        /// <summary>
        /// A negative result ranks lic1 first, and null sorts last. After that, the higher numeric
        /// State wins, then non-trial beats trial, then more remaining grace days win. A missing
        /// expiry counts as 3,650,000 days, so it beats any dated license. Ties fall back to an
        /// ordinal DisplayName comparison.
        /// </summary>
        public static int Compare(SA3ComponentLicense lic1, SA3ComponentLicense lic2)
        {
            if (lic1 == lic2)
            {
                return 0;
            }
            if (lic1 == null || lic2 == null)
            {
                return lic1 != null ? -1 : 1;
            }
            if (lic1.State != lic2.State)
            {
                return (int)lic2.State - (int)lic1.State;
            }
            if (lic1.Trial != lic2.Trial)
            {
                return lic1.Trial ? 1 : -1;
            }
            var leftDays1 = lic1.LeftGraceDays ?? 365 * 10000;
            var leftDays2 = lic2.LeftGraceDays ?? 365 * 10000;
            if (leftDays1 != leftDays2)
            {
                return leftDays2 - leftDays1;
            }
            return string.CompareOrdinal(lic1.DisplayName, lic2.DisplayName);
        }

        /// <summary>
        /// Reads the "BK" extra-data value and passes it through
        /// SerialKeyHelper.TryFormatSerialKey; any exception, or missing extra data, yields an
        /// empty string.
        /// </summary>
        public static string GetBaseKey(LicenseData licenseData)
        {
            try
            {
                if (licenseData.ExtraData!=null)
                {
                    var baseKey = JsonHelper.GetLicenseValue<string>(licenseData.ExtraData, "BK");
                    if (baseKey != null && !string.IsNullOrEmpty(baseKey))
                    {
                        SerialKeyHelper.TryFormatSerialKey(ref baseKey, false, true, "");
                    }
                    return baseKey ?? string.Empty;
                }
            }
            catch
            {
                // ignored
            }
            return string.Empty;
        }

        /// <summary>
        /// The data may be null, in which case every parsed field takes its default or empty value.
        /// </summary>
        protected SA3ComponentLicense(LicenseData data, string nativeData)
        {
            _data = data;
            _nativeData = nativeData;
            Edition = JsonHelper.GetLicenseValue<string>(_data?.Features, "E") ?? string.Empty;
            // "F" holds a comma-separated list, so "A,B" becomes the set {A, B}; when it is absent
            // the set is empty, not null.
            var features = JsonHelper.GetLicenseValue<string>(_data?.Features, "F")?.Split(new char[] { ',' });
            Features = new HashSet<string>(features ?? Array.Empty<string>());
            GracePeriod = JsonHelper.GetLicenseValue<int>(_data?.Features, "GP");
            // Only the exact value 1 turns these flags on; a missing or non-numeric value reads as
            // 0.
            AllowPlugIn = JsonHelper.GetLicenseValue<int>(_data?.Features, "P") == 1;
            BuiltInTrial = JsonHelper.GetLicenseValue<int>(_data?.Features, "T") == 1;
            LocalUsage = JsonHelper.GetLicenseValue<string>(_data?.ExtraData, "LOCAL") ?? string.Empty;
            LocalExpiration = JsonHelper.GetLicenseValue<long>(_data?.ExtraData, "LOCAL_EXPIRATION");
        }
    }


    internal sealed class SA3DesignTimeLicense : SA3ComponentLicense
    {
        private Product _product;
        private string _filename;
        private string _displayName;

        public Product Product { get { return _product; } }
        public string FileName { get { return _filename; } }
        public override string DisplayName { get { return _displayName; } }
        /// <summary>
        /// For a built-in trial activated as a trial, expiry is 30 days after the install date the
        /// product data records. That holds only when the date is no more than one day in the
        /// future; otherwise the base expiry applies.
        /// </summary>
        public override DateTimeOffset? ExpiredDate {
            get
            {
                if (BuiltInTrial && Trial)
                {
                    if (Data == null)
                    {
                        return base.ExpiredDate;
                    }
                    var installationDate = Product.Data.GetLicenseInstallDate(Data.ActivationCode);
                    if (installationDate != null && installationDate <= DateTimeOffset.UtcNow.AddDays(1))
                    {
                        var time = installationDate.Value;
                        return time.AddDays(30);
                    }
                }
                return base.ExpiredDate;
            }
        }
        public SA3DesignTimeLicense(Product product, string filename, LicenseData data, string nativeData) : base(data, nativeData)
        {
            _product = product;
            _filename = filename;
            // The raw name stays in _filename, and only the display name gets the formatted
            // version of it.
            SerialKeyHelper.TryFormatSerialKey(ref filename, true, true, "");
            _displayName = filename;
        }
    }

    internal sealed class SA3RunTimeLicense : SA3ComponentLicense
    {
        private DateTimeOffset _buildDate;
        private string _buildMachine;
        private string _displayName;

        public override string DisplayName { get { return _displayName; } }
        public DateTimeOffset BuildDate { get { return _buildDate; } }
        public string BuildMachine { get { return _buildMachine; } }

        /// <summary>
        /// A non-trial runtime license has no expiry at all. A trial expires 30 days after the
        /// build date, unless that date lies in the future, in which case the base expiry is used.
        /// </summary>
        public override DateTimeOffset? ExpiredDate {
            get
            {
                if (Trial)
                {
                    var time = _buildDate;
                    if (time > DateTimeOffset.UtcNow)
                    {
                        return base.ExpiredDate;
                    }
                    return time.AddDays(30);
                }
                return null;
            }
        }

        public SA3RunTimeLicense(LicenseData data, string nativeData, DateTimeOffset buildDate, string buildMachine) : base(data, nativeData)
        {
            _buildDate = buildDate;
            _buildMachine = buildMachine;
            var baseKey = BasedSerialKey;
            // Shows the base key when one exists, otherwise the masked serial key.
            _displayName = string.IsNullOrEmpty(baseKey) ? SerialKey : baseKey;
        }
    }
}
