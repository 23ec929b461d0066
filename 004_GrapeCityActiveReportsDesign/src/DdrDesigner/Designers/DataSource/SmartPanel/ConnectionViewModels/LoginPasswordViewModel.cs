/*
 * Keeps the user id, password and authentication mode for a credentials connection builder,
 * holding local copies of the user and password so that they survive a switch to Windows
 * authentication and back. The password reaches the builder only while SavePassword is on. Writes
 * made here set _suppressPasswordChangeNotify so that the builder's Password listener does not
 * echo them back. OnConnectionStringSet reloads the local copies after the whole connection string
 * is replaced.
 */
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class LoginPasswordViewModel : ActiveModel
	{
		private readonly ICredentialsConnectionBuilder _builder;
		private string _userId;
		private string _password;
		private bool _savePassword;
		private bool _useWindowsAuthenticationEnabled;
		private bool _suppressPasswordChangeNotify;

		public LoginPasswordViewModel(ICredentialsConnectionBuilder builder)
		{
			_builder = builder;

			// A non-blank password already stored in the builder means the password is treated as
			// saved.
			_savePassword = !string.IsNullOrWhiteSpace(_builder.Password);
			_userId = _builder.UserId;
			_password = _builder.Password;

			_builder.Listen(x => x.Password, () =>
			{
				if (_suppressPasswordChangeNotify)
				{
					return;
				}
				// A non-empty password coming from the builder switches SavePassword on; an empty
				// one only updates the local copy.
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
			_builder.Listen(x => x.UserId, () => RaisePropertyChanged(nameof(UserId)));
			_builder.Listen(x => x.IntegratedSecurity, () =>
			{
				RaisePropertyChanged(nameof(UseWindowsAuthentication));
				RaisePropertyChanged(nameof(UseSqlAuthentication));
			});
		}

		public string Password
		{
			get { return _password; }
			set
			{
				// The local copy is always updated; if the builder already holds this value,
				// UpdatePassword returns false and no event is raised.
				_password = value;
				if (SavePassword)
				{
					if (!UpdatePassword(value))
					{
						return;
					}
				}
				RaisePropertyChanged(nameof(Password));
			}
		}

		public string UserId
		{
			// Under SQL authentication the builder's value is shown; otherwise the local copy is
			// shown.
			get { return UseSqlAuthentication ? _builder.UserId : _userId; }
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
			get { return _savePassword; }
			set
			{
				if (value == _savePassword)
				{
					return;
				}
				_savePassword = value;
				// Turning saving off clears only the builder's password and keeps _password, so
				// turning it back on restores the same value.
				UpdatePassword(value ? _password : string.Empty);
			}
		}

		public bool UseWindowsAuthentication
		{
			get { return _builder.IntegratedSecurity; }
			set
			{
				// Setting false only raises events. Suppression stops any Password change reported
				// during this write from overwriting the local fields.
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
			get { return !_builder.IntegratedSecurity; }
			set
			{
				// Proceeds only when value equals IntegratedSecurity. For example, true while
				// Windows authentication is on switches to SQL, and true while SQL is already
				// active returns at once; false never switches to Windows.
				if (_builder.IntegratedSecurity != value)
				{
					return;
				}
				if (value)
				{
					// Switching to SQL login restores the kept user, and the password only if it is saved,
					// along with the persist-security flag taken from SavePassword.
					_builder.IntegratedSecurity = false;
					_builder.PersistenceSecurityInfo = SavePassword;
					_builder.UserId = _userId;
					UpdatePassword(SavePassword ? Password : string.Empty);
				}
				RaisePropertyChanged(nameof(UseSqlAuthentication));
				RaisePropertyChanged(nameof(UseWindowsAuthentication));
			}
		}

		/// <summary>
		/// Returns true only when the builder's password actually changed; the write is suppressed
		/// so the listener does not reload it.
		/// </summary>
		private bool UpdatePassword(string value)
		{
			if (_builder.Password == value)
			{
				return false;
			}
			_suppressPasswordChangeNotify = true;
			_builder.Password = value;
			_suppressPasswordChangeNotify = false;
			return true;
		}

		public bool UseWindowsAuthenticationEnabled
		{
			get { return _useWindowsAuthenticationEnabled; }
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
			_savePassword = !string.IsNullOrWhiteSpace(_builder.Password);
			RaisePropertyChanged(nameof(SavePassword));
			_password = _builder.Password;
			RaisePropertyChanged(nameof(Password));
			_userId = _builder.UserId;
			RaisePropertyChanged(nameof(UserId));
		}

		public void OnTrustedConnectionSet()
		{
			RaisePropertyChanged(nameof(UseSqlAuthentication));
			RaisePropertyChanged(nameof(UseWindowsAuthentication));
		}
	}
}
