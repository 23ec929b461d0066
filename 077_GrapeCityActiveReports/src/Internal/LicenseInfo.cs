/*
 * Immutable result of one licence lookup. GetLicense builds it and wraps it in a LicenseInstance.
 * The provider's dialog, end-of-application and message logic, and LicenseExtensions, all decide
 * from its flags. Every value is set in a constructor, and the only derived values are IsEmpty and
 * IsPRO.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class LicenseInfo
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.ComponentModel.LicenseUsageMode UsageMode { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool Exist { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool Valid { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsTrial { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool Expired { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int DaysLeft { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.DateTime CompiledDate { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string ComputerName { get; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsEmpty
        {
            get
            {
                // True only when Exist, Valid and Expired are false, IsTrial is true, DaysLeft is
                // zero, the date is DateTime.MinValue and the computer name is null or empty.
                // GetEndApplicationMessage checks this first, so such an info gets the no-licence
                // message rather than the not-exist one.
                return !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == System.DateTime.MinValue && string.IsNullOrEmpty(ComputerName);
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsPRO { get; }

        public GrapeCity.Licenses.Features Features { get; }
        public readonly string LicenseText;

        /// <summary>
        /// Sets only the mode. Every flag stays false, DaysLeft zero, CompiledDate MinValue,
        /// Features its zero value, and both strings null.
        /// </summary>
        internal LicenseInfo(System.ComponentModel.LicenseUsageMode mode)
        {
            UsageMode = mode;
        }

        internal LicenseInfo(System.ComponentModel.LicenseUsageMode mode, bool exist, bool valid, bool isTrial, bool expired, int daysLeft, System.DateTime compiledDate, string computerName, GrapeCity.Licenses.Features features, string licenseText)
        {
            UsageMode = mode;
            Exist = exist;
            Valid = valid;
            IsTrial = isTrial;
            Expired = expired;
            DaysLeft = daysLeft;
            CompiledDate = compiledDate;
            ComputerName = computerName;
            // IsPRO is derived rather than passed in. For example, features parsed from "all" are
            // Professional, so IsPRO is true.
            IsPRO = features.HasFlag(GrapeCity.Licenses.Features.Professional);
            Features = features;
            LicenseText = licenseText;
        }
    }
}
