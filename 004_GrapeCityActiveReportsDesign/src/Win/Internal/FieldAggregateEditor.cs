/*
 * Edits one aggregated chart series, where the user picks a schema field, an aggregation function
 * and a caption. BindToModel clears the controls and fills the field list from the supplied
 * fields. It then rebuilds the aggregation list and, when a model is present, attaches two-way
 * bindings for all three controls. Changing the field refreshes the aggregations and the caption's
 * read-only state. A validity listener colors the caption box, and editing the caption marks the
 * model valid again.
 */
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
	/// Represents a view for editing the DvChart series that use aggregation functions.
	/// </summary>
	internal partial class FieldAggregateEditor : ViewModelHostBase<FieldAggregateViewModel>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FieldAggregateEditor" /> class.
		/// </summary>
		/// <param name="fields">Fields that can be used in the aggregated series editor view.</param>
		/// <param name="controlFactory">Control factory.</param>
		public FieldAggregateEditor(IEnumerable<ISchemaField> fields, ControlFactory controlFactory)
			: base(controlFactory)
		{
			// The field set is kept and enumerated again by every BindToModel call.
			_fields = fields;
			InitializeComponent();
		}

		private void UpdateLayout()
		{
			if (_aggregateSelector != null)
			{
				_aggregateSelector.Enabled = _viewModel.AllowedAggregation;
			}
		}

		/// <summary>
		/// The list is cleared first, so with no model it stays empty.
		/// </summary>
		private void UpdateAggregations()
		{
			_aggregateSelector.Items.Clear();
			if (_viewModel != null)
			{
				_aggregateSelector.Items.AddRange(_viewModel.GetAggregations().Cast<object>().ToArray());
			}
		}

		private void UpdateCaptionReadOnlyState()
		{
			_captionSelector.ReadOnly = _viewModel.IsReadOnlyCaption;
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
			_fieldSelector.DisplayMember = nameof(IDisplayNameable.Name);
			_fieldSelector.Items.Clear();
			if (_viewModel != null)
			{
				_fieldSelector.Items.AddRange(_fields.ToArray());
			}

			// With a model and at least one field, the first field is preselected before the
			// bindings are attached; with no model the list is empty and nothing is selected.
			if (_fieldSelector.Items.Count > 0)
			{
				_fieldSelector.SelectedIndex = 0;
			}

			// Update aggregation functions
			UpdateAggregations();

			// Without a model the controls stay cleared and no bindings are added, so UpdateLayout
			// and the bindings below can rely on a non-null model.
			if (_viewModel == null)
			{
				return;
			}

			UpdateLayout();
			UpdateCaptionReadOnlyState();
			AddBindings(
				_viewModel.TwoWayBind(
					_fieldSelector,
					m => m.Field,
					(m, v) =>
					{
						m.Field = v;

						// A new field can change the allowed aggregations, so the list is rebuilt.
						// Clearing it drops the old selection, so the model's aggregate is
						// selected again afterwards.
						UpdateAggregations();
						UpdateCaptionReadOnlyState();
						_aggregateSelector.SelectedItem = _viewModel.Aggregate;
					},
					new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)
				),
				_viewModel.TwoWayBind(
					_aggregateSelector,
					m => m.Aggregate,
					(m, v) => m.Aggregate = v,
					new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)
				),
				_viewModel.TwoWayBind(
					_captionSelector,
					m => m.Caption,
					(m, v) => m.Caption = v,
					new TextBoxAdapter(_captionSelector)
				),
				_viewModel.Listen(vm => vm.IsValid, vm => SetValidationError(vm.IsValid))
			);
			if (_viewModel != null)
			{
				SetValidationError(_viewModel.IsValid);
			}
		}

		/// <summary>
		/// Any caption edit clears the invalid flag, and the IsValid listener then restores the
		/// valid background.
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
				// The caption box takes focus so the user can correct the invalid value at once.
				_captionSelector.Focus();
			}
		}
	}
}
