/*
 * Edits the database part of a SQL Server connection: the user either picks a database name from a
 * combo box or attaches a database file with a logical name. The choice is kept in sync with the
 * connection's DataBase view model in both directions. Listen subscriptions push model changes
 * into the controls, while the CheckedChanged, Validated and Click handlers write edits back.
 * DoLayout places the controls by hand from the inner panel's Layout event once construction has
 * finished, and the subscriptions are released on dispose.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using SmartPanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels;
    using GrapeCity.Viewer.Common.Model;

    internal sealed class SqlDatabaseConnectEditor : DesignerActionContainer
    {
        /// <summary>
        /// DataBase sub-model of the connection view model passed in; every control reads from and
        /// writes to it.
        /// </summary>
        private readonly SqlConnectionDataBaseViewModel _viewModel;

        /// <summary>
        /// Tells SetDisabledStates which controls to enable: DatabaseName enables only the combo
        /// box, and DatabaseFile enables the file box, browse button and logical name box.
        /// </summary>
        private enum DatabaseConnectOption { DatabaseName = 0x01, DatabaseFile = 0x02 }

        private ControlGroupHeadingLabel _labelConnectToDatabaseCaption;
        private RadioButtonEx _radioButtonSelectDatabase;
        private ComboBoxEx _databaseComboBox;
        private AssociatedControlGroup _databaseControlGroup;
        private RadioButtonEx _radioButtonAttachToDatabaseFile;
        private TextBoxEx _textBoxDatabaseFile;
        private ButtonEx _buttonBrowseDatabaseFile;
        private LabelEx _labelLogicalName;
        private TextBoxEx _textBoxLogicalName;
        private AssociatedControlGroup _logicalNameControlGroup;
        /// <summary>
        /// False while InitializeComponents builds the controls, so DoLayout returns early until
        /// every control exists and sits in the panel.
        /// </summary>
        private bool _isInitialized;
        private Panel _layout;

        /// <summary>
        /// Handles returned by the view-model Listen calls; Dispose disposes each one and clears
        /// the list.
        /// </summary>
        private readonly List<IDisposable> _disposables = new();

        public SqlDatabaseConnectEditor(IServiceProvider serviceProvider, MsSqlConnectionViewModel viewModel) : base(serviceProvider, doThemeColor: false)
        {
            // Throws when viewModel is null and also when its DataBase is null, since ?? tests the
            // result of the whole ?. chain.
            _viewModel = viewModel?.DataBase ?? throw new ArgumentNullException(nameof(viewModel));

            // Controls must exist before the Listen callbacks below are registered, because those
            // callbacks assign to them.
            InitializeComponents();

            _disposables.Add(_viewModel.Listen(x => x.InitialCatalog, x => _databaseComboBox.Text = x.InitialCatalog));
            _disposables.Add(_viewModel.Listen(x => x.DatabaseFile, x => _textBoxDatabaseFile.Text = x.DatabaseFile));
            _disposables.Add(_viewModel.Listen(x => x.LogicalName, x => _textBoxLogicalName.Text = x.LogicalName));
            // Only the button to check is set; its CheckedChanged handler then unchecks the other
            // and switches the enabled states.
            _disposables.Add(_viewModel.Listen(x => x.UseFileDb, x => { if (x.UseFileDb) _radioButtonAttachToDatabaseFile.Checked = true; else _radioButtonSelectDatabase.Checked = true; }));
            _disposables.Add(_viewModel.Listen(x => x.DbNamesEnabled, x => UpdateDbNamesEnabled(x.DbNamesEnabled)));
            _disposables.Add(_viewModel.Listen(x => x.DbNames, x => UpdateDbNames(x.DbNames)));

            // Copies the current model values into the controls, and checking the initial radio
            // button also runs SetDisabledStates through CheckedChanged.
            UpdateUI();
        }

        /// <summary>
        /// Invoke runs the update on the combo box's thread whichever thread raises the change; the
        /// item list is replaced wholesale, and a null array leaves it empty.
        /// </summary>
        private void UpdateDbNames(string[] dbNames) => _databaseComboBox.Invoke(new MethodInvoker(() =>
        {
            // The finally block makes sure EndUpdate runs even if AddRange throws, so drawing is
            // not left suspended.
            _databaseComboBox.BeginUpdate();
            try
            {
                _databaseComboBox.Items.Clear();

                if (dbNames != null)
                    _databaseComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
            }
            finally { _databaseComboBox.EndUpdate(); }
        }));

        /// <summary>
        /// Shows the wait cursor while the combo box is disabled and restores the default cursor
        /// once it is enabled again.
        /// </summary>
        private void UpdateDbNamesEnabled(bool enabled) => _databaseComboBox.Invoke(new MethodInvoker(() =>
        {
            if (!enabled) Cursor = Cursors.WaitCursor;
            _databaseComboBox.Enabled = enabled;
            if (enabled) Cursor = Cursors.Default;
        }));

        private void InitializeComponents()
        {
            _isInitialized = false;
            _labelConnectToDatabaseCaption = new ControlGroupHeadingLabel(ServiceProvider);
            _radioButtonSelectDatabase = new RadioButtonEx(ServiceProvider);
            _databaseComboBox = new ComboBoxEx(ServiceProvider) { AccessibleName = "DataBaseCombobox" };
            _radioButtonAttachToDatabaseFile = new RadioButtonEx(ServiceProvider);
            _textBoxDatabaseFile = new TextBoxEx(ServiceProvider) { AccessibleName = "DatabaseFileTextBox" };
            _buttonBrowseDatabaseFile = new ButtonEx(ServiceProvider);
            _labelLogicalName = new LabelEx(ServiceProvider);
            _textBoxLogicalName = new TextBoxEx(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _labelConnectToDatabaseCaption.Text = SmartPanelResources.DataSource.ConnectToDatabase;

                _radioButtonSelectDatabase.Text = SmartPanelResources.DataSource.SelectDatabaseName;
                _radioButtonSelectDatabase.CheckedChanged += OnRadioButtonCheckedChanged;
                _radioButtonSelectDatabase.MinimumSize = new Size(0, 34);
                _databaseComboBox.Validated += OnDatabaseChanged;
                // Groups the first radio button with the combo box so they are placed as one unit,
                // indented one level.
                _databaseControlGroup = new AssociatedControlGroup(_radioButtonSelectDatabase, _databaseComboBox, ServiceProvider) { Indentions = 1 };

                _radioButtonAttachToDatabaseFile.Text = SmartPanelResources.DataSource.AttachToDatabaseFile;
                _radioButtonAttachToDatabaseFile.CheckedChanged += OnRadioButtonCheckedChanged;
                _radioButtonAttachToDatabaseFile.MinimumSize = new Size(0, 34);
                // Text boxes push their text into the model only on Validated, after focus leaves,
                // not on each keystroke.
                _textBoxDatabaseFile.Validated += OnControlValidated;
                _textBoxDatabaseFile.Indentions = 2;
                _buttonBrowseDatabaseFile.Text = SmartPanelResources.DataSource.Browse;
                _buttonBrowseDatabaseFile.Height = _textBoxDatabaseFile.Height;
                _buttonBrowseDatabaseFile.Click += OnBrowseButtonClick;

                _labelLogicalName.Text = SmartPanelResources.DataSource.LogicalName;
                _textBoxLogicalName.Validated += OnControlValidated;
                _logicalNameControlGroup = new AssociatedControlGroup(_labelLogicalName, _textBoxLogicalName, ServiceProvider) { Indentions = 2 };

                _layout = new Panel
                {
                    Margin = Padding.Empty,
                    Padding = Padding.Empty,
                    Controls =
                    {
                        _labelConnectToDatabaseCaption,
                        _databaseControlGroup,
                        _radioButtonAttachToDatabaseFile,
                        _textBoxDatabaseFile,
                        _buttonBrowseDatabaseFile,
                        _logicalNameControlGroup,
                    }
                };

                // DoLayout runs on every layout pass of the panel; the PerformLayout call just
                // below still returns early because _isInitialized stays false until the end of
                // this method.
                _layout.Layout += delegate { DoLayout(); };
                _layout.PerformLayout();
                Controls.Add(_layout);
            }
            _isInitialized = true;
        }

        /// <summary>
        /// The two radio buttons sit in different parents (one inside _databaseControlGroup), so
        /// WinForms does not make them exclusive; here, when one becomes checked, the other is
        /// unchecked, the enabled states are switched and UseFileDb is written. Unchecking events
        /// match neither branch and do nothing.
        /// </summary>
        private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            if (sender.Equals(_radioButtonSelectDatabase) && _radioButtonSelectDatabase.Checked && _radioButtonSelectDatabase.Checked)
            {
                SetDisabledStates(DatabaseConnectOption.DatabaseName);
                _viewModel.UseFileDb = false;
                _radioButtonAttachToDatabaseFile.Checked = false;
            }
            else if (sender.Equals(_radioButtonAttachToDatabaseFile) && _radioButtonAttachToDatabaseFile.Checked && _radioButtonAttachToDatabaseFile.Checked)
            {
                SetDisabledStates(DatabaseConnectOption.DatabaseFile);
                _viewModel.UseFileDb = true;
                _radioButtonSelectDatabase.Checked = false;
            }
        }

        private void OnControlValidated(object sender, EventArgs e)
        {
            if (sender.Equals(_textBoxLogicalName))
            {
                _viewModel.LogicalName = _textBoxLogicalName.Text;
            }
            else if (sender.Equals(_textBoxDatabaseFile))
            {
                _viewModel.DatabaseFile = _textBoxDatabaseFile.Text;
            }
        }

        private void OnBrowseButtonClick(object sender, EventArgs e)
        {
            // Picks a single file, and cancelling leaves the text box unchanged. The path goes
            // only into the text box and reaches the model when that box is next validated.
            var dlg = new OpenFileDialog
            {
                Multiselect = false,
                Title = SmartPanelResources.DataSource.SelectSQLServerDatabaseFile,
                Filter = SmartPanelResources.DataSource.MicrosoftSQLServerDatabasesFilterString,
            };

            if (dlg.ShowDialog(this) == DialogResult.OK)
                _textBoxDatabaseFile.Text = dlg.FileName;
        }

        /// <summary>
        /// The model sees the typed or selected name only after the combo box is validated.
        /// </summary>
        private void OnDatabaseChanged(object sender, EventArgs e) => _viewModel.InitialCatalog = _databaseComboBox.Text;

        private void UpdateUI()
        {
            _databaseComboBox.Text = _viewModel.InitialCatalog;
            _textBoxDatabaseFile.Text = _viewModel.DatabaseFile;
            _textBoxLogicalName.Text = _viewModel.LogicalName;

            // Checking a button here runs OnRadioButtonCheckedChanged, which writes the same
            // UseFileDb value back to the model.
            if (_viewModel.UseFileDb)
                _radioButtonAttachToDatabaseFile.Checked = true;
            else
                _radioButtonSelectDatabase.Checked = true;
        }

        /// <summary>
        /// Example: DatabaseFile gives enabled = true, enabling the file box, logical name and
        /// browse button and disabling the combo box; DatabaseName gives the reverse.
        /// </summary>
        private void SetDisabledStates(DatabaseConnectOption connectOption)
        {
            var enabled = connectOption == DatabaseConnectOption.DatabaseFile;
            _textBoxDatabaseFile.Enabled = enabled;
            _textBoxLogicalName.Enabled = enabled;
            _buttonBrowseDatabaseFile.Enabled = enabled;
            _databaseComboBox.Enabled = !enabled;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // Only width changes force a relayout, since DoLayout derives every width from
            // ClientSize.Width and computes the height itself.
            if (_layout.Width != ClientSize.Width)
            {
                _layout.PerformLayout();
            }

            base.OnResize(eventargs);
        }

        private void DoLayout()
        {
            if (!_isInitialized)
            {
                return;
            }

            using (new SuspendLayoutTransaction(_layout, true))
            {
                // Width is set first so the rows are sized against the full client width, and
                // height is set after the last control is placed.
                _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);

                // Height is left out so single controls keep their own height; the two groups add
                // Height with their desired size.
                BoundsSpecified specs = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;

                int y = 0;
                int x = LayoutUtils.GetIndention(ControlRendering, _labelConnectToDatabaseCaption);
                int fullY = ClientSize.Width;
                _labelConnectToDatabaseCaption.SetBounds(x, y, fullY - x, 0, specs);

                int gap = LayoutUtils.GetGap(ControlRendering, _labelConnectToDatabaseCaption, _databaseControlGroup);
                y = _labelConnectToDatabaseCaption.Bottom + gap;

                x = LayoutUtils.GetIndention(ControlRendering, _databaseControlGroup);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _databaseControlGroup, _radioButtonAttachToDatabaseFile);
                // Splits the row after the indent into two columns separated by the gutter.
                // Example: width 400, indent 20 and gutter 10 give 380 / 2 - 5 = 185 for each
                // half.
                int halfX = (ClientSize.Width - x) / 2 - gutter / 2;
                _databaseControlGroup.SetBounds(x, y, halfX, _databaseControlGroup.GetDesiredSize(Size).Height, specs | BoundsSpecified.Height);
                // The file radio button starts the right-hand column at the database group's right
                // edge plus the gutter.
                _radioButtonAttachToDatabaseFile.SetBounds(_databaseControlGroup.Right + gutter, y, halfX, 0, specs);

                gap = LayoutUtils.GetGap(ControlRendering, _radioButtonAttachToDatabaseFile, _textBoxDatabaseFile);
                y = _radioButtonAttachToDatabaseFile.Bottom + gap;

                var buttonWidth = GetButtonWidth();
                gutter = LayoutUtils.GetGutter(ControlRendering, _textBoxDatabaseFile, _buttonBrowseDatabaseFile);
                // The file box sits under the file radio button and leaves room within halfX for
                // the gutter and the button, one pixel lower than the button. Example: halfX 185,
                // gutter 6 and button 60 give a 119-pixel text box.
                _textBoxDatabaseFile.SetBounds(_radioButtonAttachToDatabaseFile.Left, y + 1, halfX - (gutter + buttonWidth), 0, specs);
                _buttonBrowseDatabaseFile.SetBounds(_textBoxDatabaseFile.Right + gutter, y, buttonWidth, 0, specs);

                gap = LayoutUtils.GetGap(ControlRendering, _textBoxDatabaseFile, _logicalNameControlGroup);
                y = _textBoxDatabaseFile.Bottom + gap;

                x = LayoutUtils.GetIndention(ControlRendering, _logicalNameControlGroup);
                _logicalNameControlGroup.SetBounds(x, y, fullY - x, _logicalNameControlGroup.GetDesiredSize(Size).Height, specs | BoundsSpecified.Height);

                y = _logicalNameControlGroup.Bottom;
                // The panel height becomes the bottom of the last group, so the panel fits its
                // content.
                _layout.SetBounds(0, 0, 0, y, BoundsSpecified.Height);

                if (_layout.Width != ClientSize.Width)
                {
                    _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
                }
            }
        }

        /// <summary>
        /// Width is the measured text width, rounded to the nearest integer by Convert.ToInt32,
        /// plus the button's text padding; the client width bounds the measuring layout.
        /// </summary>
        private int GetButtonWidth()
        {
            using Graphics graphics = CreateGraphics();

            var size = graphics.MeasureString(_buttonBrowseDatabaseFile.Text, _buttonBrowseDatabaseFile.Font, ClientSize.Width);
            return Convert.ToInt32(size.Width) + _buttonBrowseDatabaseFile.ControlInfo.ButtonTextPadding;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _disposables.ForEach(x => x.Dispose());
                _disposables.Clear();
            }

            base.Dispose(isDisposing);
        }
    }
}
