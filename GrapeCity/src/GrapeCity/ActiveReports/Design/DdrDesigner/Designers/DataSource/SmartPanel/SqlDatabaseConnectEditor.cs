/*
 * Lets the user choose between connecting to a named database and attaching a database file with a
 * logical name, and mirrors that choice into the shared SqlConnectionBuilder as key/value entries.
 * Control events and validation write through UpdatePropertyValue. When the builder reports a
 * change and its connection string is constant, UpdateUI pulls the keys back into the controls.
 * Setting a radio button in UpdateUI then re-runs the enable/disable and write-back path. Layout
 * is positioned by hand in DoLayout inside one child panel, which is sized to its content.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class SqlDatabaseConnectEditor
		: DesignerActionContainer
	{
		/// <summary>
		/// Both the source and the destination of every key this editor shows; its
		/// ConnectionStringChanged event drives UpdateUI.
		/// </summary>
		private readonly SqlConnectionBuilder _sqlConnectionBuilder;
		private ControlGroupHeadingLabel _labelConnectToDatabaseCaption;
		private RadioButtonEx _radioButtonSelectDatabase;
		private DatabaseComboBox _databaseComboBox;
		private AssociatedControlGroup _databaseControlGroup;
		private RadioButtonEx _radioButtonAttachToDatabaseFile;
		private TextBoxEx _textBoxDatabaseFile;
		private ButtonEx _buttonBrowseDatabaseFile;
		private LabelEx _labelLogicalName;
		private TextBoxEx _textBoxLogicalName;
		private AssociatedControlGroup _logicalNameControlGroup;
		/// <summary>
		/// Guards DoLayout so layout passes raised while controls are still being built and added
		/// do nothing.
		/// </summary>
		private bool _isInitialized;
		private Panel _layout;

		/// <summary>
		/// Constructor
		/// </summary>
		public SqlDatabaseConnectEditor(IServiceProvider serviceProvider, SqlConnectionBuilder sqlConnectionBuilder)
			: base(serviceProvider, false)
		{
			_sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException("sqlConnectionBuilder");
			_sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			InitializeComponents();

			// When the connection string is not constant, the controls keep their freshly
			// constructed empty state.
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		private void InitializeComponents()
		{
			// The PerformLayout call below reaches DoLayout while this is still false, so nothing
			// is positioned here; real positioning happens on later layout passes, such as the one
			// OnResize triggers.
			_isInitialized = false;

			// Prepare our controls            
			_labelConnectToDatabaseCaption = new ControlGroupHeadingLabel(this.ServiceProvider);
			_radioButtonSelectDatabase = new RadioButtonEx(ServiceProvider);
			_databaseComboBox = new DatabaseComboBox(ServiceProvider, _sqlConnectionBuilder);
			_databaseComboBox.AccessibleName = "DataBaseCombobox";
			_radioButtonAttachToDatabaseFile = new RadioButtonEx(ServiceProvider);
			_textBoxDatabaseFile = new TextBoxEx(ServiceProvider, null);
			_textBoxDatabaseFile.AccessibleName = "DatabaseFileTextBox";
			_buttonBrowseDatabaseFile = new ButtonEx(ServiceProvider, null);
			_labelLogicalName = new LabelEx(ServiceProvider, null);
			_textBoxLogicalName = new TextBoxEx(ServiceProvider, null);

			// Batches the control additions so the container does not relayout after each one.
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// _labelConnectToDatabaseCaption
				_labelConnectToDatabaseCaption.Text = DataSourceSmartPanel.ConnectToDatabase;

				// _radioButtonSelectDatabase
				_radioButtonSelectDatabase.Text = DataSourceSmartPanel.SelectDatabaseName;
				// Both radio buttons share one handler, which tells them apart by sender.
				_radioButtonSelectDatabase.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonSelectDatabase.MinimumSize = new Size(0, 34);

				// - databaseComboBox
				_databaseComboBox.DatabaseChanged += OnDatabaseChanged;

				// _databaseControlGroup
				_databaseControlGroup = new AssociatedControlGroup(_radioButtonSelectDatabase, _databaseComboBox, this.ServiceProvider);
				_databaseControlGroup.Indentions = 1;

				// _radioButtonAttachToDatabaseFile
				_radioButtonAttachToDatabaseFile.Text = DataSourceSmartPanel.AttachToDatabaseFile;
				_radioButtonAttachToDatabaseFile.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonAttachToDatabaseFile.MinimumSize = new Size(0, 34);

				// - _textBoxDatabaseFile
				_textBoxDatabaseFile.Validated += OnControlValidated;
				// Indentions values are read back through LayoutUtils.GetIndention in DoLayout to
				// derive x offsets.
				_textBoxDatabaseFile.Indentions = 2;

				// - _buttonBrowseDatabaseFile
				_buttonBrowseDatabaseFile.Text = DataSourceSmartPanel.Browse;
				// The button takes the text box height so the two line up on the same row.
				_buttonBrowseDatabaseFile.Height = _textBoxDatabaseFile.Height;
				_buttonBrowseDatabaseFile.Click += OnBrowseButtonClick;

				// - _labelLogicalName
				_labelLogicalName.Text = DataSourceSmartPanel.LogicalName;

				// - _textBoxLogicalName
				_textBoxLogicalName.Validated += OnControlValidated;

				// _logicalNameControlGroup
				_logicalNameControlGroup = new AssociatedControlGroup(_labelLogicalName, _textBoxLogicalName, this.ServiceProvider);
				_logicalNameControlGroup.Indentions = 2;

				this._layout = new Panel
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
						_logicalNameControlGroup
					}
				};
				// Every layout of the inner panel is routed to the manual positioning code.
				this._layout.Layout += (a, b) => DoLayout();

				this._layout.PerformLayout();

				this.Controls.Add(_layout);
			}

			_isInitialized = true;
		}

		#region Events

		/// <summary>
		/// The two radio buttons sit in different containers: one inside _databaseControlGroup, the
		/// other directly in _layout. WinForms therefore does not make them mutually exclusive, so
		/// each branch unchecks the other by hand. That unchecking fires this handler again with
		/// Checked false, and neither branch runs.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			// Database name or server selected
			if (sender.Equals(_radioButtonSelectDatabase) && _radioButtonSelectDatabase.Checked
				&& _radioButtonSelectDatabase.Checked)
			{
				// States are set before values are written, so the disabled group's keys are
				// cleared while its controls are already inactive.
				SetDisabledStates(DatabaseConnectOption.DatabaseName);
				UpdateConnectInfo(DatabaseConnectOption.DatabaseName);
				_radioButtonAttachToDatabaseFile.Checked = false;
			}

			// Database file or logical name option selected
			else if (sender.Equals(_radioButtonAttachToDatabaseFile) && _radioButtonAttachToDatabaseFile.Checked
					 && _radioButtonAttachToDatabaseFile.Checked)
			{
				SetDisabledStates(DatabaseConnectOption.DatabaseFile);
				UpdateConnectInfo(DatabaseConnectOption.DatabaseFile);
				_radioButtonSelectDatabase.Checked = false;
			}
		}

		/// <summary>
		/// Writes happen only when focus leaves the text box, not on every keystroke.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			// "Initial Catalog" is the key this panel uses to hold the logical name.
			if (sender.Equals(_textBoxLogicalName))            
				UpdatePropertyValue(_textBoxLogicalName.Text, "Initial Catalog");
			else if (sender.Equals(_textBoxDatabaseFile))            
				UpdatePropertyValue(_textBoxDatabaseFile.Text, "Initial File Name");
		}

		private void OnBrowseButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Multiselect = false,
				Title = DataSourceSmartPanel.SelectSQLServerDatabaseFile,
				Filter = DataSourceSmartPanel.MicrosoftSQLServerDatabasesFilterString
			};

			// Only the text box changes here; the path reaches the builder later through
			// OnControlValidated or UpdateConnectInfo.
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)            
				_textBoxDatabaseFile.Text = openFileDialog.FileName;            
		}

		private void OnDatabaseChanged(object sender, EventArgs e)
		{
			UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
		}

		/// <summary>
		/// Non-constant connection strings are not pushed into the controls, which leaves the
		/// user's current entries in place.
		/// </summary>
		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)            
				UpdateUI();            
		}

		#endregion // Events
        
		/// <summary>
		/// Key writes go through here so unchanged values cause no builder update, which is what
		/// stops UpdateUI and the radio handler from looping.
		/// </summary>
		private void UpdatePropertyValue(string value, string key)
		{
			string oldValue = _sqlConnectionBuilder[key];

			// The comparison ignores case, so changing "Sales" to "sales" is treated as no change
			// and nothing is written.
			if (string.Compare(value, oldValue, true, CultureInfo.InvariantCulture) == 0)
			{
				// No need to updated it
				return;
			}

			// An empty value removes the key outright and then calls Update; a non-empty value is
			// assigned through the indexer with no explicit Update call.
			if (value == string.Empty)
			{
				_sqlConnectionBuilder.Remove(key);
				_sqlConnectionBuilder.Update();
			}
			else
			{
				_sqlConnectionBuilder[key] = value;
			}
		}

		/// <summary>
		/// Pulls the keys into the controls. Setting Checked fires
		/// OnRadioButtonCheckedChanged, which writes values back; unchanged values are skipped by
		/// UpdatePropertyValue, so this does not loop.
		/// </summary>
		private void UpdateUI()
		{
			// The combo box and the logical-name text box are both filled from "Initial Catalog",
			// so each option shows the same catalog value.
			_databaseComboBox.Text = _sqlConnectionBuilder["Initial Catalog"];
			_textBoxDatabaseFile.Text = _sqlConnectionBuilder["Initial File Name"];
			_textBoxLogicalName.Text = _sqlConnectionBuilder["Initial Catalog"];            

			// _textBoxZZZ.Text determines which radio button 
			// to initially select from _radioButtonZZZ 
			if (_textBoxDatabaseFile.Text.Length > 0)
				_radioButtonAttachToDatabaseFile.Checked = true;
			else
				_radioButtonSelectDatabase.Checked = true;			
		}

		/// <summary>
		/// Clears the keys of the option not chosen so no file is left behind when a catalog
		/// is chosen.
		/// </summary>
		private void UpdateConnectInfo(DatabaseConnectOption databaseConnectOption)
		{
			// Choosing a database name clears "Initial File Name" and "Workstation ID" before
			// writing the catalog. Choosing a file writes both the file and the logical name, and
			// removes either one whose box is empty.
			if (databaseConnectOption == DatabaseConnectOption.DatabaseName)
			{
				UpdatePropertyValue(string.Empty, "Initial File Name");
				UpdatePropertyValue(string.Empty, "Workstation ID");
				UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
			}
			else if (databaseConnectOption == DatabaseConnectOption.DatabaseFile)
			{
				UpdatePropertyValue(_textBoxDatabaseFile.Text, "Initial File Name");
				UpdatePropertyValue(_textBoxLogicalName.Text, "Initial Catalog");
			}
		}

		/// <summary>
		/// Calculate the UI enable/disable state based on 
		/// the selected DatabaseConnectOption
		/// </summary>
		private void SetDisabledStates(DatabaseConnectOption databaseConnectOption)
		{
			// The two groups are mutually exclusive: the file path, logical name and browse button
			// are enabled only for DatabaseFile, and the combo box only otherwise.
			bool enableFileGroup = databaseConnectOption == DatabaseConnectOption.DatabaseFile;

			_textBoxDatabaseFile.Enabled = enableFileGroup;
			_textBoxLogicalName.Enabled = enableFileGroup;
			_buttonBrowseDatabaseFile.Enabled = enableFileGroup;
			_databaseComboBox.Enabled = !enableFileGroup;
		}

		/// <summary>
		/// Relayout is forced only when the width changed, because heights come from the content in
		/// DoLayout.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (_layout.Width != ClientSize.Width)
				_layout.PerformLayout();

			base.OnResize(e);
		}

		private void DoLayout()
		{
			if (!_isInitialized)
				return;

			// The panel width is fixed first so child widths can be derived from ClientSize.Width.
			using (new SuspendLayoutTransaction(this._layout, true))
			{
				this._layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);

				int y = 0;
				int x = 0;
				var specified = BoundsSpecified.Location | BoundsSpecified.Width;

				// label
				x = LayoutUtils.GetIndention(this.ControlRendering, _labelConnectToDatabaseCaption);
				int width = this.ClientSize.Width;
				_labelConnectToDatabaseCaption.SetBounds(x, y, width - x, 0, specified);

				// group
				int gap = LayoutUtils.GetGap(this.ControlRendering, _labelConnectToDatabaseCaption, _databaseControlGroup);
				y = _labelConnectToDatabaseCaption.Bottom + gap;

				x = LayoutUtils.GetIndention(this.ControlRendering, _databaseControlGroup);
				int gutter = LayoutUtils.GetGutter(this.ControlRendering, _databaseControlGroup, _radioButtonAttachToDatabaseFile);
				// The row is split into two equal columns around the gutter. For example, a width
				// of 400, x = 10 and a gutter of 8 give (390)/2 - 4 = 191. The second column then
				// starts at 10 + 191 + 8 = 209 and ends at 400.
				int radioButtonWidth = (this.ClientSize.Width - x) / 2 - gutter / 2;
				_databaseControlGroup.SetBounds(x, y, radioButtonWidth, _databaseControlGroup.GetDesiredSize(this.Size).Height, specified | BoundsSpecified.Height);

				// radioButton2
				_radioButtonAttachToDatabaseFile.SetBounds(
					_databaseControlGroup.Right + gutter,
					y,
					radioButtonWidth,
					0,
					specified);

				// textBox1
				gap = LayoutUtils.GetGap(this.ControlRendering, _radioButtonAttachToDatabaseFile, _textBoxDatabaseFile);
				y = _radioButtonAttachToDatabaseFile.Bottom + gap;
				// for center line textbox
				int buttonWidth = GetButtonWidth();
				// The text box width is whatever the column has left after the gutter and the
				// button. With a column of 191, a gutter of 8 and a button of 60, the box is 123
				// wide and the button ends exactly at the column's right edge.
				gutter = LayoutUtils.GetGutter(this.ControlRendering, _textBoxDatabaseFile, _buttonBrowseDatabaseFile);
				_textBoxDatabaseFile.SetBounds(
					_radioButtonAttachToDatabaseFile.Left,
					y + 1,
					radioButtonWidth - (gutter + buttonWidth),
					0,
					specified);

				// browse button
				_buttonBrowseDatabaseFile.SetBounds(
					_textBoxDatabaseFile.Right + gutter,
					y,
					buttonWidth,
					0,
					specified);

				// logicalNameControlGroup
				gap = LayoutUtils.GetGap(this.ControlRendering, _textBoxDatabaseFile, _logicalNameControlGroup);
				y = _textBoxDatabaseFile.Bottom + gap;

				x = LayoutUtils.GetIndention(this.ControlRendering, _logicalNameControlGroup);
				// The logical-name group spans the full width, while the file controls above it
				// occupy only the right column.
				_logicalNameControlGroup.SetBounds(x, y, width - x, _logicalNameControlGroup.GetDesiredSize(this.Size).Height, specified | BoundsSpecified.Height);

				y = _logicalNameControlGroup.Bottom;
				// The panel height is set to the bottom of the last group, so the panel grows or
				// shrinks to fit its content.
				this._layout.SetBounds(0, 0, 0, y, BoundsSpecified.Height);

				// Width is re-applied in case setting the bounds changed it.
				if (this._layout.Width != this.ClientSize.Width)
					this._layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);
			}
		}

		/// <summary>
		/// The browse button width comes from its measured caption plus the button's own padding.
		/// For example, a caption measuring 52.6 rounds to 53, and a padding of 16 gives 69.
		/// </summary>
		private int GetButtonWidth()
		{
			using (Graphics g = CreateGraphics())
			{
				// ClientSize.Width caps the measured layout width, so a long caption wraps instead
				// of exceeding the editor.
				SizeF size = g.MeasureString(_buttonBrowseDatabaseFile.Text, _buttonBrowseDatabaseFile.Font, ClientSize.Width);
				return Convert.ToInt32(size.Width) + ((ButtonInfo)_buttonBrowseDatabaseFile.ControlInfo).ButtonTextPadding;
			}
		}

		/// <summary>
		/// Type specifying whether connecting to the database on the server
		/// or attaching to a database file.
		/// </summary>
		private enum DatabaseConnectOption
		{
			/// <summary>
			/// In this editor these values are only compared with ==, never combined as flags.
			/// </summary>
			DatabaseName = 0x1,
			DatabaseFile = 0x2,
		}
	}
}
