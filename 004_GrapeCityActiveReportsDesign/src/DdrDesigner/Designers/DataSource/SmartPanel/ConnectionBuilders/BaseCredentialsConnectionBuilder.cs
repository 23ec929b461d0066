/*
 * Adds user id, password, integrated security and persist-security-info properties on top of
 * per-key editing. Each property reads and writes one key through the indexer and UpdateKey. The
 * base hook is turned into property-change notifications. Subclasses can rename the user and
 * password keys for their provider.
 */
using System;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal class BaseCredentialsConnectionBuilder : BaseConnectionBuilder, ICredentialsConnectionBuilder
    {
        #region Constructors

        public BaseCredentialsConnectionBuilder(DbConnectionStringBuilder csb) : base(csb)
        {
        }

        #endregion

        /// <summary>
        /// Virtual so providers can use their own spellings; the hook and properties always use the
        /// current value.
        /// </summary>
        protected virtual string PasswordKey => "Password";
        protected virtual string UserIdKey => "User Id";

        /// <summary>
        /// Only these three keys raise a property notification; a "Persist Security Info" change
        /// raises none.
        /// </summary>
        protected override void OnConnectionPropertyChanged(string key)
        {
            if (key == PasswordKey)
            {
                RaisePropertyChanged(nameof(Password));
            }
            else if (key == UserIdKey)
            {
                RaisePropertyChanged(nameof(UserId));
            }
            else if (key == "Integrated Security")
            {
                RaisePropertyChanged(nameof(IntegratedSecurity));
            }
        }

        public virtual string Password
        {
            get => this[PasswordKey]; 
            set => UpdateKey(value, PasswordKey);
        }

        public virtual string UserId
        {
            get => this[UserIdKey]; 
            set => UpdateKey(value, UserIdKey);
        }

        public virtual bool IntegratedSecurity
        {
            get
            {
                // Either spelling, in any case, reads as true; any other value, such as "yes",
                // reads as false.
                var val = this["Integrated Security"];
                return
                   string.Equals(val, "True", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(val, "SSPI", StringComparison.InvariantCultureIgnoreCase);
            }
            set
            {
                // Turning it off writes "", which removes the key.
                UpdateKey(value ? "True" : string.Empty, "Integrated Security");
                // Turning it on also sets Persist Security Info to False and removes user and
                // password; each UpdateKey raises its own events.
                if (value)
                {
                    UpdateKey("False", "Persist Security Info");
                    UpdateKey(string.Empty, UserIdKey);
                    UpdateKey(string.Empty, PasswordKey);
                }
            }
        }

        public bool PersistenceSecurityInfo
        {
            // Only "True", in any case, reads as true; a missing key reads as false.
            get => string.Equals(this["Persist Security Info"], "True", StringComparison.InvariantCultureIgnoreCase);
            set => UpdateKey(value ? "True" : string.Empty, "Persist Security Info");
        }
    }
}
