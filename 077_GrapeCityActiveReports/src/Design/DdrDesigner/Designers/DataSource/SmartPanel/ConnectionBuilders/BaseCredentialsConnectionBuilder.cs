/*
 * Adds user name, password, integrated security and persist-security-info properties on top of the
 * key-based builder, each read through the inherited indexer and written through UpdateKey. The
 * user and password key names are virtual, so providers can substitute their own or pick aliases
 * at runtime. Key changes are mapped back to PropertyChanged notifications for the matching
 * property.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal class BaseCredentialsConnectionBuilder : BaseConnectionBuilder, ICredentialsConnectionBuilder, INotifyPropertyChanged
    {
        public BaseCredentialsConnectionBuilder(DbConnectionStringBuilder nativeConnectionStringBuilder) 
            : base(nativeConnectionStringBuilder)
        { }

        /// <summary>
        /// Read on every access, so subclasses may return a field that changes whenever a new
        /// connection string is set.
        /// </summary>
        protected virtual string PasswordKey => "Password";
        protected virtual string UserIdKey => "User Id";

        #region Methods

        protected override void OnConnectionPropertyChanged(string key)
        {
            // Compared with the current key names, so a change under an alias the subclass has not
            // selected raises no property notification.
            if (key == PasswordKey)
            {
                RaisePropertyChanged(nameof(Password));
                return;
            }
            if (key == UserIdKey)
            {
                RaisePropertyChanged(nameof(UserId));
                return;
            }
            if (key == "Integrated Security")
            {
                RaisePropertyChanged(nameof(IntegratedSecurity));
            }
        }

        #endregion

        #region Properties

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
                var itStr = this["Integrated Security"];
                // Either "True" or "SSPI" counts as enabled, ignoring case; anything else,
                // including a missing key, is false.
                return string.Equals(itStr, "True", StringComparison.InvariantCultureIgnoreCase)
                       || string.Equals(itStr, "SSPI", StringComparison.InvariantCultureIgnoreCase);
            }
            set
            {
                // Turning it off writes an empty value, which removes the key. Turning it on also
                // forces "Persist Security Info" to "False" and clears the user and password keys,
                // each through UpdateKey, so each raises its own notifications.
                UpdateKey(value ? "True" : string.Empty, "Integrated Security");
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
            get => string.Equals(this["Persist Security Info"], "True", StringComparison.InvariantCultureIgnoreCase);
            // False removes the key instead of writing "False"; only "True", in any case, reads
            // back as true.
            set => UpdateKey(value ? "True" : string.Empty, "Persist Security Info");
        }

        #endregion
    }
}
