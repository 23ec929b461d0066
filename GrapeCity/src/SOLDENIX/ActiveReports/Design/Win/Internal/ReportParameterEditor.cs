/*
 * Edits one report parameter's name, data type, testing value and input source.
 * InitializeComponent builds a two-column label and editor table once. OnSetViewModel then binds
 * the editors two-way to the given model, or blanks them when the model is null. The data type
 * list holds the enum's names, and the input source list holds caption and value pairs.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TextBox = global::System.Windows.Forms.TextBox;
	internal class ReportParameterEditor : ViewModelControl<ParameterViewModel2>
	{
		private TextBox _nameTextBox;
		private ComboBox _dataTypeComboBox;
		private TextBox _testValueTextBox;
		private ComboBox _inputSourceComboBox;

		public ReportParameterEditor(ControlFactory service) : base(service)
		{
			InitializeComponent();
		}

		/// <summary>
		/// DPI autoscaling from a 96-dpi base lets the table scale with the screen setting.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			_dataTypeComboBox = ControlFactory.ComboBox();
			_dataTypeComboBox.DisplayMember = "DataType";
			_dataTypeComboBox.Items.AddRange((object[])Enum.GetNames(typeof(ReportParameterDataType)));

			_inputSourceComboBox = ControlFactory.ComboBox();
			_inputSourceComboBox.DisplayMember = "Caption";
			_inputSourceComboBox.ValueMember = "InputSource";
			_inputSourceComboBox.Items.AddRange(new object[]
			{
				new { Caption = DataBindingWizardResources.InputSourceProgrammatic, InputSource = InputSource.Programmatic },
				new { Caption = DataBindingWizardResources.InputSourceInteractive, InputSource = InputSource.Interactive },
			});
			var editors = ControlFactory.TableLayoutEditors(new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) }, new[] {
				new Control[] { ControlFactory.Label(DataBindingWizardResources.NameCaption), _nameTextBox = ControlFactory.FocusedTextBox()},
				System.Array.Empty<Control>(),
				new Control[] { ControlFactory.Label(DataBindingWizardResources.TypeCaption), _dataTypeComboBox},
				System.Array.Empty<Control>(),
				new Control[] { ControlFactory.Label(DataBindingWizardResources.TestingValueCaption), _testValueTextBox=ControlFactory.TextBox()},
				System.Array.Empty<Control>(),
				new Control[] { ControlFactory.Label(DataBindingWizardResources.InputSourceCaption), _inputSourceComboBox},
				new Control[] { null, ControlFactory.RowGap()}
			});

			editors.Dock = DockStyle.Fill;
			Controls.Add(editors);
			ResumeLayout(true);
		}

		/// <summary>
		/// Bindings are added only for a non-null model. The name box background follows
		/// IsNameValid.
		/// </summary>
		protected override void OnSetViewModel(ParameterViewModel2 viewModel)
		{
			if (viewModel != null)
			{
				// Each TwoWayBind gets a getter and a setter for one model property. The combo
				// boxes go through ComboBoxAdapter because their items are enum names or anonymous
				// caption objects, not plain text.
				AddBindings(new[]
				{
					viewModel.TwoWayBind(_nameTextBox, m => m.Name, (m, val) => m.Name = val),
					viewModel.Bind(m=>m.IsNameValid, _nameTextBox,(c,b)=>c.BackColor = b ? ControlFactory.ValidBackgroundColor:ControlFactory.InvalidBackgroundColor),
					viewModel.TwoWayBind(_dataTypeComboBox, m => m.DataType, (m, val) => m.DataType = val, new ComboBoxAdapter<ReportParameterDataType>(_dataTypeComboBox)),
					viewModel.TwoWayBind(_testValueTextBox, m => m.TestingValue, (m, val) => m.TestingValue = val),
					viewModel.TwoWayBind(_inputSourceComboBox, m => m.InputSource, (m, val) => m.InputSource = val, new ComboBoxAdapter<InputSource>(_inputSourceComboBox))
					});
			}
			else
			{
				// With no model the editors are blanked and the name colour is reset, so no stale
				// invalid highlight remains.
				_nameTextBox.Text = string.Empty;
				_nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
				_dataTypeComboBox.SelectedItem = null;
				_testValueTextBox.Text = string.Empty;
				_inputSourceComboBox.SelectedItem = null;
			}
		}
	}
}
