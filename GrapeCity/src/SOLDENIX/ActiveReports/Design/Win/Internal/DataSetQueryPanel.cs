/*
 * Builds a data set query editor: a name field, a pair of radio buttons for text versus stored
 * procedure, a multiline query box, an insert-parameter link and a validate button. When a
 * QueryModel is set, each control is bound to it and the bindings are passed to the base class
 * through AddBindings. Name and query text are bound both ways, name validity recolors the name
 * box, and clicks on the radios, link and button go to the model's commands.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSetQueryPanel : ViewModelControl<QueryModel>
	{
		public DataSetQueryPanel(ControlFactory ui)
			: base(ui)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Stacks the rows vertically: name label and box, the two radios separated by a 12-unit
		/// column, then the query box, then the link and validate button pushed to opposite edges
		/// by a fill column.
		/// </summary>
		private void InitializeComponent()
		{
			base.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			base.Padding = Padding.Empty;
			base.Margin = Padding.Empty;
			this._nameTextBox = ControlFactory.TextBox(false);
			Label nameLabel = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
			TableLayoutPanel nameTable = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.ColumnAuto(),
				ControlFactory.ColumnPercent(100)
			}, new Control[][]
			{
				new Control[] { nameLabel, this._nameTextBox }
			});
			this._commandTypeTextButton = ControlFactory.RadioButton(DataBindingWizardResources.CommandTypeTextCaption, delegate(RadioButton a)
			{
				a.TextAlign = ContentAlignment.MiddleLeft;
			});
			this._commandTypeStoredButton = ControlFactory.RadioButton(DataBindingWizardResources.CommandTypeStoredCaption, delegate(RadioButton a)
			{
				a.TextAlign = ContentAlignment.MiddleLeft;
			});
			TableLayoutPanel commandTypeTable = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.ColumnAuto(),
				ControlFactory.Column(12),
				ControlFactory.ColumnAuto()
			}, new Control[][]
			{
				new Control[] { this._commandTypeTextButton, null, this._commandTypeStoredButton }
			});
			this._queryTextBox = ControlFactory.FocusedTextBox(delegate(TextBox a)
			{
				a.AcceptsReturn = true;
				a.Dock = DockStyle.Fill;
				a.Multiline = true;
				a.WordWrap = true;
				a.Margin = new Padding(0, 0, 1, 0);
			}, true);
			this._validate = ControlFactory.Button(DataBindingWizardResources.ValidateCaption);
			this._linkParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);
			TableLayoutPanel actionsTable = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.ColumnAuto(),
				ControlFactory.ColumnFill(),
				ControlFactory.ColumnAuto()
			}, new Control[][]
			{
				new Control[] { this._linkParameter, null, this._validate }
			});
			actionsTable.Margin = new Padding(0, 5, 0, 25);
			base.Controls.Add(ControlFactory.VStack(new Control[]
			{
				nameTable,
				ControlFactory.RowGap(),
				commandTypeTable,
				ControlFactory.RowGap(),
				this._queryTextBox,
				actionsTable
			}));
			this._queryTextBox.Focus();
			base.ResumeLayout(true);
		}

		/// <summary>
		/// A null model resets the controls to an empty name, valid background, empty query and the
		/// text command type.
		/// </summary>
		protected override void OnSetViewModel(QueryModel viewModel)
		{
			if (viewModel != null)
			{
				// Clicking a radio only runs its command; the checked states are then rewritten
				// from IsTextType. The link's command receives a delegate that reads the query
				// box's SelectionStart.
				base.AddBindings(new IDisposable[]
				{
					viewModel.TwoWayBind(this._nameTextBox, (QueryModel m) => m.DataSetName, delegate(QueryModel m, string val)
					{
						m.DataSetName = val;
					}),
					viewModel.Bind((QueryModel m) => m.IsDataSetNameValid, this._nameTextBox, delegate(TextBox textBox, bool valid)
					{
						textBox.BackColor = (valid ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor);
					}),
					viewModel.TwoWayBind(this._queryTextBox, (QueryModel m) => m.Query, delegate(QueryModel m, string val)
					{
						m.Query = val;
					}),
					this.Bind(viewModel, (QueryModel m) => m.IsTextType, delegate(DataSetQueryPanel v, bool val)
					{
						// Both buttons follow IsTextType, so exactly one of them is checked.
						this._commandTypeTextButton.Checked = viewModel.IsTextType;
						this._commandTypeStoredButton.Checked = !this._commandTypeTextButton.Checked;
					}),
					this._commandTypeTextButton.Bind(viewModel.SetTextTypeCommand),
					this._commandTypeStoredButton.Bind(viewModel.SetStoredProcTypeCommand),
					this._validate.Bind(viewModel.ValidateCommand),
					this._linkParameter.Bind(viewModel.LinkParameterCommand, () => this._queryTextBox.SelectionStart)
				});
				return;
			}
			this._nameTextBox.Text = string.Empty;
			this._nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
			this._queryTextBox.Text = string.Empty;
			this._commandTypeTextButton.Checked = true;
			this._commandTypeStoredButton.Checked = false;
		}

		/// <summary>
		/// Focus that lands on the panel is passed on to the query box.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this._queryTextBox.Focus();
		}

		private TextBox _nameTextBox;

		private TextBox _queryTextBox;

		private RadioButton _commandTypeTextButton;

		private RadioButton _commandTypeStoredButton;

		private Button _validate;

		private LinkLabel _linkParameter;
	}
}
