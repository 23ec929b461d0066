/*
 * Reports whether the code runs with unrestricted permissions by demanding an unrestricted
 * permission set and then asking the current application domain.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Win.Internal {
	/// <summary>Contains helper methods finding out sandbox level.</summary>
	internal static class FullTrustChecker {
		private static bool? _isFullTrust;
		public static bool IsFullTrust {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				if (_isFullTrust != null) {
					return _isFullTrust.Value;
				}

				try {
					new PermissionSet(PermissionState.Unrestricted).Demand();
					return AppDomain.CurrentDomain.IsFullyTrusted;
				} catch (SecurityException) {
					// A failed demand is cached, so later reads return false without demanding
					// again.
					_isFullTrust = false;
				}


				return _isFullTrust.Value;
			}
		}
	}
}
