/*
 * Immutable snapshot of one license check: whether a license exists, is valid, trial or expired,
 * days left, compile date, machine name, feature flags and raw text. The mode-only constructor
 * leaves every other member at its default, so Exist, Valid and Expired are false, Features is
 * zero and LicenseText is null. The full constructor sets every member and derives IsPRO from the
 * Professional flag, so the two can never disagree.
 */
using System;
using System.Diagnostics;
namespace GrapeCity.ActiveReports.Win.Internal;

internal sealed class LicenseInfo
{
    public readonly string LicenseText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public System.ComponentModel.LicenseUsageMode UsageMode { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool Exist { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool Valid { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsTrial { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool Expired { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int DaysLeft { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DateTime CompiledDate { get; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string ComputerName { get; }

    /// <summary>
    /// True only when every member matches a blank result: no license, not valid, trial, not
    /// expired, zero days, DateTime.MinValue compile date and no computer name.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEmpty => !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue && string.IsNullOrEmpty(ComputerName);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPRO { get; }

    public GrapeCity.Licenses.Features Features { get; }

    /// <summary>
    /// For this form, InfoLicense.LicenseKey returns null and LicenseExtensions.IsLicensed returns
    /// false, because Exist stays false.
    /// </summary>
    internal LicenseInfo(System.ComponentModel.LicenseUsageMode mode)
    {
        UsageMode = mode;
    }

    internal LicenseInfo(System.ComponentModel.LicenseUsageMode mode, bool exist, bool valid, bool isTrial, bool expired, int daysLeft, DateTime compiledDate, string computerName, GrapeCity.Licenses.Features features, string licenseText)
    {
        UsageMode = mode;
        Exist = exist;
        Valid = valid;
        IsTrial = isTrial;
        Expired = expired;
        DaysLeft = daysLeft;
        CompiledDate = compiledDate;
        ComputerName = computerName;
        // Derived from the supplied flags rather than passed separately.
        IsPRO = features.HasFlag(GrapeCity.Licenses.Features.Professional);
        Features = features;
        LicenseText = licenseText;
    }
}
