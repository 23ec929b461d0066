/*
 * Reports whether the current application domain runs with full trust, by demanding an
 * unrestricted permission set.
 */
using System;
using GrapeCity.ActiveReports.Document;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class TrustChecker
    {
        private static bool? _isFullTrust;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public static bool IsFullTrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only a failed demand stores a value here. When the demand succeeds,
                // IsFullyTrusted is returned without being stored, so later calls repeat the
                // demand.
                if (_isFullTrust != null)
                    return _isFullTrust.Value;
                try
                {
                    new System.Security.PermissionSet(System.Security.Permissions.PermissionState.Unrestricted).Demand();
                    return AppDomain.CurrentDomain.IsFullyTrusted;
                }
                catch (System.Security.SecurityException)
                {
                    _isFullTrust = false;
                }

                return _isFullTrust.Value;
            }
        }
    }
}
