/*
 * Base for licenses built from a LicenseInfo record and its native text. The constructor parses
 * edition, features, grace period and local-usage fields from the record's JSON strings once.
 * Expiry merges the activation expiry with a local expiration, and LeftDays, LeftGraceDays and
 * State are derived from it in that chain. Compare ranks two licenses so callers can pick the best
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal abstract class ProductLicense
    {
        private readonly LicenseInfo _data;
        private readonly string _nativeData;
        protected ProductLicense(LicenseInfo data, string nativeData)
        {
            _data = data;
            _nativeData = nativeData;
            // With null data every parse sees null and yields the default. Edition becomes empty,
            // Features an empty set, and the numbers zero or false.
            Edition = LicenseParser.GetLicenseValue<string>(_data?.Features, "E") ?? string.Empty;
            var featureString = LicenseParser.GetLicenseValue<string>(_data?.Features, "F");
            // An F value of a,b yields the set {a, b}; a missing value yields an empty set.
            Features = new HashSet<string>(featureString?.Split(',') ?? new string[0]);
            GracePeriod = LicenseParser.GetLicenseValue<int>(_data?.Features, "GP");
            AllowPlugIn = LicenseParser.GetLicenseValue<int>(_data?.Features, "P") == 1;
            BuiltInTrial = LicenseParser.GetLicenseValue<int>(_data?.Features, "T") == 1;
            LocalUsage = LicenseParser.GetLicenseValue<string>(_data?.ExtraData, "LOCAL") ?? string.Empty;
            // ExpiredDate reads this as Unix seconds; zero means none is set.
            LocalExpiration = LicenseParser.GetLicenseValue<long>(_data?.ExtraData, "LOCAL_EXPIRATION");
        }
        protected LicenseInfo Data
        {
            get
            {
                return _data;
            }
        }
        public string NativeData
        {
            get
            {
                return _nativeData;
            }
        }
        public Guid ProductId
        {
            get
            {
                return _data?.ProductId ?? Guid.Empty;
            }
        }
        public string SerialKey
        {
            get
            {
                return _data?.MaskedSerialKey ?? string.Empty;
            }
        }
        public string BasedSerialKey
        {
            get
            {
                if (_data != null)
                {
                    return GetBaseKey(_data);
                }
                return string.Empty;
            }
        }
        public abstract string DisplayName { get; }
        public DateTimeOffset Date
        {
            get
            {
                return _data?.Date ?? DateTimeOffset.MinValue;
            }
        }
        public Version Version
        {
            get
            {
                return _data?.Version ?? new Version();
            }
        }
        public bool ApplyToAllVersion
        {
            get
            {
                // True only when data exists and its version maps to zero, the same rule
                // LicensedProduct.Accepts uses.
                return _data != null && LicenseCrypto.VersionToNumber(_data.Version) == 0ul;
            }
        }
        public string Edition { get; private set; }
        public HashSet<string> Features { get; private set; }
        public int GracePeriod { get; private set; }
        public bool AllowPlugIn { get; private set; }
        public bool BuiltInTrial { get; private set; }
        public string LocalUsage { get; private set; }
        public long LocalExpiration { get; private set; }
        public bool CanRefresh
        {
            get
            {
                return _data?.ActivationParameters.AllowDeactivation ?? false;
            }
        }
        public bool CanDeactivate
        {
            get
            {
                return _data?.ActivationParameters.AllowDeactivation ?? false;
            }
        }
        public bool Trial
        {
            get
            {
                return _data?.ActivationParameters.Trial ?? false;
            }
        }
        public int? LeftDays
        {
            get
            {
                var datetime = ExpiredDate;
                if (datetime == null)
                {
                    return null;
                }
                // Counts whole calendar days in local time, regardless of the hour: expiring
                // tomorrow gives 1, today 0, yesterday -1.
                return (datetime.Value.LocalDateTime.Date - DateTime.Today.Date).Days;
            }
        }
        public int? LeftGraceDays
        {
            get
            {
                var leftDays = LeftDays;
                if (leftDays == null)
                {
                    return null;
                }
                var gracePeriod = GracePeriod;
                // For example, 3 days left with a 7-day grace period gives 10.
                return leftDays + gracePeriod;
            }
        }
        public virtual DateTimeOffset? ExpiredDate
        {
            get
            {
                var datetime = _data?.ActivationParameters.ExpiredDate;
                var expirationData = LocalExpiration;
                if (expirationData != 0)
                {
                    var localDate = DateTimeOffset.FromUnixTimeSeconds(expirationData);
                    // The earlier of the two dates wins. With an activation expiry on day 10 and a
                    // local one on day 5, day 5 is used.
                    datetime = datetime == null ? localDate : (datetime.Value < localDate ? datetime.Value : localDate);
                }
                if (datetime == null)
                {
                    return null;
                }
                return datetime.Value.ToLocalTime();
            }
        }
        public ActivationApi.ActivationState State
        {
            get
            {
                if (_data == null)
                {
                    return ActivationApi.ActivationState.Invalid;
                }
                var leftDays = LeftDays;
                if (leftDays == null) // Never expired
                {
                    return ActivationApi.ActivationState.Valid;
                }
                if (leftDays >= 0) // Not yet expired
                {
                    return ActivationApi.ActivationState.Valid;
                }
                // For example, 3 days past expiry with a 7-day grace period leaves 4, so the state
                // is GracePeriod. At 8 days past it is Expired.
                var leftGraceDays = leftDays + GracePeriod;
                if (leftGraceDays >= 0) // Grace Period
                {
                    return ActivationApi.ActivationState.GracePeriod;
                }
                return ActivationApi.ActivationState.Expired;
            }
        }
        /// <summary>
        /// Returns a negative number when lic1 should be preferred. ComponentLicense treats a
        /// negative result as a better license.
        /// </summary>
        public static int Compare(ProductLicense lic1, ProductLicense lic2)
        {
            if (ReferenceEquals(lic1, lic2))
            {
                return 0;
            }
            // A null license ranks after any non-null one.
            if (lic1 == null || lic2 == null)
            {
                return (lic1 != null ? -1 : 1);
            }
            if (lic1.State != lic2.State)
            {
                // The license whose State has the larger enum value ranks first.
                return lic2.State - lic1.State;
            }
            if (lic1.Trial != lic2.Trial)
            {
                // A non-trial license ranks before a trial.
                return lic1.Trial ? 1 : -1;
            }
            // A license that never expires counts as 3,650,000 days, ahead of any dated one. With
            // 10 and 40 days left, the 40-day license ranks first.
            var days = lic1.LeftGraceDays ?? 365 * 10000;
            var days2 = lic2.LeftGraceDays ?? 365 * 10000;
            if (days != days2)
            {
                return days2 - days;
            }
            // Ties fall back to an ordinal comparison of display names.
            return string.CompareOrdinal(lic1.DisplayName, lic2.DisplayName);
        }
        /// <summary>
        /// Reads the BK value from the extra data and formats it when it is non-empty. Missing
        /// extra data, a missing value or any exception yields an empty string.
        /// </summary>
        public static string GetBaseKey(LicenseInfo licenseData)
        {
            try
            {
                if (licenseData.ExtraData != null)
                {
                    var key = LicenseParser.GetLicenseValue<string>(licenseData.ExtraData, "BK");
                    if (key != null)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            SerialKeyHelper.TryFormatSerialKey(ref key, false, true, "");
                        }
                    }
                    return key ?? string.Empty;
                }
            }
            catch
            {
                //ignore the exception
            }
            return string.Empty;
        }
    }
}
