/*
 * Supplies a combo box of database names for a connection builder. It reloads the list from the
 * server whenever the builder's connection string or a connection property changes, and when the
 * control's handle is created. InvalidateDatabaseList reads the server, credentials and security
 * mode from the builder, then starts an asynchronous SqlServerBrowser lookup and disables the
 * combo until the answer arrives. A request id guarded by _syncObj lets only the newest lookup
 * fill the list. Leaving the field raises DatabaseChanged so owners can write the chosen name
 * back.
 */
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// DatabaseComboBox 
    /// </summary>
    internal sealed partial class DatabaseComboBox : ComboBoxEx
    {
        #region Constructors

        public DatabaseComboBox(System.IServiceProvider serviceProvider, ConnectionBuilders.Base.IConnectionBuilder connectionBuilder)
          : base(serviceProvider, null)
        {
            _syncObj = new object();
            if (connectionBuilder == null)
            {
                throw new System.ArgumentNullException("connectionBuilder");
            }
            _connectionBuilder = connectionBuilder;
            _connectionBuilder.ConnectionStringChanged += ConnectionStringChangedHandler;
            _connectionBuilder.ConnectionPropertyChanged += ConnectionPropertyChangedHandler;
        }

        #endregion //Constructors

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (_connectionBuilder != null)
            {
                _connectionBuilder.ConnectionStringChanged -= ConnectionStringChangedHandler;
                _connectionBuilder.ConnectionPropertyChanged -= ConnectionPropertyChangedHandler;
            }
            base.Dispose(disposing);
        }
        #endregion //IDisposable Members

        #region Event Handlers

        private void ConnectionStringChangedHandler(object sender, System.EventArgs e)
        {
            InvalidateDatabaseList();
        }

        private void ConnectionPropertyChangedHandler(object sender, System.EventArgs e)
        {
            InvalidateDatabaseList();
        }

        #endregion //Event Handlers

        #region Events

        public event System.EventHandler DatabaseChanged;
        #endregion //Events

        #region Control Events

        protected override void OnValidated(System.EventArgs e)
        {
            base.OnValidated(e);
            // DatabaseChanged fires on every validation, whether or not the text changed, so
            // listeners compare values themselves.
            if (DatabaseChanged != null)
            {
                DatabaseChanged(this, System.EventArgs.Empty);
            }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            // The first lookup waits for the handle because InvalidateDatabaseList starts a
            // request only when IsHandleCreated is true; changes before then just clear the list.
            InvalidateDatabaseList();
        }

        #endregion //Control Events

        #region Public Methods

        public void InvalidateDatabaseList()
        {
            // The list is cleared first, so every early return below leaves it empty.
            Items.Clear();

            if (_connectionBuilder == null)
                return;

            // Only builders that also implement IAdvancedConnectionBuilder can be queried; with
            // any other builder the list stays empty.
            ConnectionBuilders.Base.IAdvancedConnectionBuilder advConnectionBuilder = _connectionBuilder as ConnectionBuilders.Base.IAdvancedConnectionBuilder;

            if (advConnectionBuilder != null)
            {
                SqlServerBrowser.AuthenticationMode authMode;
                string intSec = advConnectionBuilder["Integrated Security"];
                string serverName = advConnectionBuilder["Data Source"];
                string userId = advConnectionBuilder["User Id"];
                string password = advConnectionBuilder.GetPassword();

                // No lookup is attempted without a "Data Source" value.
                if (serverName == null || serverName.Length == 0)
                {
                    return;
                }
                // Integrated Security "true" or "SSPI" selects trusted mode; other values fall
                // through to user/password mode.
                if ((bool.TryParse(intSec, out var isIntSec) && isIntSec != false)
                    || string.Equals(intSec, "SSPI", System.StringComparison.OrdinalIgnoreCase))
                {
                    authMode = SqlServerBrowser.AuthenticationMode.TrustedAuthentication;
                }
                else if (userId == null || userId.Length == 0)
                {
                    // Outside trusted mode a non-empty "User Id" is required; for example,
                    // "Integrated Security=False" with no user leaves the list empty without
                    // contacting the server.
                    return;
                }
                else
                {
                    authMode = SqlServerBrowser.AuthenticationMode.UserPassword;
                }

                if (IsHandleCreated)
                {
                    Cursor = Cursors.AppStarting;
                    // Each call gets a fresh id, and storing it under the lock supersedes any
                    // lookup still in flight. That older callback will then find a different id
                    // and return without touching the list.
                    var newRequestId = System.Guid.NewGuid();
                    lock (_syncObj)
                    {
                        _dbNamesRequestId = newRequestId;
                        Enabled = false;
                        if (Parent != null)
                            Parent.Cursor = Cursors.WaitCursor;
                    }
                    SqlServerBrowser.GetDatabaseNamesAsync(
                        advConnectionBuilder["Data Source"],
                                   authMode,
                                   userId,
                                   password,
                                   result =>
                                   {
                                       lock (_syncObj)
                                       {
                                           if (_dbNamesRequestId != newRequestId)
                                               return;
                                           GetDatabaseNamesCallbackHandler(result);
                                           // Re-enabling the combo and resetting the parent cursor
                                           // go through Invoke, which runs them on the thread that
                                           // owns the control's handle.
                                           Invoke(new MethodInvoker(() =>
                                           {
                                               if (Parent != null)
                                                   Parent.Cursor = Cursors.Default;
                                               Enabled = true;
                                           }));
                                           // Resetting the id to Guid.Empty marks that no lookup
                                           // is pending, so a repeated callback for the same
                                           // request is ignored.
                                           _dbNamesRequestId = System.Guid.Empty;
                                       }
                                   },
                                   this,
                                   CancellationToken.None);
                }
            }
        }
        #endregion

        #region Private Methods
        private void GetDatabaseNamesCallbackHandler(object result)
        {
            // A result that is not a string array is passed on as null, which leaves the list
            // empty.
            FillDatabaseNames(result as string[]);
        }

        private void FillDatabaseNames(string[] result)
        {
            // BeginUpdate and EndUpdate keep the combo from redrawing while items are replaced;
            // the finally block also restores the combo's own cursor, which was set to AppStarting
            // when the lookup began.
            BeginUpdate();
            try
            {
                Items.Clear();
                if (result != null)
                {
                    Items.AddRange(result);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
                EndUpdate();
            }
        }
        #endregion
    }
}
