/*
 * Builds the editor panel for a SQL data set, with a name field, a choice between text and stored
 * procedure, a multiline query box, an insert-parameter link and a validate button, stacked
 * vertically. The constructor creates the controls once. OnSetViewModel then binds them to the
 * assigned view model, or resets them to defaults when it is null. For SQLite providers, the
 * command-type row and the gap above it are taken out of the layout.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SqlDatasetPanel : ViewModelHostBase<SqlDataSetItem>
	{
		private TextBox _nameTextBox;
		private RadioButton _commandTypeTextButton;
		private RadioButton _commandTypeStoredButton;
		private TextBox _queryTextBox;
		private LinkLabel _linkParameter;
		private Button _validate;

		private TableLayoutPanel _layout;
		private TableLayoutPanel _commandTypePanel;
		/// <summary>
		/// Kept in a field, like the command-type panel, so that OnSetViewModel can remove the gap
		/// together with that row.
		/// </summary>
		private ColumnSeparator _commandTyperRowGap;

		public SqlDatasetPanel(ControlFactory controlFactory) : base(controlFactory)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96, 96);
			Padding = Padding.Empty;
			Margin = Padding.Empty;

			_nameTextBox = ControlFactory.TextBox("SqlDatasetName", false);
			var dataSetNameLabel = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
			var dataSetNamePanel = ControlFactory.TableLayoutEditors(
				new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100), },
				new Control[]
				{
					dataSetNameLabel, _nameTextBox,
				});

			_commandTypeTextButton = ControlFactory.RadioButton(
				DataBindingWizardResources.CommandTypeTextCaption,
				(t) => { t.TextAlign = ContentAlignment.MiddleLeft; });
			_commandTypeStoredButton = ControlFactory.RadioButton(
				DataBindingWizardResources.CommandTypeStoredCaption,
				(t) => { t.TextAlign = ContentAlignment.MiddleLeft; });
			_commandTypePanel = ControlFactory.TableLayoutEditors(
				new[] { ControlFactory.ColumnAuto(), ControlFactory.Column(12), ControlFactory.ColumnAuto() },
				new Control[]
				{
					_commandTypeTextButton, null, _commandTypeStoredButton,
				});

			_queryTextBox = ControlFactory.FocusedTextBox("SqlDatasetQuery", (t) =>
			{
				t.AcceptsReturn = true;
				t.Dock = DockStyle.Fill;
				t.Multiline = true;
				t.WordWrap = true;
				t.Margin = new Padding(0,0,1,0);
			},
			true);

			_validate = ControlFactory.Button(DataBindingWizardResources.ValidateCaption);

			_linkParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);
			var insertParameterPanel = ControlFactory.TableLayoutEditors(
				new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill(), ControlFactory.ColumnAuto() },
				new Control[]
				{
					_linkParameter, null, _validate,
				});
			insertParameterPanel.Margin = new Padding(0, 5, 0, 25);

			_commandTyperRowGap = ControlFactory.RowGap(HeightGaps.Default);
			_layout = ControlFactory.VStack(
				dataSetNamePanel,
				_commandTyperRowGap,
				_commandTypePanel,
				ControlFactory.RowGap(HeightGaps.Default),
				_queryTextBox,
				insertParameterPanel);

			Controls.Add(_layout);
			_queryTextBox.Focus();

			ResumeLayout(true);
		}

		protected override void OnSetViewModel(SqlDataSetItem viewModel)
		{
			if (viewModel != null)
			{
				// SQLite data sets drop the command-type row and its gap, and the Contains checks
				// let a later SQLite view model find them already gone.
				if (viewModel.IsSQLiteProvider)
				{
					if (_layout.Controls.Contains(_commandTyperRowGap))
					{
						_layout.Controls.Remove(_commandTyperRowGap);
					}

					if (_layout.Controls.Contains(_commandTypePanel))
					{
						_layout.Controls.Remove(_commandTypePanel);
					}
				}
				// The insert-parameter link command is handed a function that returns the query
				// box's caret position.
				AddBindings(
					viewModel.TwoWayBind(_nameTextBox, m => m.DataSetName, (m, value) => m.DataSetName = value),
					viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox,
						(o, b) => o.BackColor = b ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor),
					viewModel.TwoWayBind(_queryTextBox, m => m.Query, (m, value) => m.Query = value),
					this.Bind(viewModel, m => m.IsTextType,
						(v, b) =>
						{
							// Both radio buttons follow IsTextType, with the stored button always
							// the opposite: IsTextType false leaves text unchecked and stored
							// checked.
							v._commandTypeTextButton.Checked = viewModel.IsTextType;
							v._commandTypeStoredButton.Checked = !v._commandTypeTextButton.Checked;
						}),
					_commandTypeTextButton.Bind(viewModel.SetTextTypeCommand),
					_commandTypeStoredButton.Bind(viewModel.SetStoredProcTypeCommand),
					_validate.Bind((IDelegateCommand)viewModel.ValidateCommand),
					_linkParameter.Bind(viewModel.LinkParameterCommand, () => _queryTextBox.SelectionStart)
					);
			}
			else
			{
				// With no view model, the editors return to their defaults: empty texts, the valid
				// background colour and the text command type.
				_nameTextBox.Text = string.Empty;
				_nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
				_queryTextBox.Text = string.Empty;
				_commandTypeTextButton.Checked = true;
				_commandTypeStoredButton.Checked = false;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_queryTextBox.Focus();
		}
	}
}
