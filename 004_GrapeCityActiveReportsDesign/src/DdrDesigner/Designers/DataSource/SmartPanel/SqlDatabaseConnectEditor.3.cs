/*
 * Lets the user either pick a database by name or attach a database file, and keeps the SQL
 * connection builder's "Initial Catalog", "Initial File Name" and "Workstation ID" keys consistent
 * with that choice. Checking a radio button enables the controls for its mode through
 * SetDisabledStates. UpdateConnectInfo then empties the other mode's keys and writes the current
 * mode's values. Edits to single controls go through UpdatePropertyValue. When the builder changes
 * and its connection string is constant, UpdateUI refills the controls and picks the mode from the
 * keys that have values. Positions are computed by hand in DoLayout, which runs from the layout
 * panel's Layout event.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// This class contains elements to edit connection information related to attaching a
    /// database file.  This container should be used when connecting to an SQL database file.
    /// </summary>
    internal sealed partial class SqlDatabaseConnectEditor : DesignerActionContainer
    {
        public SqlDatabaseConnectEditor(IServiceProvider serviceProvider, SqlConnectionBuilder sqlConnectionBuilder) : base(serviceProvider, false)
        {
            _sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException("sqlConnectionBuilder");
            _sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
            InitializeComponents();
            if (_sqlConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, and only the button that has just become checked
        /// does any work. SetDisabledStates runs before UpdateConnectInfo, and the other button is
        /// unchecked last.
        /// </summary>
        private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            if (sender.Equals(_radioButtonSelectDatabase) &&
                _radioButtonSelectDatabase.Checked &&
                _radioButtonSelectDatabase.Checked)
            {
                SetDisabledStates(DatabaseConnectOption.DatabaseName);
                UpdateConnectInfo(DatabaseConnectOption.DatabaseName);
                // Unchecking the other button raises its CheckedChanged event. That call matches
                // neither branch because that button is no longer checked.
                _radioButtonAttachToDatabaseFile.Checked = false;
            }
            else if (sender.Equals(_radioButtonAttachToDatabaseFile) &&
                _radioButtonAttachToDatabaseFile.Checked &&
                _radioButtonAttachToDatabaseFile.Checked)
            {
                SetDisabledStates(DatabaseConnectOption.DatabaseFile);
                UpdateConnectInfo(DatabaseConnectOption.DatabaseFile);
                _radioButtonSelectDatabase.Checked = false;
            }
        }

        private void OnControlValidated(object sender, EventArgs e)
        {
            // The logical-name box maps to "Workstation ID" and the file box to "Initial File
            // Name". Senders not listed here are ignored.
            if (sender.Equals(_textBoxLogicalName))
            {
                UpdatePropertyValue(_textBoxLogicalName.Text, "Workstation ID");
            }
            else if (sender.Equals(_textBoxDatabaseFile))
            {
                UpdatePropertyValue(_textBoxDatabaseFile.Text, "Initial File Name");
            }
        }

        /// <summary>
        /// The chosen path is only placed in the text box; this handler does not write it to the
        /// builder itself.
        /// </summary>
        private void OnBrowseButtonClick(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Title = DataSourceSmartPanel.SelectSQLServerDatabaseFile;
            openFileDialog.Filter = DataSourceSmartPanel.MicrosoftSQLServerDatabasesFilterString;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _textBoxDatabaseFile.Text = openFileDialog.FileName;
            }
        }

        private void OnDatabaseChanged(object sender, EventArgs e)
        {
            // An empty combo text removes "Initial Catalog" instead of storing an empty value.
            UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
        }

        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            if (_sqlConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Updates the connection builder property specified by the given named
        /// property with the given value.
        /// </summary>
        private void UpdatePropertyValue(string value, string propertyName)
        {
            string previousValue = _sqlConnectionBuilder[propertyName];
            // The comparison ignores case, so changing "MyDb" to "mydb" leaves the builder
            // untouched and raises no change.
            if (string.Compare(value, previousValue, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return;
            }
            // An empty value removes the key and then calls Update. A non-empty value is set
            // through the indexer, with no explicit Update call.
            if (value == string.Empty)
            {
                _sqlConnectionBuilder.Remove(propertyName);
                _sqlConnectionBuilder.Update();
            }
            else
            {
                _sqlConnectionBuilder[propertyName] = value;
            }
        }

        /// <summary>
        /// This method fills the UI with the values in the given connection builder.  
        /// </summary>
        private void UpdateUI()
        {
            // Setting Checked below can raise CheckedChanged and call UpdateConnectInfo. Values
            // that were just read back are then skipped by the equality check in
            // UpdatePropertyValue. Any value belonging to the other mode, however, is cleared.
            _databaseComboBox.Text = _sqlConnectionBuilder["Initial Catalog"];
            _textBoxDatabaseFile.Text = _sqlConnectionBuilder["Initial File Name"];
            _textBoxLogicalName.Text = _sqlConnectionBuilder["Workstation ID"];
            // A non-empty file name or logical name selects attach mode. For example, a file name
            // with an empty "Workstation ID" still selects attach mode, and "Initial Catalog" is
            // then emptied.
            if (_textBoxDatabaseFile.Text.Length > 0 ||
                _textBoxLogicalName.Text.Length > 0)
            {
                _radioButtonAttachToDatabaseFile.Checked = true;
            }
            else
            {
                _radioButtonSelectDatabase.Checked = true;
            }
        }

        /// <summary>
        /// Updates the connection builder with values from controls relating to the
        /// given mode.
        /// </summary>
        private void UpdateConnectInfo(DatabaseConnectOption mode)
        {
            // The other mode's keys are emptied before the current mode's values are written. A
            // mode that matches neither branch changes nothing.
            if (mode == DatabaseConnectOption.DatabaseName)
            {
                UpdatePropertyValue(string.Empty, "Initial File Name");
                UpdatePropertyValue(string.Empty, "Workstation ID");
                UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
            }
            else if (mode == DatabaseConnectOption.DatabaseFile)
            {
                UpdatePropertyValue(_textBoxDatabaseFile.Text, "Initial File Name");
                UpdatePropertyValue(_textBoxLogicalName.Text, "Workstation ID");
                UpdatePropertyValue(string.Empty, "Initial Catalog");
            }
        }

        /// <summary>
        /// Disables or enables controls according to which mode the user has selected.
        /// </summary>
        private void SetDisabledStates(DatabaseConnectOption mode)
        {
            // The file box, the logical-name box and the browse button are enabled only in file
            // mode, and the database combo only in name mode.
            bool isFileMode = mode == DatabaseConnectOption.DatabaseFile;
            _textBoxDatabaseFile.Enabled = isFileMode;
            _textBoxLogicalName.Enabled = isFileMode;
            _buttonBrowseDatabaseFile.Enabled = isFileMode;
            _databaseComboBox.Enabled = !isFileMode;
        }

        protected override void OnResize(EventArgs e)
        {
            // Layout is redone only when the width has changed, because DoLayout derives every
            // position from ClientSize.Width and sets the panel's height itself.
            if (_layout.Width != ClientSize.Width)
            {
                _layout.PerformLayout();
            }
            base.OnResize(e);
        }

        private void DoLayout()
        {
            // Layout events that arrive before initialization has finished are ignored.
            if (!_isInitialized)
            {
                return;
            }
            using (new SuspendLayoutTransaction(_layout, true))
            {
                // The panel's width is set first, so the child bounds below are computed against
                // the current client width.
                _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
                BoundsSpecified bounds = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
                int y = 0;
                int x = LayoutUtils.GetIndention(this.ControlRendering, _labelConnectToDatabaseCaption);
                int width = ClientSize.Width;
                _labelConnectToDatabaseCaption.SetBounds(x, y, width - x, 0, bounds);
                int gap = LayoutUtils.GetGap(this.ControlRendering, _labelConnectToDatabaseCaption,
                    _databaseControlGroup);
                y = _labelConnectToDatabaseCaption.Bottom + gap;
                x = LayoutUtils.GetIndention(this.ControlRendering, _databaseControlGroup);
                int gutter = LayoutUtils.GetGutter(this.ControlRendering, _databaseControlGroup, _radioButtonAttachToDatabaseFile);
                // The row is split into two equal columns around a gutter. For example, with a
                // width of 400, an indent of 10 and a gutter of 8, each column is (390/2) - 4 =
                // 191.
                int columnWidth = ((ClientSize.Width - x) / 2) - (gutter / 2);
                _databaseControlGroup.SetBounds(x, y, columnWidth, _databaseControlGroup.GetDesiredSize(this.Size).Height,
                    bounds | BoundsSpecified.Height);
                // The attach radio button sits in the right column, on the same row as the
                // database group, and its left edge also becomes the left edge of the file text
                // box.
                _radioButtonAttachToDatabaseFile.SetBounds(_databaseControlGroup.Right + gutter, y, columnWidth, 0, bounds);
                gap = LayoutUtils.GetGap(this.ControlRendering, _radioButtonAttachToDatabaseFile, _textBoxDatabaseFile);
                y = _radioButtonAttachToDatabaseFile.Bottom + gap;
                int buttonWidth = GetButtonWidth();
                gutter = LayoutUtils.GetGutter(this.ControlRendering, _textBoxDatabaseFile, _buttonBrowseDatabaseFile);
                // NOTE: adding 1 to create alighnment for button and textbox. 
                _textBoxDatabaseFile.SetBounds(_radioButtonAttachToDatabaseFile.Left, y + 1,
                    columnWidth - (gutter + buttonWidth), 0, bounds);
                // The browse button follows the text box after the gutter, so the button's right
                // edge lines up with the right column's edge.
                _buttonBrowseDatabaseFile.SetBounds(_textBoxDatabaseFile.Right + gutter, y, buttonWidth, 0, bounds);
                gap = LayoutUtils.GetGap(this.ControlRendering, _textBoxDatabaseFile, _logicalNameControlGroup);
                y = _textBoxDatabaseFile.Bottom + gap;
                x = LayoutUtils.GetIndention(this.ControlRendering, _logicalNameControlGroup);
                // The logical-name group spans the full width below the file row, starting at its
                // own indent.
                _logicalNameControlGroup.SetBounds(x, y, width - x,
                    _logicalNameControlGroup.GetDesiredSize(Size).Height, bounds | BoundsSpecified.Height);
                y = _logicalNameControlGroup.Bottom;
                // The panel's height is set to the bottom of the last group, and its width is
                // applied again if it drifted during layout.
                _layout.SetBounds(0, 0, 0, y, BoundsSpecified.Height);
                if (_layout.Width != ClientSize.Width)
                {
                    _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
                }
            }

        }

        private int GetButtonWidth()
        {
            // The width is the measured caption width plus the button's text padding. For example,
            // a caption measuring 37.6 gives 38 plus the padding. ControlInfo is cast to
            // ButtonInfo without a check.
            using (Graphics g = CreateGraphics())
            {
                SizeF sizeOfText = g.MeasureString(_buttonBrowseDatabaseFile.Text,
                    _buttonBrowseDatabaseFile.Font, ClientSize.Width);
                return Convert.ToInt32(sizeOfText.Width) +
                    ((ButtonInfo)_buttonBrowseDatabaseFile.ControlInfo).ButtonTextPadding;
            }
        }

        private void OnLayoutPanelLayout(object sender, LayoutEventArgs e)
        {
            DoLayout();
        }

    }

}
