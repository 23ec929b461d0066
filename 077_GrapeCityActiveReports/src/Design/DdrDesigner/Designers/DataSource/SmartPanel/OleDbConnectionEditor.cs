/*
 * Builds the smart-panel editor for an OLE DB connection and keeps its controls and an
 * OleDbConnectionViewModel in step in both directions. The constructor creates and lays out the
 * controls and copies the model's current values into them. It then subscribes to model property
 * changes so that later updates rewrite the controls, keeping every subscription handle until
 * dispose. User edits go back to the model when a control raises Validated, or on every text
 * change for the provider box; the file button writes the chosen path straight to Server. Catalog
 * list and enabled-state updates run on the combo box's thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class OleDbConnectionEditor : DesignerActionContainer
    {
        #region Fields

        private readonly OleDbConnectionViewModel _viewModel;
        /// <summary>
        /// Holds the handle returned by each Listen call in the constructor; Dispose(bool) disposes
        /// and then clears them all.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        private LabelEx _labelOleDbProvider;
        private OleDbProviderComboBox _oleDbProviderComboBox;
        private ControlGroupHeadingLabel _labelServerFileNameCaption;
        private LabelEx _labelServerFileName;
        private TextBoxEx _textBoxServerFileName;
        private ButtonEx _buttonFileName;
        private LabelEx _labelLocation;
        private TextBoxEx _textBoxLocation;
        private SqlServerLogonEditor _credentialsEditor;
        private LabelEx _labelInitialCatalog;
        private ComboBoxEx _initialCatalogComboBox;
        private OpenFileDialog _openDialog;

        #endregion

        #region Init
        
        public OleDbConnectionEditor(IServiceProvider serviceProvider,
            OleDbConnectionViewModel viewModel)
            : base(serviceProvider, false)
        {
            // A null model is rejected before any control is built, because InitializeComponents
            // already reads _viewModel.LoginPassword for the credentials editor.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            InitializeComponents();
            // Must follow InitializeComponents, since it writes into the controls created there.
            // It seeds them before any listener exists. Setting the provider text can raise
            // TextChanged, which writes that value back to Provider through OnDbProviderChanged.
            UpdateUi();

            // Each Listen call ties one model property to a callback that updates a single
            // control, and its handle goes into _disposables.
            _disposables.Add(_viewModel.Listen(model => model.Server, model =>
            {
                _textBoxServerFileName.Text = model.Server;
            }));
            _disposables.Add(_viewModel.Listen(model => model.Provider, model =>
            {
                _oleDbProviderComboBox.Text = _viewModel.Provider;
            }));
            _disposables.Add(_viewModel.Listen(model => model.Location, model =>
            {
                _textBoxLocation.Text = model.Location;
            }));
            // The catalog properties live on the nested DataBase model, so they are subscribed
            // there rather than on the connection model.
            _disposables.Add(_viewModel.DataBase.Listen(model => model.InitialCatalog, model =>
            {
                _initialCatalogComboBox.Text = model.InitialCatalog;
            }));
            _disposables.Add(_viewModel.DataBase.Listen(model => model.InitialCatalogEnabled, model =>
            {
                // Goes through a helper that marshals the change onto the combo box's thread with
                // Invoke.
                UpdateDbNamesEnabled(model.InitialCatalogEnabled);
            }));
            _disposables.Add(_viewModel.DataBase.Listen(model => model.AvailableInitialCatalogs, model =>
            {
                UpdateDbNames(model.AvailableInitialCatalogs);
            }));
            _disposables.Add(_viewModel.Listen(model => model.SelectFileButtonVisible, model =>
            {
                _buttonFileName.Visible = model.SelectFileButtonVisible;
                // The filter is set only when the button becomes visible: MDB files for a Jet
                // provider, ACE files otherwise.
                if (model.SelectFileButtonVisible)
                {
                    _openDialog.Filter = _viewModel.IsJetProvider ? DataSourceSmartPanel.MdbFileDialogFilter : DataSourceSmartPanel.AceFileDialogFilter;
                }
            }));
        }

        private void InitializeComponents()
        {
            _openDialog = new OpenFileDialog();
            _labelOleDbProvider = new LabelEx(ServiceProvider);
            _oleDbProviderComboBox = new OleDbProviderComboBox(ServiceProvider);
            _labelServerFileNameCaption = new ControlGroupHeadingLabel(ServiceProvider);
            _labelServerFileName = new LabelEx(ServiceProvider);
            _textBoxServerFileName = new TextBoxEx(ServiceProvider);
            _buttonFileName = new ButtonEx(ServiceProvider);
            _labelLocation = new LabelEx(ServiceProvider);
            _textBoxLocation = new TextBoxEx(ServiceProvider);
            _credentialsEditor = new SqlServerLogonEditor(ServiceProvider, _viewModel.LoginPassword);
            _credentialsEditor.BlankPasswordVisible = true;
            _labelInitialCatalog = new LabelEx(ServiceProvider);
            _initialCatalogComboBox = new ComboBoxEx(ServiceProvider);

            using (var panelLayout = new SuspendLayoutTransaction(this))
            {
                AutoScroll = true;
                // Clearing first leaves the stack added at the end as the panel's only content.
                Controls.Clear();

                _openDialog.CheckFileExists = true;
                _openDialog.RestoreDirectory = true;
                _openDialog.Title = DataSourceSmartPanel.AccessDatabaseFileDialogTitle;

                _labelOleDbProvider.Text = DataSourceSmartPanel.OleDbProvider;
                _oleDbProviderComboBox.Validated += OnControlValidated;
                // Unlike the other inputs, the provider box also pushes its text to the model on
                // every TextChanged, not only on Validated.
                _oleDbProviderComboBox.TextChanged += OnDbProviderChanged;

                _labelServerFileNameCaption.Text = DataSourceSmartPanel.EnterServerOrFileNameHeading;
                _textBoxServerFileName.Validated += OnControlValidated;
                _textBoxServerFileName.Dock = DockStyle.Fill;

                _buttonFileName.Text = @"...";
                _buttonFileName.Visible = false;
                _buttonFileName.Dock = DockStyle.Fill;
                // Cancelling the dialog leaves Server unchanged. On OK only the model is written,
                // and the text box is left to the Server listener.
                _buttonFileName.Click += (sender, args) =>
                {
                    if (_openDialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    _viewModel.Server = _openDialog.FileName;
                };

                _labelServerFileName.Text = DataSourceSmartPanel.ServerOrFileName;
                _labelServerFileName.AutoSize = true;
                _labelServerFileName.Indentions = 1;
                _labelServerFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

                _labelLocation.Text = DataSourceSmartPanel.ServerLocation;
                _labelLocation.AutoSize = true;
                _labelLocation.Indentions = 1;
                _labelLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                _textBoxLocation.Validated += OnControlValidated;
                _textBoxLocation.Dock = DockStyle.Fill;

                _labelInitialCatalog.Text = DataSourceSmartPanel.InitialCatalog;
                _initialCatalogComboBox.Validated += OnControlValidated;
                _initialCatalogComboBox.Indentions = 1;
                // Text box column takes the remaining width, and the button column is 32 px at 96
                // DPI scaled by DeviceDpi. At 144 DPI that is 32 * 144 / 96 = 48 px.
                var serverFileName = new TableLayoutPanel
                {
                    ColumnStyles =
                    {
                        new ColumnStyle(SizeType.Percent, 100f),
                        new ColumnStyle(SizeType.Absolute, 32f * DeviceDpi / 96f)
                    },
                    RowStyles =
                    {
                        new RowStyle(SizeType.AutoSize)
                    }
                };
                serverFileName.Controls.Add(_textBoxServerFileName, 0, 0);
                serverFileName.Controls.Add(_buttonFileName, 1, 0);
                serverFileName.Dock = DockStyle.Top;
                serverFileName.AutoSize = true;
                serverFileName.Margin = Padding.Empty;
                serverFileName.Padding = Padding.Empty;
                // Label column sizes to the wider label and the field column fills the rest; row 0
                // holds server/file name and row 1 holds location.
                var innerTable = new TableLayoutPanel
                {
                    ColumnStyles =
                    {
                        new ColumnStyle(SizeType.AutoSize),
                        new ColumnStyle(SizeType.Percent, 100f)
                    },
                    RowStyles =
                    {
                        new RowStyle(SizeType.AutoSize),
                        new RowStyle(SizeType.AutoSize)
                    }
                };
                innerTable.Controls.Add(_labelServerFileName, 0, 0);
                innerTable.Controls.Add(serverFileName, 1, 0);
                innerTable.Controls.Add(_labelLocation, 0, 1);
                innerTable.Controls.Add(_textBoxLocation, 1, 1);
                // Argument order sets the panel's order: provider, server/file group, credentials,
                // then catalog.
                Controls.Add(
                    Stack(
                        _labelOleDbProvider, _oleDbProviderComboBox, _labelServerFileNameCaption,
                        innerTable, _credentialsEditor,
                        _labelInitialCatalog, _initialCatalogComboBox));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on each text change, including ones caused by UpdateUi or the Provider listener, so
        /// Provider follows the box immediately.
        /// </summary>
        private void OnDbProviderChanged(object sender, EventArgs e)
        {
            _viewModel.Provider = _oleDbProviderComboBox.Text;
        }

        private void OnViewModelProviderChanged()
        {
            _oleDbProviderComboBox.Text = _viewModel.Provider;
        }

        /// <summary>
        /// Finds the model property by comparing the sender with each input control; any other
        /// sender is ignored. Provider is written again here even though TextChanged has already
        /// set it.
        /// </summary>
        private void OnControlValidated(object sender, EventArgs e)
        {
            if (sender.Equals(_oleDbProviderComboBox))
            {
                _viewModel.Provider = _oleDbProviderComboBox.Text;
            }
            else if (sender.Equals(_textBoxServerFileName))
            {
                _viewModel.Server = _textBoxServerFileName.Text;
            }
            else if (sender.Equals(_textBoxLocation))
            {
                _viewModel.Location = _textBoxLocation.Text;
            }
            else if (sender.Equals(_initialCatalogComboBox))
            {
                _viewModel.DataBase.InitialCatalog = _initialCatalogComboBox.Text;
            }
        }

        /// <summary>
        /// A one-time copy of model values into the controls; later changes arrive through the
        /// listeners.
        /// </summary>
        private void UpdateUi()
        {
            _textBoxServerFileName.Text = _viewModel.Server;
            _textBoxLocation.Text = _viewModel.Location;
            _initialCatalogComboBox.Text = _viewModel.DataBase.InitialCatalog;
            _oleDbProviderComboBox.Text = _viewModel.Provider;
            _buttonFileName.Visible = _viewModel.SelectFileButtonVisible;
        }

        /// <summary>
        /// Replaces the whole item list on the combo box's thread; a null array leaves it empty.
        /// BeginUpdate and EndUpdate sit in try/finally, so painting resumes even if AddRange
        /// throws.
        /// </summary>
        private void UpdateDbNames(string[] dbNames)
        {
            _initialCatalogComboBox.Invoke(new MethodInvoker(() =>
            {
                // ReSharper disable once AccessToDisposedClosure
                _initialCatalogComboBox.BeginUpdate();
                try
                {
                    _initialCatalogComboBox.Items.Clear();
                    if (dbNames != null)
                        _initialCatalogComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
                }
                finally
                {
                    // ReSharper disable once AccessToDisposedClosure
                    _initialCatalogComboBox.EndUpdate();
                }
            }));
        }

        /// <summary>
        /// While the catalog box is disabled the editor shows a wait cursor, and re-enabling
        /// restores the default cursor.
        /// </summary>
        private void UpdateDbNamesEnabled(bool enabled)
        {
            _initialCatalogComboBox.Invoke(new MethodInvoker(() =>
            {
                if (!enabled)
                    Cursor = Cursors.WaitCursor;

                _initialCatalogComboBox.Enabled = enabled;

                if (enabled)
                    Cursor = Cursors.Default;
            }));
        }

        /// <summary>
        /// Subscriptions are released only on an explicit dispose (disposing true), before the base
        /// class tears down the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.ForEach(d => d.Dispose());
                _disposables.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
