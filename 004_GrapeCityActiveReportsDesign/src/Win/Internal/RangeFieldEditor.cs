using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents a view for editing the DvChart series that contains data.
	/// </summary>
	/// <remarks>
	/// The view contains two fields for selecting start and end values for the data list.
	/// </remarks>
	internal partial class RangeFieldEditor : ViewModelHostBase<BarPlotValues>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RangeFieldEditor" /> class.
		/// </summary>
		/// <param name="fields">Fields that can be used in the series editor view.</param>
		/// <param name="controlFactory">Control factory.</param>
		public RangeFieldEditor(IEnumerable<ISchemaField> fields, ControlFactory controlFactory)
			: base(controlFactory)
		{
			// The same field list fills both the start and end selectors, so either end of a range
			// can use any field.
			_fields = fields;
			InitializeComponent();
		}

		private void BindToModel()
		{
			// Reset view rendering to the default state
			_captionSelector.BackColor = ControlFactory.ValidBackgroundColor;

			// Reset view to create it again for a new model
			if (_viewModel == null)
			{
				_captionSelector.Text = null;
			}

			// Update controls and bindings
			_startFieldSelector.DisplayMember = nameof(IDisplayNameable.Name);
			_startFieldSelector.Items.Clear();
			if (_viewModel != null)
			{
				_startFieldSelector.Items.AddRange(_fields.ToArray());
			}

			_endFieldSelector.DisplayMember = nameof(IDisplayNameable.Name);
			_endFieldSelector.Items.Clear();
			if (_viewModel != null)
			{
				_endFieldSelector.Items.AddRange(_fields.ToArray());
			}

			// Without a model both selectors stay empty and no bindings are added, leaving the
			// view blank for the next model.
			if (_viewModel == null)
			{
				return;
			}

			AddBindings(
				_viewModel.TwoWayBind(_startFieldSelector, m => m.StartField, (m, v) => m.StartField = v, new ComboBoxValueAdapter<ISchemaField>(_startFieldSelector)),
				_viewModel.TwoWayBind(_endFieldSelector, m => m.EndField, (m, v) => m.EndField = v, new ComboBoxValueAdapter<ISchemaField>(_endFieldSelector)),
				_viewModel.TwoWayBind(_captionSelector, m => m.Caption, (m, v) => m.Caption = v, new TextBoxAdapter(_captionSelector)),
				_viewModel.Listen(vm => vm.IsValid, vm => SetValidationError(vm.IsValid))
			);
			// The listener reports only later changes, so the current validity is applied here
			// once.
			if (_viewModel != null)
			{
				SetValidationError(_viewModel.IsValid);
			}
		}

		/// <summary>
		/// Editing the caption clears the error mark; only the model sets it invalid again.
		/// </summary>
		private void OnCaptionChanged(object sender, EventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.IsValid = true;
			}
		}

		private void SetValidationError(bool isValid)
		{
			if (isValid)
			{
				_captionSelector.BackColor = ControlFactory.ValidBackgroundColor;
			}
			else
			{
				_captionSelector.BackColor = ControlFactory.InvalidBackgroundColor;
				// Focus goes to the invalid caption so it can be fixed without another click.
				_captionSelector.Focus();
			}
		}
	}
}
