/*
 * Runs a callback under an asserted code-access permission and passes it true when the assert took
 * effect, or false when the assert was refused. ExecuteWithMemberAccessAssert wraps
 * ExecuteWithAssert with a reflection member-access permission. The assert is reverted in finally
 * only if it was actually made.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace GrapeCity.ActiveReports
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AssertionHelper
	{
		public static void ExecuteWithMemberAccessAssert(Action<bool> action)
		{
			var permission = new System.Security.Permissions.ReflectionPermission(System.Security.Permissions.ReflectionPermissionFlag.MemberAccess);
			ExecuteWithAssert(permission, new Action<bool>((bool a) =>
			{
				action(a);
			}));
		}

		/// <exception cref="T:System.ArgumentNullException">permission is null.
		///             -or-
		///             action is null.</exception>
		[SecuritySafeCritical]
		public static void ExecuteWithAssert(CodeAccessPermission permission, Action<bool> action)
		{
			if (permission == null)
				throw new ArgumentNullException(nameof(permission));
			if (action == null)
				throw new ArgumentNullException(nameof(action));
			// asserted means the assert is active and must be reverted; actionRan means the action already
			// ran with true.
			var asserted = false;
			var actionRan = false;
			try
			{
				permission.Assert();
				asserted = true;
				actionRan = true;
				action(true);
			}
			catch (SecurityException)
			{
				// This also catches a SecurityException thrown by the callback itself, so the
				// callback can run a second time with false.
				action(false);
			}
			catch (InvalidOperationException)
			{
				// An InvalidOperationException from inside the callback is rethrown, not retried
				// with false.
				if (actionRan)
				{
					throw;
				}
				action(false);
			}
			finally
			{
				if (asserted)
				{
					CodeAccessPermission.RevertAssert();
				}
			}
		}
	}
}
