/*
 * A combo box that lists the databases on a server and reloads whenever the connection builder
 * reports a change to its connection string or properties, and once when its window handle is
 * created. It reads the server and credential keys from an IAdvancedConnectionBuilder and starts
 * an asynchronous query through SqlServerBrowser, disabling itself and showing wait cursors until
 * the reply arrives. Each request is tagged with a new Guid stored under a lock, and a reply whose
 * Guid is no longer current is dropped, so only the latest request fills the list. DatabaseChanged
 * is raised after validation so the owner can pick up the chosen name.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class DatabaseComboBox : ComboBoxEx
	{
		private IConnectionBuilder _connectionBuilder;

		/// <summary>
		/// Guards _dbNamesRequestId and the enable and cursor changes tied to it, between starting
		/// a request and handling its reply.
		/// </summary>
		private readonly object _syncObj = new object();

		/// <summary>
		/// Id of the request whose reply may fill the list; reset to Guid.Empty once that reply has
		/// been handled.
		/// </summary>
		private Guid _dbNamesRequestId;

		public DatabaseComboBox(IServiceProvider serviceProvider, IConnectionBuilder connectionBuilder)
					 : base(serviceProvider, null)
		{
			if (connectionBuilder == null)
			{
				throw new ArgumentNullException(nameof(connectionBuilder));
			}
			_connectionBuilder = connectionBuilder;
			// Both subscriptions are removed again in Dispose.
			_connectionBuilder.ConnectionStringChanged += ConnectionStringChangedHandler;
			_connectionBuilder.ConnectionPropertyChanged += ConnectionPropertyChangedHandler;
		}

		protected override void Dispose(bool disposing)
		{
			if (_connectionBuilder != null)
			{
				_connectionBuilder.ConnectionStringChanged -= ConnectionStringChangedHandler;
				_connectionBuilder.ConnectionPropertyChanged -= ConnectionPropertyChangedHandler;
			}
			base.Dispose(disposing);
		}

		private void ConnectionStringChangedHandler(object sender, EventArgs e)
		{
			InvalidateDatabaseList();
		}

		private void ConnectionPropertyChangedHandler(object sender, EventArgs e)
		{
			InvalidateDatabaseList();
		}

		public event EventHandler DatabaseChanged;

		/// <summary>
		/// Raised on every validation, whether or not the selected database actually changed.
		/// </summary>
		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);
			if (DatabaseChanged != null)
			{
				DatabaseChanged(this, EventArgs.Empty);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The query starts only once a handle exists, so the first load is triggered here.
			InvalidateDatabaseList();
		}

		/// <summary>
		/// Clears the list first. It only queries the server when a Data Source is set, and either
		/// Integrated Security is true or "SSPI", or a User Id is given. Otherwise the list stays
		/// empty.
		/// </summary>
		public void InvalidateDatabaseList()
		{
			Items.Clear();
			if (_connectionBuilder == null)
			{
				return;
			}
			// Builders that do not implement IAdvancedConnectionBuilder leave the list empty.
			var connectionBuilder = _connectionBuilder as IAdvancedConnectionBuilder;
			if (connectionBuilder != null)
			{
				SqlServerBrowser.AuthenticationMode mode;
				string integratedSecurity = connectionBuilder["Integrated Security"];
				string dataSource = connectionBuilder["Data Source"];
				string userName = connectionBuilder["User Id"];
				string password = connectionBuilder.GetPassword();

				if (dataSource == null || dataSource.Length == 0)
				{
					return;
				}

				bool result;
				// "SSPI" also selects trusted mode; other values that do not parse as a bool, such
				// as "yes", fall through to user/password mode and need a User Id.
				if ((bool.TryParse(integratedSecurity, out result) && result)
					|| string.Equals(integratedSecurity, "SSPI", StringComparison.OrdinalIgnoreCase))
				{
					mode = SqlServerBrowser.AuthenticationMode.TrustedAuthentication;
				}
				else
				{
					if (userName == null || userName.Length == 0)
					{
						return;
					}
					mode = SqlServerBrowser.AuthenticationMode.UserPassword;
				}

				// Without a handle no request starts, and the list stays empty until
				// OnHandleCreated calls this method again.
				if (IsHandleCreated)
				{
					Cursor = Cursors.AppStarting;
					Guid newRequestId;
					lock (_syncObj)
					{
						// Example: two quick edits create ids A then B; when A's reply arrives the
						// stored id is B, so A is dropped and the control stays disabled until B's
						// reply.
						newRequestId = Guid.NewGuid();
						_dbNamesRequestId = newRequestId;

						Enabled = false;
						if (Parent != null)
						{
							Parent.Cursor = Cursors.WaitCursor;
						}
					}
					SqlServerBrowser.GetDatabaseNamesAsync(
						connectionBuilder["Data Source"], mode, userName, password,
						(a) =>
						{
							lock (_syncObj)
							{
								if (_dbNamesRequestId != newRequestId)
								{
									return;
								}

								// The reply is expected as a string array; any other value clears
								// the list.
								GetDatabaseNamesCallbackHandler(a);

								Invoke(new MethodInvoker(() =>
								{
									if (Parent != null)
									{
										Parent.Cursor = Cursors.Default;
									}
									Enabled = true;
								}));

								// Marks that no request is pending once the latest reply is
								// handled.
								_dbNamesRequestId = Guid.Empty;
							}
						}, this, CancellationToken.None);
				}
			}
		}

		private void GetDatabaseNamesCallbackHandler(object returnValue)
		{
			FillDatabaseNames(returnValue as string[]);
		}

		/// <summary>
		/// The cursor is restored in the finally block even if filling the list throws.
		/// </summary>
		private void FillDatabaseNames(string[] databaseNames)
		{
			BeginUpdate();
			try
			{
				Items.Clear();
				if (databaseNames != null)
				{
					Items.AddRange(databaseNames);
				}
			}
			finally
			{
				Cursor = Cursors.Default;
				EndUpdate();
			}
		}
	}
}
