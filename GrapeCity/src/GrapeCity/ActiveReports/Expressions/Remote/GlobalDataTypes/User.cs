using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
    [Serializable]
    public sealed class User
    {
        private string _userID;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public User()
        {
            Language = CultureInfo.CurrentCulture.Name;
        }

        internal User(string userID, string language)
        {
            _userID = userID;
            this.Language = language;
        }

        internal static string GetUserID()
        {
            // Each part stays empty if reading its variable isn't permitted, so the result can be
            // just "\" or "DOMAIN\".
            string domainName = string.Empty, userName = string.Empty;
            ExecuteWithAssert(new EnvironmentPermission(EnvironmentPermissionAccess.Read, "USERDOMAIN"), (a) =>
            {
                if (a) 
                    domainName = Environment.UserDomainName;
            });
            ExecuteWithAssert(new EnvironmentPermission(EnvironmentPermissionAccess.Read, "USERNAME"), (a) =>
            {
                if (a)
                    userName = Environment.UserName;
            });
            return domainName + @"\" + userName;
        }

        /// <summary>
        /// Calls action with true after asserting the permission, or with false when the assert
        /// fails with a SecurityException or InvalidOperationException.
        /// </summary>
        [SecuritySafeCritical]
        public static void ExecuteWithAssert(CodeAccessPermission permission, Action<bool> action)
        {
            if (permission == null)
                throw new ArgumentNullException("permission");
            if (action == null)
                throw new ArgumentNullException("action");

            // success marks that an assert is active and must be reverted; success2 tells an
            // InvalidOperationException raised after the assert, which is rethrown, from one
            // raised by Assert itself.
            bool success = false, success2 = false;

            try
            {
                permission.Assert();
                success = success2 = true;
                action.Invoke(true);
            }
            catch (SecurityException)
            {
                action.Invoke(false);
            }
            catch (InvalidOperationException)
            {
                if (success2) throw;
                action.Invoke(false);
            }
            finally
            {
                // Reverts only when the assert actually took effect.
                if (success) CodeAccessPermission.RevertAssert();
            }
        }

        [DataMember]
        public string UserID
        {
            get
            {
                // Null or empty triggers the environment lookup, so assigning an empty string
                // restores the default on the next read.
                if (string.IsNullOrEmpty(_userID))
                    _userID = GetUserID();
                return _userID;
            }
            set { _userID = value; }
        }

        [DataMember]
        public string Language { get; set; }

        public string this[string name]
        {
            get
            {
                // Names other than UserID and Language yield null.
                if (String.Equals(name, "UserID", StringComparison.OrdinalIgnoreCase))
                    return UserID;
                if (String.Equals(name, "Language", StringComparison.OrdinalIgnoreCase))
                    return Language;
                
                return null;
            }
        }
    }
}
