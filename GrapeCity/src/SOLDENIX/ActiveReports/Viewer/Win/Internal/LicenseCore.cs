/*
 * Read-only view of a license for a licensed component type T: its activation state, validity,
 * license details and remaining days. VerifyLicense returns a state and a message through out
 * parameters, and the covariant T allows upcasting.
 */
using GrapeCity.Common;
using System;

#nullable disable
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
  internal interface LicenseCore<out T> where T : LicensedComponentBase, new()
  {
    T Product { get; }

    ActivationState2 State { get; }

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

    void VerifyLicense(out ActivationState2 state, out string message);
  }
}
