using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Reports whether the current application domain runs with full trust.
	/// </summary>
	internal static class FullTrustChecker
	{
		private static bool? _isFullTrust;
        /// <summary>
        /// By default .NET Core and later versions of .NET are always running with full trust, and will return true.
        /// </summary>
        public static bool IsFullTrust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                // Only a false result is cached. A successful check runs again on every access.
                if (_isFullTrust != null)
                    return (bool)_isFullTrust;
                try
                {
                    return AppDomain.CurrentDomain.IsFullyTrusted;
                }
                catch (System.Security.SecurityException)
                {
                    // A SecurityException raised by the check is treated as partial trust.
                    _isFullTrust = false;
                }
                return (bool)_isFullTrust;
			}
		}
	}
}
