/*
 * Edits one chart value made of a start field, an end field and a caption. Each time a view model
 * is set, the two field combo boxes are refilled from the schema fields and bound two-way to the
 * model. The caption box is bound the same way, and its background shows the model's IsValid flag.
 * Typing in the caption or leaving it clears an error by setting IsValid back to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart
{
	internal class ChartStartEndValueEditor : CollectionItemEditor<ChartStartEndValueViewModel>
	{
		private readonly IEnumerable<ISchemaField> _fields;
		private ChartStartEndValueViewModel _viewModel;

		#region UI controls

		private TextBox _captionSelector;
		private ComboBox _startFieldSelector;
		private ComboBox _endFieldSelector;

		#endregion

		public ChartStartEndValueEditor(IEnumerable<ISchemaField> fields, DataWizardUiFactory ui): base(ui)
		{
			_fields = fields;
			InitializeComponent();
		}

		protected override void OnSetViewModel(ChartStartEndValueViewModel viewModel)
		{
			// The caption handlers are detached so text written while rebinding doesn't set
			// IsValid to true. The finally block reattaches them even if binding throws.
			_captionSelector.Leave -= OnCaptionChanged;
			_captionSelector.TextChanged -= OnCaptionChanged;
			try
			{
				_viewModel = viewModel;
				BindToModel();
			}
			finally
			{
				_captionSelector.Leave += OnCaptionChanged;
				_captionSelector.TextChanged += OnCaptionChanged;
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			Margin = Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			var editors = DataWizardUiFactory.TableLayoutEditors(new[]
			{
				DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100)
			},
			new[]
				{
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartStartFieldCaption), (_startFieldSelector = DataWizardUiFactory.ComboBox(false, false))},
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartEndFieldCaption), (_endFieldSelector = DataWizardUiFactory.ComboBox(false, false))},
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartCaptionCaption), (_captionSelector = DataWizardUiFactory.TextBox(false))},
					new Control[] {null, DataWizardUiFactory.RowGap()},
				});
			Controls.Add(editors);

			ResumeLayout(true);

			_captionSelector.Leave += OnCaptionChanged;
			_captionSelector.TextChanged += OnCaptionChanged;
		}

		private void BindToModel()
		{
			// The background is reset before anything else. With a null view model the caption is
			// cleared, both combo boxes are emptied, and the method returns before any binding is
			// made.
			_captionSelector.BackColor = DataWizardUiFactory.ValidBackgroundColor;
			if (_viewModel == null)
			{
				_captionSelector.Text = null;
			}

			_startFieldSelector.DisplayMember = nameof(ISchemaField.Name);
			_startFieldSelector.Items.Clear();
			if (_viewModel!=null)
			{
				_startFieldSelector.Items.AddRange(_fields.ToArray());
			}

			_endFieldSelector.DisplayMember = nameof(ISchemaField.Name);
			_endFieldSelector.Items.Clear();
			if (_viewModel!=null)
			{
				_endFieldSelector.Items.AddRange(_fields.ToArray());
			}

			if (_viewModel == null)
				return;

			AddBindings(
				_viewModel.TwoWayBind(_startFieldSelector, m => m.StartField, (t, field) => t.StartField = field, new ComboBoxValueAdapter<ISchemaField>(_startFieldSelector)),
				_viewModel.TwoWayBind(_endFieldSelector, m => m.EndField, (t, v) => t.EndField = v, new ComboBoxValueAdapter<ISchemaField>(_endFieldSelector)),
				_viewModel.TwoWayBind(_captionSelector, m=>m.Caption, (t,text)=> t.Caption = text, new TextBoxAdapter(_captionSelector)),
				_viewModel.Listen(vm => vm.IsValid,
					vm =>
					{
						SetValidationError(vm.IsValid);
					}));
			// The current validity is applied at once, so the caption color is correct straight
			// after binding.
			IValidatable validatable = _viewModel;
			if (validatable != null)
				SetValidationError(validatable.IsValid);

		}

		/// <summary>
		/// Setting IsValid to true reaches SetValidationError through the IsValid listener and
		/// restores the normal background.
		/// </summary>
		private void OnCaptionChanged(object sender, EventArgs eventArgs)
		{
			IValidatable validatable = _viewModel;
			if (validatable != null)
				validatable.IsValid = true;
		}

		private void SetValidationError(bool isValid)
		{
			if (isValid)
			{
				_captionSelector.BackColor = DataWizardUiFactory.ValidBackgroundColor;
			}
			else
			{
				_captionSelector.BackColor = DataWizardUiFactory.InvalidBackgroundColor;
				// An invalid caption also takes focus, so the user is moved to the field that
				// needs fixing.
				_captionSelector.Focus();
			}
		}
	}
}
