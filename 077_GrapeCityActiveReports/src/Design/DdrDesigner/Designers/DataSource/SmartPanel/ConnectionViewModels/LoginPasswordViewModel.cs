/*
 * Presents the user id, password and authentication mode of a credentials connection builder,
 * keeping its own copies of the user id and password so they survive a switch to Windows
 * authentication or turning off password saving. Builder listeners copy outside changes into the
 * view model. Writes made here set _suppressPasswordChangeNotify around the builder update so the
 * Password listener does not treat them as outside changes. OnConnectionStringSet must be called
 * after the whole string is replaced, to resync the cached values.
 */
#nullable enable
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class LoginPasswordViewModel : ActiveModel
    {
        private readonly ICredentialsConnectionBuilder _builder;
        private string? _userId;
        private string? _password;
        private bool _savePassword;
        private bool _useWindowsAuthenticationEnabled;

        private bool _suppressPasswordChangeNotify;

        public LoginPasswordViewModel(ICredentialsConnectionBuilder credentialsConnectionBuilder)
        {
            _builder = credentialsConnectionBuilder;

            // Saving is assumed to be on when the builder already holds a non-blank password.
            _savePassword = !string.IsNullOrWhiteSpace(_builder.Password);
            _userId = _builder.UserId;
            _password = _builder.Password;

            _builder.Listen(x => x.Password, () =>
            {
                if (_suppressPasswordChangeNotify)
                {
                    return;
                }

                // An outside non-empty password switches SavePassword on; an empty one only
                // updates the cache.
                if (!string.IsNullOrEmpty(_builder.Password))
                {
                    _password = _builder.Password;
                    if (!_savePassword)
                    {
                        _savePassword = true;
                        RaisePropertyChanged(nameof(SavePassword));
                    }
                }
                else
                {
                    _password = _builder.Password;
                }

                RaisePropertyChanged(nameof(Password));
            });

            _builder.Listen(x => x.UserId, () =>
            {
                RaisePropertyChanged(nameof(UserId));
            });

            _builder.Listen(x => x.IntegratedSecurity, () =>
            {
                RaisePropertyChanged(nameof(UseWindowsAuthentication));
                RaisePropertyChanged(nameof(UseSqlAuthentication));
            });
        }

        public string? Password
        {
            get => _password;
            set
            {
                _password = value;
                // With SavePassword off, only the cache changes and the builder keeps its
                // password; with it on, a value equal to the builder's returns without a change
                // event.
                if (SavePassword && !UpdatePassword(value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(Password));
            }
        }

        public string? UserId
        {
            // Under Windows authentication the cached id is shown instead of the builder's value.
            get => !UseSqlAuthentication ? _userId : _builder.UserId;
            set
            {
                if (_builder.UserId == value)
                {
                    return;
                }

                _builder.UserId = value;
                _userId = value;
            }
        }

        public bool SavePassword
        {
            get => _savePassword;
            set
            {
                if (value == _savePassword)
                {
                    return;
                }

                _savePassword = value;
                // Turning saving off writes an empty password to the builder but keeps _password,
                // so turning it back on restores the typed value.
                UpdatePassword(value ? _password : string.Empty);
            }
        }

        public bool UseWindowsAuthentication
        {
            get => _builder.IntegratedSecurity;
            set
            {
                // Only true is applied to the builder; leaving Windows authentication goes through
                // UseSqlAuthentication, and false here just re-raises both flags.
                if (value)
                {
                    _suppressPasswordChangeNotify = true;
                    _builder.IntegratedSecurity = true;
                    _suppressPasswordChangeNotify = false;
                }

                RaisePropertyChanged(nameof(UseWindowsAuthentication));
                RaisePropertyChanged(nameof(UseSqlAuthentication));
            }
        }

        public bool UseSqlAuthentication
        {
            get => !_builder.IntegratedSecurity;
            set
            {
                // Returns early when the requested state is already current, e.g. value true while
                // IntegratedSecurity is already false.
                if (_builder.IntegratedSecurity != value)
                {
                    return;
                }

                if (value) // enable SqlServer authentication, disable use windows authentication
                {
                    // Restores the SQL login from the cached id and password, and persists
                    // security info only when the password is saved.
                    _builder.IntegratedSecurity = false;
                    _builder.PersistenceSecurityInfo = SavePassword;
                    _builder.UserId = _userId;
                    UpdatePassword(SavePassword ? Password : string.Empty);
                }
                RaisePropertyChanged(nameof(UseSqlAuthentication));
                RaisePropertyChanged(nameof(UseWindowsAuthentication));
            }
        }

        private bool UpdatePassword(string? password)
        {
            // Returns false when the builder already holds this password, so callers can skip
            // notifying.
            if (_builder.Password == password)
            {
                return false;
            }

            _suppressPasswordChangeNotify = true;
            _builder.Password = password;
            _suppressPasswordChangeNotify = false;
            return true;
        }

        public bool UseWindowsAuthenticationEnabled
        {
            get => _useWindowsAuthenticationEnabled;
            set
            {
                if (value == _useWindowsAuthenticationEnabled)
                {
                    return;
                }

                _useWindowsAuthenticationEnabled = value;
                RaisePropertyChanged(nameof(UseWindowsAuthenticationEnabled));
            }
        }

        public void OnConnectionStringSet()
        {
            // Re-reads every cached value from the builder, because a new connection string can
            // change all of them at once.
            _savePassword = !string.IsNullOrWhiteSpace(_builder.Password);
            RaisePropertyChanged(nameof(SavePassword));

            _password = _builder.Password;
            RaisePropertyChanged(nameof(Password));

            _userId = _builder.UserId;
            RaisePropertyChanged(nameof(UserId));
        }

        // "Trusted_Connection" has been updated, doesn't notify DataBase property changes.
        public void OnTrustedConnectionSet()
        {
            RaisePropertyChanged(nameof(UseSqlAuthentication));
            RaisePropertyChanged(nameof(UseWindowsAuthentication));
        }
    }
}
