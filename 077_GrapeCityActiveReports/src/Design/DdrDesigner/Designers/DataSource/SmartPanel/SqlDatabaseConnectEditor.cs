/*
 * Edits the database part of a SQL Server connection, either by picking a database name from a
 * combo box or by attaching a database file with a logical name. The constructor builds the
 * controls and then subscribes to view-model property changes, so view-model updates are pushed
 * into the controls. User edits flow back through Validated and CheckedChanged handlers that set
 * view-model properties. The two radio buttons act as one exclusive choice, mirrored in UseFileDb,
 * which also enables the controls of one option and disables those of the other. DoLayout places
 * the controls by hand on each layout pass of the inner panel, and the subscriptions are disposed
 * with the editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class SqlDatabaseConnectEditor : DesignerActionContainer
	{
		/// <summary>
		/// Only the DataBase part of the connection view model is kept; every read and write in
		/// this editor goes through it.
		/// </summary>
		private readonly SqlConnectionDataBaseViewModel _viewModel;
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
		/// Stays false while InitializeComponents creates the controls, so DoLayout does nothing
		/// until every control exists.
		/// </summary>
		private bool _isInitialized;
		private Panel _layout;
		/// <summary>
		/// Holds the handles returned by Listen; Dispose releases them so the view model stops
		/// calling into this editor.
		/// </summary>
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		/// <summary>
		/// Names the two connection choices; SetDisabledStates only tests for DatabaseFile, so any
		/// other value selects the database-name controls.
		/// </summary>
		private enum DatabaseConnectOption
		{
			DatabaseName = 1,
			DatabaseFile = 2
		}

		public SqlDatabaseConnectEditor(IServiceProvider serviceProvider, MsSqlConnectionViewModel viewModel)
			: base(serviceProvider, false)
		{
			// The null-coalescing throw covers both a null viewModel and a null DataBase, and both
			// raise ArgumentNullException.
			var database = viewModel?.DataBase ?? throw new ArgumentNullException(nameof(viewModel));
			_viewModel = database;
			// The controls must exist before the listeners below are added, because their
			// callbacks write into those controls.
			InitializeComponents();
			_disposables
				.Add(_viewModel.Listen(x => x.InitialCatalog,
					t => { _databaseComboBox.Text = t.InitialCatalog; }));
			_disposables.Add(_viewModel.Listen(x => x.DatabaseFile,
				t => { _textBoxDatabaseFile.Text = t.DatabaseFile; }));
			_disposables.Add(_viewModel.Listen(x => x.LogicalName,
				t => { _textBoxLogicalName.Text = t.LogicalName; }));
			// Checking either radio button raises OnRadioButtonCheckedChanged, which unchecks the
			// other button and writes UseFileDb back to the view model.
			_disposables.Add(_viewModel.Listen(x => x.UseFileDb, t =>
			{
				if (t.UseFileDb)
				{
					_radioButtonAttachToDatabaseFile.Checked = true;
				}
				else
				{
					_radioButtonSelectDatabase.Checked = true;
				}
			}));
			_disposables.Add(_viewModel.Listen(x => x.DbNamesEnabled, t => UpdateDbNamesEnabled(t.DbNamesEnabled)));
			_disposables.Add(_viewModel.Listen(x => x.DbNames, t => UpdateDbNames(t.DbNames)));
			// Copies the current view-model values into the controls and checks the radio button
			// that matches UseFileDb.
			UpdateUI();
		}

		/// <summary>
		/// Rebuilds the combo list from dbNames, or leaves it empty when dbNames is null. Invoke
		/// runs the work on the combo's UI thread, so this method can be called from any thread.
		/// </summary>
		private void UpdateDbNames(string[] dbNames)
		{
			_databaseComboBox.Invoke(new MethodInvoker(() =>
			{
				// BeginUpdate and EndUpdate suppress repainting while the list is rebuilt, and the
				// finally block keeps them paired even if AddRange throws.
				_databaseComboBox.BeginUpdate();
				try
				{
					_databaseComboBox.Items.Clear();
					if (dbNames != null)
					{
						_databaseComboBox.Items.AddRange(dbNames.Cast<object>().ToArray());
					}
				}
				finally
				{
					_databaseComboBox.EndUpdate();
				}
			}));
		}

		/// <summary>
		/// While the names are unavailable (enabled is false), the combo is disabled and a wait
		/// cursor is shown; enabling restores the default cursor. The work is marshalled through
		/// Invoke, as in UpdateDbNames.
		/// </summary>
		private void UpdateDbNamesEnabled(bool enabled)
		{
			_databaseComboBox.Invoke(new MethodInvoker(() =>
			{
				if (!enabled)
				{
					Cursor = Cursors.WaitCursor;
				}

				_databaseComboBox.Enabled = enabled;

				if (enabled)
				{
					Cursor = Cursors.Default;
				}
			}));
		}

		private void InitializeComponents()
		{
			_isInitialized = false;
			_labelConnectToDatabaseCaption = new ControlGroupHeadingLabel(ServiceProvider);
			_radioButtonSelectDatabase = new RadioButtonEx(ServiceProvider);
			_databaseComboBox = new ComboBoxEx(ServiceProvider)
			{
				AccessibleName = "DataBaseCombobox"
			};
			_radioButtonAttachToDatabaseFile = new RadioButtonEx(ServiceProvider);
			_textBoxDatabaseFile = new TextBoxEx(ServiceProvider)
			{
				AccessibleName = "DatabaseFileTextBox"
			};
			_buttonBrowseDatabaseFile = new ButtonEx(ServiceProvider);
			_labelLogicalName = new LabelEx(ServiceProvider);
			_textBoxLogicalName = new TextBoxEx(ServiceProvider);

			using (var layoutTransaction = new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_labelConnectToDatabaseCaption.Text = DataSourceSmartPanel.ConnectToDatabase;
				_radioButtonSelectDatabase.Text = DataSourceSmartPanel.SelectDatabaseName;
				_radioButtonSelectDatabase.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonSelectDatabase.MinimumSize = new Size(0, 34);
				// The database name reaches the view model on Validated, not on each keystroke.
				_databaseComboBox.Validated += OnDatabaseChanged;
				_databaseControlGroup = new AssociatedControlGroup(_radioButtonSelectDatabase, _databaseComboBox, ServiceProvider)
				{
					Indentions = 1
				};
				_radioButtonAttachToDatabaseFile.Text = DataSourceSmartPanel.AttachToDatabaseFile;
				_radioButtonAttachToDatabaseFile.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonAttachToDatabaseFile.MinimumSize = new Size(0, 34);
				// Both text boxes also commit on Validated, through OnControlValidated.
				_textBoxDatabaseFile.Validated += OnControlValidated;
				_textBoxDatabaseFile.Indentions = 2;
				_buttonBrowseDatabaseFile.Text = DataSourceSmartPanel.Browse;
				_buttonBrowseDatabaseFile.Height = _textBoxDatabaseFile.Height;
				_buttonBrowseDatabaseFile.Click += OnBrowseButtonClick;
				_labelLogicalName.Text = DataSourceSmartPanel.LogicalName;
				_textBoxLogicalName.Validated += OnControlValidated;
				_logicalNameControlGroup = new AssociatedControlGroup(_labelLogicalName, _textBoxLogicalName, ServiceProvider)
				{
					Indentions = 2
				};
				_layout = new Panel
				{
					Margin = Padding.Empty,
					Padding = Padding.Empty,
					Controls =
					{
						_labelConnectToDatabaseCaption,
						_databaseControlGroup,
						_radioButtonAttachToDatabaseFile,
						_textBoxDatabaseFile, _buttonBrowseDatabaseFile,
						_logicalNameControlGroup
					},
				};
				// Every layout pass of the panel runs DoLayout, which positions all children by
				// hand.
				_layout.Layout += (_, __) => DoLayout();

				_layout.PerformLayout();
				Controls.Add(_layout);
			}

			// This is set last, so the PerformLayout call above reaches DoLayout while the flag is
			// still false and DoLayout returns early.
			_isInitialized = true;
		}

		/// <summary>
		/// The two radio buttons sit in different containers, so WinForms does not make them
		/// exclusive on its own. This handler unchecks the other button and records the choice in
		/// UseFileDb. Events for a button that becomes unchecked change nothing.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender.Equals(_radioButtonSelectDatabase))
			{
				if (_radioButtonSelectDatabase.Checked && _radioButtonSelectDatabase.Checked)
				{
					SetDisabledStates(DatabaseConnectOption.DatabaseName);
					_viewModel.UseFileDb = false;
					_radioButtonAttachToDatabaseFile.Checked = false;
				}
			}
			else if (sender.Equals(_radioButtonAttachToDatabaseFile) && _radioButtonAttachToDatabaseFile.Checked)
			{
				if (_radioButtonAttachToDatabaseFile.Checked)
				{
					SetDisabledStates(DatabaseConnectOption.DatabaseFile);
					_viewModel.UseFileDb = true;
					_radioButtonSelectDatabase.Checked = false;
				}
			}
		}

		/// <summary>
		/// Commits the text of either text box to the view model; a sender other than these two
		/// text boxes is ignored.
		/// </summary>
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

		/// <summary>
		/// This only fills the text box; the path reaches the view model when that text box is next
		/// validated.
		/// </summary>
		private void OnBrowseButtonClick(object sender, EventArgs e)
		{
			var openFileDialog = new OpenFileDialog { Multiselect = false, Title = DataSourceSmartPanel.SelectSQLServerDatabaseFile, Filter = DataSourceSmartPanel.MicrosoftSQLServerDatabasesFilterString };
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
				_textBoxDatabaseFile.Text = openFileDialog.FileName;
		}

		private void OnDatabaseChanged(object sender, EventArgs e)
		{
			_viewModel.InitialCatalog = _databaseComboBox.Text;
		}

		private void UpdateUI()
		{
			_databaseComboBox.Text = _viewModel.InitialCatalog;
			_textBoxDatabaseFile.Text = _viewModel.DatabaseFile;
			_textBoxLogicalName.Text = _viewModel.LogicalName;

			if (_viewModel.UseFileDb)
			{
				_radioButtonAttachToDatabaseFile.Checked = true;
			}
			else
			{
				_radioButtonSelectDatabase.Checked = true;
			}
		}

		/// <summary>
		/// Enables the file path, browse button and logical name only for the file option, and the
		/// database combo only for the name option.
		/// </summary>
		private void SetDisabledStates(DatabaseConnectOption option)
		{
			bool isDbFile = option == DatabaseConnectOption.DatabaseFile;
			_textBoxDatabaseFile.Enabled = isDbFile;
			_textBoxLogicalName.Enabled = isDbFile;
			_buttonBrowseDatabaseFile.Enabled = isDbFile;
			_databaseComboBox.Enabled = !isDbFile;
		}

		/// <summary>
		/// The layout is redone only when the panel width no longer matches the client width, for
		/// example after a horizontal resize.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (_layout.Width != ClientSize.Width)
			{
				_layout.PerformLayout();
			}

			base.OnResize(e);
		}

		/// <summary>
		/// Stacks the rows from top to bottom. First comes the caption, then the database group and
		/// the attach radio button side by side in two equal columns. The file text box and browse
		/// button go under the attach button, and the logical-name row spans the full width.
		/// Finally the panel height is set to the bottom of the last row.
		/// </summary>
		private void DoLayout()
		{
			if (!_isInitialized)
			{
				return;
			}

			using (new SuspendLayoutTransaction(_layout, true))
			{
				_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
				const BoundsSpecified bounds = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
				int top = 0;
				int indention = LayoutUtils.GetIndention(ControlRendering, _labelConnectToDatabaseCaption);
				int width = ClientSize.Width;
				_labelConnectToDatabaseCaption.SetBounds(indention, top, width - indention, 0, bounds);

				int gap = LayoutUtils.GetGap(ControlRendering, _labelConnectToDatabaseCaption, _databaseControlGroup);

				top = _labelConnectToDatabaseCaption.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _databaseControlGroup);

				int gutter = LayoutUtils.GetGutter(ControlRendering, _databaseControlGroup,
					_radioButtonAttachToDatabaseFile);
				// Each column gets half the width to the right of the indention, minus half the
				// gutter. For example, a width of 400, indention 10 and gutter 8 give 390 / 2 - 4
				// = 191.
				int columnWidth = (ClientSize.Width - indention) / 2 - gutter / 2;

				_databaseControlGroup.SetBounds(indention, top, columnWidth,
					_databaseControlGroup.GetDesiredSize(Size).Height, bounds | BoundsSpecified.Height);
				_radioButtonAttachToDatabaseFile.SetBounds(_databaseControlGroup.Right + gutter, top, columnWidth, 0, bounds);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonAttachToDatabaseFile, _textBoxDatabaseFile);

				top = _radioButtonAttachToDatabaseFile.Bottom + gap;
				int buttonWidth = GetButtonWidth();

				gutter = LayoutUtils.GetGutter(ControlRendering, _textBoxDatabaseFile, _buttonBrowseDatabaseFile);

				// The text box takes the column width minus the gutter and the button, so the
				// browse button's right edge lines up with the right edge of the column.
				_textBoxDatabaseFile.SetBounds(_radioButtonAttachToDatabaseFile.Left, top + 1,
					columnWidth - (gutter + buttonWidth), 0, bounds); //We add 1 point to compensate tooltip.
				_buttonBrowseDatabaseFile.SetBounds(_textBoxDatabaseFile.Right + gutter, top, buttonWidth, 0, bounds);

				gap = LayoutUtils.GetGap(ControlRendering, _textBoxDatabaseFile, _logicalNameControlGroup);
				top = _textBoxDatabaseFile.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _logicalNameControlGroup);
				_logicalNameControlGroup.SetBounds(indention, top, width - indention,
					_logicalNameControlGroup.GetDesiredSize(Size).Height, bounds | BoundsSpecified.Height);

				top = _logicalNameControlGroup.Bottom;
				// The panel height follows its content, while its width is reset only if it
				// differs from the client width.
				_layout.SetBounds(0, 0, 0, top, BoundsSpecified.Height);
				if (_layout.Width != ClientSize.Width)
				{
					_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
				}
			}
		}

		/// <summary>
		/// Returns the measured width of the caption, wrapped at the client width and rounded by
		/// Convert.ToInt32, plus the button's text padding, so the button fits its text.
		/// </summary>
		private int GetButtonWidth()
		{
			using (var graphics = CreateGraphics())
			{
				var size = graphics.MeasureString(_buttonBrowseDatabaseFile.Text, _buttonBrowseDatabaseFile.Font,
					ClientSize.Width);
				return Convert.ToInt32(size.Width) + ((ButtonInfo)_buttonBrowseDatabaseFile.ControlInfo).ButtonTextPadding;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Ends every view-model subscription before the base class disposes the controls.
				_disposables.ForEach(d => d.Dispose());
				_disposables.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
