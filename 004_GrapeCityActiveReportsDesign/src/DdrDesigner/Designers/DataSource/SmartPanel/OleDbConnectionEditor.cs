/*
 * Presents an editor panel for OLE DB connection settings: provider, server or file name,
 * location, logon credentials and initial catalog. Values move both ways between the controls and
 * an OleDbConnectionViewModel. Validated handlers and the provider combo's TextChanged write
 * control text into the view model, while Listen subscriptions copy view model changes back into
 * the controls. The constructor must build the controls before UpdateUi and the subscriptions
 * touch them, and it keeps the subscriptions so Dispose can release them. Catalog list and
 * enabled-state updates run through Invoke on the combo box's owning thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    using DataSource = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;

    internal sealed class OleDbConnectionEditor : DesignerActionContainer
    {
        private readonly OleDbConnectionViewModel _viewModel;
        /// <summary>
        /// Holds the subscription handles returned by Listen; Dispose releases each one so view
        /// model changes stop reaching these controls.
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

        public OleDbConnectionEditor(IServiceProvider serviceProvider, OleDbConnectionViewModel viewModel) : base(serviceProvider, false)
        {
            // Checked before InitializeComponents, which reads _viewModel.LoginPassword to build
            // the credentials editor.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            // Order matters: UpdateUi and the Listen callbacks below write to controls that exist
            // only once InitializeComponents has run.
            InitializeComponents();
            UpdateUi();

            _disposables.Add(_viewModel.Listen(x => x.Server, x => { _textBoxServerFileName.Text = x.Server; }));
            _disposables.Add(_viewModel.Listen(x => x.Provider, x => { _oleDbProviderComboBox.Text = _viewModel.Provider; }));
            _disposables.Add(_viewModel.Listen(x => x.Location, x => { _textBoxLocation.Text = x.Location; }));
            _disposables.Add(_viewModel.DataBase.Listen(x => x.InitialCatalog, x => { _initialCatalogComboBox.Text = x.InitialCatalog; }));
            _disposables.Add(_viewModel.DataBase.Listen(x => x.InitialCatalogEnabled, x => { UpdateDbNamesEnabled(x.InitialCatalogEnabled); }));
            _disposables.Add(_viewModel.DataBase.Listen(x => x.AvailableInitialCatalogs, x => { UpdateDbNames(x.AvailableInitialCatalogs); }));
            // Showing the file button also picks the dialog filter: a Jet provider gets the MDB
            // filter and any other provider the ACE filter. While the button is hidden, the filter
            // keeps its last value.
            _disposables.Add(_viewModel.Listen(x => x.SelectFileButtonVisible, x =>
            {
                _buttonFileName.Visible = x.SelectFileButtonVisible;
                if (x.SelectFileButtonVisible)
                {
                    _openDialog.Filter = _viewModel.IsJetProvider ? DataSource.MdbFileDialogFilter : DataSource.AceFileDialogFilter;
                }
            }));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Clearing after disposing means a second Dispose call does not dispose the same
                // subscriptions again.
                _disposables.ForEach(x => x.Dispose());
                _disposables.Clear();
            }

            base.Dispose(isDisposing);
        }

        private void InitializeComponents()
        {
            _openDialog = new OpenFileDialog();

            _labelOleDbProvider = new LabelEx(ServiceProvider, null);
            _oleDbProviderComboBox = new OleDbProviderComboBox(ServiceProvider);
            _labelServerFileNameCaption = new ControlGroupHeadingLabel(ServiceProvider);
            _labelServerFileName = new LabelEx(ServiceProvider, null);
            _textBoxServerFileName = new TextBoxEx(ServiceProvider, null);
            _buttonFileName = new ButtonEx(ServiceProvider, null);
            _labelLocation = new LabelEx(ServiceProvider, null);
            _textBoxLocation = new TextBoxEx(ServiceProvider, null);
            _credentialsEditor = new SqlServerLogonEditor(ServiceProvider, _viewModel.LoginPassword)
            {
                BlankPasswordVisible = true,
            };
            _labelInitialCatalog = new LabelEx(ServiceProvider, null);
            _initialCatalogComboBox = new ComboBoxEx(ServiceProvider, null);

            using var st = new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this);
            AutoScroll = true;

            // Removes any existing children, so the stacked layout added at the end of this method
            // is the only content.
            Controls.Clear();
            _openDialog.CheckFileExists = true;
            _openDialog.RestoreDirectory = true;
            _openDialog.Title = DataSource.AccessDatabaseFileDialogTitle;

            _labelOleDbProvider.Text = DataSource.OleDbProvider;
            // The provider is pushed on every text change as well as on validation. The other
            // inputs write to the view model only when validated.
            _oleDbProviderComboBox.Validated += OnControlValidated;
            _oleDbProviderComboBox.TextChanged += OnDbProviderChanged;

            _labelServerFileNameCaption.Text = DataSource.EnterServerOrFileNameHeading;

            _textBoxServerFileName.Validated += OnControlValidated;
            _textBoxServerFileName.Dock = DockStyle.Fill;

            // Stays hidden until the view model's SelectFileButtonVisible says otherwise, through
            // UpdateUi or the listener set up in the constructor.
            _buttonFileName.Text = "...";
            _buttonFileName.Visible = false;
            _buttonFileName.Dock = DockStyle.Fill;
            _buttonFileName.Click += (a, b) =>
            {
                // A cancelled dialog leaves Server unchanged. On OK the chosen path goes to the
                // view model, and the Server listener then updates the text box.
                if (_openDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                _viewModel.Server = _openDialog.FileName;
            };

            _labelServerFileName.Text = DataSource.ServerOrFileName;
            _labelServerFileName.AutoSize = true;
            _labelServerFileName.Indentions = 1;
            _labelServerFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            _labelLocation.Text = DataSource.ServerLocation;
            _labelLocation.AutoSize = true;
            _labelLocation.Indentions = 1;
            _labelLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            _textBoxLocation.Validated += OnControlValidated;
            _textBoxLocation.Dock = DockStyle.Fill;

            _labelInitialCatalog.Text = DataSource.InitialCatalog;

            _initialCatalogComboBox.Validated += OnControlValidated;
            _initialCatalogComboBox.Indentions = 1;

            // The text box stretches across the remaining width, while the button column is fixed
            // at 32 pixels scaled by DPI. For example, at 144 DPI the column is 32 * 144 / 96 = 48
            // pixels.
            var panelServer = new TableLayoutPanel
            {
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Percent, 100),
                    new ColumnStyle(SizeType.Absolute, 32f * DeviceDpi / 96f)
                }
            };
            panelServer.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panelServer.Controls.Add(_textBoxServerFileName, 0, 0);
            panelServer.Controls.Add(_buttonFileName, 1, 0);
            panelServer.Dock = DockStyle.Top;
            panelServer.AutoSize = true;
            panelServer.Margin = Padding.Empty;
            panelServer.Padding = Padding.Empty;

            // Two rows, server or file name first and location second, with labels in an
            // auto-sized left column and inputs filling the rest.
            var panelServerFile = new TableLayoutPanel
            {
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.AutoSize),
                    new ColumnStyle(SizeType.Percent, 100)
                }
            };
            panelServerFile.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panelServerFile.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panelServerFile.Controls.Add(_labelServerFileName, 0, 0);
            panelServerFile.Controls.Add(panelServer, 1, 0);
            panelServerFile.Controls.Add(_labelLocation, 0, 1);
            panelServerFile.Controls.Add(_textBoxLocation, 1, 1);

            // The sections are passed to Stack in this order, and the result is the only control
            // this method adds to the panel.
            Controls.Add(Stack(_labelOleDbProvider,
                _oleDbProviderComboBox,
                _labelServerFileNameCaption,
                panelServerFile,
                _credentialsEditor,
                _labelInitialCatalog,
                _initialCatalogComboBox));
        }

        private void OnDbProviderChanged(object sender, EventArgs e) =>
            _viewModel.Provider = _oleDbProviderComboBox.Text;

        private void OnViewModelProviderChanged() =>
            _oleDbProviderComboBox.Text = _viewModel.Provider;

        /// <summary>
        /// Shared Validated handler: the sender decides which view model property receives the
        /// control's text. A sender that matches none of the four controls is ignored.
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
        /// Copies the current view model values into the controls once, at construction. It does
        /// not set the file dialog filter, which only the SelectFileButtonVisible listener assigns.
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
        /// Invoke runs the refill on the thread that owns the combo box and waits for it to finish,
        /// so a view model change raised on another thread can still update the list.
        /// </summary>
        private void UpdateDbNames(string[] dbNames) =>
            _initialCatalogComboBox.Invoke((MethodInvoker)delegate
            {
                // BeginUpdate and EndUpdate bracket the refill so the list redraws once; the
                // finally block keeps EndUpdate paired even if adding items throws.
                _initialCatalogComboBox.BeginUpdate();

                try
                {
                    _initialCatalogComboBox.Items.Clear();

                    // A null list leaves the combo box empty rather than failing.
                    if (dbNames != null)
                    {
                        _initialCatalogComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
                    }
                }
                finally
                {
                    _initialCatalogComboBox.EndUpdate();
                }
            });

        /// <summary>
        /// The wait cursor is set before the combo box is disabled, and the default cursor is
        /// restored only after it is re-enabled. The panel therefore shows a busy state for as long
        /// as the catalog box is disabled.
        /// </summary>
        private void UpdateDbNamesEnabled(bool enabled) =>
            _initialCatalogComboBox.Invoke((MethodInvoker)delegate
            {
                if (!enabled)
                {
                    this.Cursor = Cursors.WaitCursor;
                }

                _initialCatalogComboBox.Enabled = enabled;

                if (enabled)
                {
                    this.Cursor = Cursors.Default;
                }
            });
    }
}
