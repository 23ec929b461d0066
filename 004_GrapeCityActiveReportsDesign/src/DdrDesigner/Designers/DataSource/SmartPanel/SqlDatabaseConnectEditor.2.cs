/*
 * Edits how a SQL Server connection picks its database: either a catalog named in a combo box, or
 * a database file attached under a logical name. The constructor takes the view model's DataBase
 * part, builds the controls, and subscribes to its property changes so model updates reach the
 * controls. Control events write user edits back to the model. The radio buttons decide which
 * group of controls is enabled, and DoLayout arranges two columns and sizes the layout panel to
 * its content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Provides database connection editor.
	/// </summary>
	sealed partial class SqlDatabaseConnectEditor : DesignerActionContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlDatabaseConnectEditor"/> class.
		/// </summary>
		/// <param name="serviceProvider">The designer service provider.</param>
		/// <param name="viewModel">The connection view model.</param>
		public SqlDatabaseConnectEditor(IServiceProvider serviceProvider, MsSqlConnectionViewModel viewModel) : base(serviceProvider, false)
		{
			// The list is created before any Listen call adds a subscription to it.
			_disposables = new List<IDisposable>();
			// The null check covers both a null view model and one whose DataBase is null; both
			// throw with the viewModel parameter name.
			var m = viewModel?.DataBase;
			if (m == null)
				throw new ArgumentNullException(nameof(viewModel));
			_viewModel = m;
			InitializeComponents();
			// Each Listen result is an IDisposable kept in _disposables, so DisposeInternal can
			// release every subscription when the editor is disposed.
			_disposables.Add(_viewModel.Listen(x => x.InitialCatalog, r => _databaseComboBox.Text = r.InitialCatalog));
			_disposables.Add(_viewModel.Listen(x => x.DatabaseFile, s => _textBoxDatabaseFile.Text = s.DatabaseFile));
			_disposables.Add(_viewModel.Listen(x => x.LogicalName, t => _textBoxLogicalName.Text = t.LogicalName));
			// Only the button that matches the flag is checked here; OnRadioButtonCheckedChanged
			// then clears the other button and sets the enabled states.
			_disposables.Add(_viewModel.Listen(x => x.UseFileDb, x =>
			{
				if (x.UseFileDb)
					_radioButtonAttachToDatabaseFile.Checked = true;
				else
					_radioButtonSelectDatabase.Checked = true;
			}));
			// Both of these callbacks go through helpers that marshal onto the combo box's thread.
			_disposables.Add(_viewModel.Listen(x => x.DbNamesEnabled, y => UpdateDbNamesEnabled(y.DbNamesEnabled)));
			_disposables.Add(_viewModel.Listen(x => x.DbNames, @as => UpdateDbNames(@as.DbNames)));
			// Copies the current model values into the controls once. Checking a radio button here
			// also applies the matching enabled states.
			UpdateUI();
		}

		private void UpdateDbNames(string[] dbNames)
		{
			// Invoke runs the update synchronously on the thread that owns the combo box, and it
			// needs the combo box handle to exist.
			_databaseComboBox.Invoke(new MethodInvoker(() =>
			{
				// Repainting is suspended while the list is replaced. The finally block makes sure
				// EndUpdate runs even if AddRange throws.
				_databaseComboBox.BeginUpdate();
				try
				{
					_databaseComboBox.Items.Clear();
					// A null array leaves the list empty.
					if (dbNames != null)
						_databaseComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
				}
				finally
				{
					_databaseComboBox.EndUpdate();
				}
			}));
		}

		private void UpdateDbNamesEnabled(bool enabled)
		{
			_databaseComboBox.Invoke(new MethodInvoker(() =>
			{
				// A false flag shows the wait cursor and disables the list; a true flag enables it
				// and restores the default cursor.
				if (!enabled)
					Cursor = Cursors.WaitCursor;
				_databaseComboBox.Enabled = enabled;
				if (enabled)
					Cursor = Cursors.Default;
			}));
		}

		/// <summary>
		/// Handles the <see cref="SqlDatabaseConnectEditor._radioButtonSelectDatabase"/> and
		/// <see cref="SqlDatabaseConnectEditor._radioButtonAttachToDatabaseFile"/> controls' 
		/// <see cref="RadioButton.CheckedChanged"/> event.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for unchecking as well as checking, so the Checked test lets
			// only the newly checked button act. The follow-up event from the cleared button
			// matches neither branch.
			if (sender.Equals(_radioButtonSelectDatabase) && _radioButtonSelectDatabase.Checked)
			{
				SetDisabledStates(DatabaseConnectOption.DatabaseName);
				_viewModel.UseFileDb = false;
				_radioButtonAttachToDatabaseFile.Checked = false;
			}
			else if (sender.Equals(_radioButtonAttachToDatabaseFile) && _radioButtonAttachToDatabaseFile.Checked)
			{
				SetDisabledStates(DatabaseConnectOption.DatabaseFile);
				_viewModel.UseFileDb = true;
				_radioButtonSelectDatabase.Checked = false;
			}
		}

		/// <summary>
		/// The text boxes update the model only when validated, not on each keystroke.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			if (sender.Equals(_textBoxLogicalName))
			{
				_viewModel.LogicalName = _textBoxLogicalName.Text;
			}
			else if (sender.Equals(_textBoxDatabaseFile))
				_viewModel.DatabaseFile = _textBoxDatabaseFile.Text;
		}

		/// <summary>
		/// Handles the <see cref="SqlDatabaseConnectEditor._buttonBrowseDatabaseFile"/> control's 
		/// <see cref="ButtonBase.Click"/> event.
		/// </summary>
		private void OnBrowseButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog
			{
				Multiselect = false,
				Title = DataSourceSmartPanel.SelectSQLServerDatabaseFile,
				Filter = DataSourceSmartPanel.MicrosoftSQLServerDatabasesFilterString
			};
			// The chosen path only fills the text box; the model receives it when the box is
			// validated.
			if (dialog.ShowDialog(this) == DialogResult.OK)
				_textBoxDatabaseFile.Text = dialog.FileName;
		}

		/// <summary>
		/// Handles the <see cref="SqlDatabaseConnectEditor._databaseComboBox"/> control's 
		/// <see cref="ComboBox.TextChanged"/> event.
		/// </summary>
		private void OnDatabaseChanged(object sender, EventArgs e)
		{
			// This runs on every text change, including changes made by the InitialCatalog
			// listener and by UpdateUI.
			_viewModel.InitialCatalog = _databaseComboBox.Text;
		}

		/// <summary>
		/// Updates UI.
		/// </summary>
		private void UpdateUI()
		{
			_databaseComboBox.Text = _viewModel.InitialCatalog;
			_textBoxDatabaseFile.Text = _viewModel.DatabaseFile;
			_textBoxLogicalName.Text = _viewModel.LogicalName;
			if (_viewModel.UseFileDb)
				_radioButtonAttachToDatabaseFile.Checked = true;
			else
				_radioButtonSelectDatabase.Checked = true;
		}

		/// <summary>
		/// Sets disabled states for database file and database name UI controls.
		/// </summary>
		private void SetDisabledStates(DatabaseConnectOption option)
		{
			// With DatabaseFile, both text boxes and the browse button are enabled and the combo
			// box is disabled; DatabaseName gives the reverse.
			var optionEnabled = (option == DatabaseConnectOption.DatabaseFile);
			_textBoxDatabaseFile.Enabled = optionEnabled;
			_textBoxLogicalName.Enabled = optionEnabled;
			_buttonBrowseDatabaseFile.Enabled = optionEnabled;
			_databaseComboBox.Enabled = !optionEnabled;
		}

		/// <inheritdoc/>
		protected override void OnResize(EventArgs e)
		{
			// The layout is redone only when the width changes, because every position below is
			// derived from the width.
			if (_layout.Width != ClientSize.Width)
				_layout.PerformLayout();
			base.OnResize(e);
		}

		private void DoLayout()
		{
			// DoLayout does nothing until _isInitialized is set, so it never touches controls that
			// have not been created.
			if (!_isInitialized)
				return;

			using (new SuspendLayoutTransaction(_layout, true))
			{
				// adjust this to width of the container:
				_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);

				// layout databse control group located in the left column
				const BoundsSpecified bounds = BoundsSpecified.Location | BoundsSpecified.Width;
				int top = 0;
				int indent = LayoutUtils.GetIndention(ControlRendering, _labelConnectToDatabaseCaption);
				int width = ClientSize.Width;
				_labelConnectToDatabaseCaption.SetBounds(indent, top, width - indent, 0, bounds);
				int gap = LayoutUtils.GetGap(ControlRendering, _labelConnectToDatabaseCaption, _databaseControlGroup);

				top = _labelConnectToDatabaseCaption.Bottom + gap;
				indent = LayoutUtils.GetIndention(ControlRendering, _databaseControlGroup);
				int gutter = LayoutUtils.GetGutter(ControlRendering, _databaseControlGroup,
					_radioButtonAttachToDatabaseFile);
				// Splits the width into two columns minus half the gutter. For example, width 400,
				// indent 10 and gutter 8 give 390 / 2 - 4 = 191; integer division truncates odd
				// widths.
				int groupWidth = (ClientSize.Width - indent) / 2 - gutter / 2;
				_databaseControlGroup.SetBounds(indent, top, groupWidth,
					_databaseControlGroup.GetDesiredSize(Size).Height, bounds | BoundsSpecified.Height);

				// layout radiobutton next to the database file group control
				_radioButtonAttachToDatabaseFile.SetBounds(_databaseControlGroup.Right + gutter, top, groupWidth, 0,
					bounds);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonAttachToDatabaseFile, _textBoxDatabaseFile);
				top = _radioButtonAttachToDatabaseFile.Bottom + gap;
				int buttonWidth = GetButtonWidth();
				gutter = LayoutUtils.GetGutter(ControlRendering, _textBoxDatabaseFile, _buttonBrowseDatabaseFile);
				// The text box sits one pixel lower than the browse button. Its width, groupWidth
				// minus gutter and buttonWidth, makes the box, gutter and button exactly fill the
				// right column.
				_textBoxDatabaseFile.SetBounds(_radioButtonAttachToDatabaseFile.Left, top + 1,
					groupWidth - (gutter + buttonWidth), 0, bounds);
				_buttonBrowseDatabaseFile.SetBounds(_textBoxDatabaseFile.Right + gutter, top, buttonWidth, 0, bounds);

				gap = LayoutUtils.GetGap(ControlRendering, _textBoxDatabaseFile, _logicalNameControlGroup);
				top = _textBoxDatabaseFile.Bottom + gap;

				// Position logical name control:
				indent = LayoutUtils.GetIndention(ControlRendering, _logicalNameControlGroup);
				_logicalNameControlGroup.SetBounds(indent, top, width - indent,
					_logicalNameControlGroup.GetDesiredSize(Size).Height, bounds | BoundsSpecified.Height);

				// The bottom of the last group becomes the panel height applied below.
				top = _logicalNameControlGroup.Bottom;

				// Update to new height:
				_layout.SetBounds(0, 0, 0, top, BoundsSpecified.Height);
				// Setting the height may have changed the width, so the width is set again if it
				// no longer matches.
				if (_layout.Width != ClientSize.Width)
					_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
			}
		}

		/// <summary>
		/// Returns Browse button width.
		/// </summary>
		private int GetButtonWidth()
		{
			using (var gr = CreateGraphics())
			{
				var strSize = gr.MeasureString(_buttonBrowseDatabaseFile.Text, _buttonBrowseDatabaseFile.Font,
					ClientSize.Width);
				// Convert.ToInt32 rounds the measured width, so 41.6 becomes 42 before the padding
				// is added. The cast throws if ControlInfo is not a ButtonInfo.
				return Convert.ToInt32(strSize.Width) + ((ButtonInfo) _buttonBrowseDatabaseFile.ControlInfo)
					.ButtonTextPadding;
			}
		}

		#region Dispose

		private void DisposeInternal()
		{
			// Clearing the list after disposing makes a second call do nothing.
			_disposables.ForEach(d => d.Dispose());
			_disposables.Clear();
		}

		#region IDisposable

		/// <summary>
		/// Releases the resources used by the component.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Subscriptions are released only on the disposing path; the finalizer path skips
			// them.
			if (disposing)
				DisposeInternal();

			base.Dispose(disposing);
		}

		#endregion

		#endregion
	}
}
