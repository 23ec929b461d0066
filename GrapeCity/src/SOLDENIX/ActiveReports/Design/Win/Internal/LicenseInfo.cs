/*
 * Holds a read-only snapshot of one license check result, set entirely in a constructor and never
 * changed afterwards. The long constructor fills every member and derives IsPRO from the feature
 * flags; the short one sets only the usage mode. IsEmpty reports whether the values match one
 * particular all-default trial state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class LicenseInfo
    {
        public readonly string LicenseText;

        /// <summary>
        /// Every other member keeps its default, so such an instance has IsTrial false and
        /// therefore IsEmpty false, with null LicenseText and no features.
        /// </summary>
        internal LicenseInfo(LicenseUsageMode usageMode)
        {
            this.UsageMode = usageMode;
        }

        internal LicenseInfo(LicenseUsageMode usageMode, bool exist, bool valid, bool isTrial, bool expired, int daysLeft, DateTime compiledDate, string computerName, Features1 features, string licenseText)
        {
            this.UsageMode = usageMode;
            this.Exist = exist;
            this.Valid = valid;
            this.IsTrial = isTrial;
            this.Expired = expired;
            this.DaysLeft = daysLeft;
            this.CompiledDate = compiledDate;
            this.ComputerName = computerName;

            // IsPRO is derived from the Professional flag rather than passed in, so it always
            // agrees with Features.
            this.IsPRO = features.HasFlag(Features1.Professional);
            this.Features = features;
            this.LicenseText = licenseText;
        }

        #region Includes Properties

        /// <summary>
        /// Hidden from debugger variable windows, like every property here except Features.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LicenseUsageMode UsageMode
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool Exist
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool Valid
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTrial
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool Expired
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DaysLeft
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DateTime CompiledDate
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string ComputerName
        {
            get;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsEmpty
        {
            get
            {
                // True only for the exact combination: nothing exists or is valid, trial set, not
                // expired, zero days left, DateTime.MinValue compile date and no computer name;
                // any single differing value makes it false.
                return !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue && string.IsNullOrEmpty(ComputerName);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPRO
        {
            get;
        }

        public Features1 Features
        {
            get;
        }

        #endregion
    }
}
