/*
 * Read-only license view for a LicensedComponent type T: activation state, validity, license
 * details and days left. VerifyLicense reports its result through out parameters.
 */
using GrapeCity.Common;
using System;

#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal interface IWinLicenseInfo<out T> where T : LicensedComponent, new()
  {
    T Product { get; }

    ActivationState State { get; }

    bool IsValid { get; }

    string LicenseText { get; }

    bool Trial { get; }

    string Edition { get; }

    string Features { get; }

    string Domains { get; }

    string SerialKey { get; }

    string MachineName { get; }

    bool IsRuntime { get; }

    DateTime BaseDate { get; }

    int GetLeftDays();

    void VerifyLicense(out ActivationState state, out string message);
  }
}
