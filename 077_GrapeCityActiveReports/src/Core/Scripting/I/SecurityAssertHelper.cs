/*
 * Runs a callback under an asserted code-access permission and reverts the assert afterwards. The
 * callback receives true when it runs after a successful Assert. It is called with false after a
 * SecurityException, or after an InvalidOperationException thrown before the callback started. An
 * InvalidOperationException raised by the callback itself is rethrown.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Core.Scripting.I
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal static class SecurityAssertHelper
  {
    public static void ExecuteWithMemberAccessAssert(Action<bool> action)
    {
      SecurityAssertHelper.ExecuteWithAssert(
        new ReflectionPermission(ReflectionPermissionFlag.MemberAccess),
        b => action(b));
    }

    [System.Security.SecuritySafeCritical]
    public static void ExecuteWithAssert(CodeAccessPermission permission, Action<bool> action)
    {
      if (permission == null)
        throw new ArgumentNullException(nameof(permission));
      if (action == null)
        throw new ArgumentNullException(nameof(action));
      bool flag1 = false;
      bool flag2 = false;
      try
      {
        permission.Assert();
        flag1 = true;
        // flag2 marks that the callback has started, which separates an InvalidOperationException
        // thrown by Assert from one thrown by the callback.
        flag2 = true;
        action(true);
      }
      catch (SecurityException)
      {
        action(false);
      }
      catch (InvalidOperationException)
      {
        if (flag2)
          throw;
        action(false);
      }
      finally
      {
        // RevertAssert runs only when Assert succeeded, because flag1 is set right after it.
        if (flag1)
          CodeAccessPermission.RevertAssert();
      }
    }
  }
}
