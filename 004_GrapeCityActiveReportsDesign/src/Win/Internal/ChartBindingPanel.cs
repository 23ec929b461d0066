/*
 * Edits one gauge range through three combo boxes for its field, aggregate and color, using
 * two-way bindings. The field list comes from the constructor and is reused for every view model;
 * the aggregate and color lists come from the current view model. Setting a view model fills the
 * lists and binds them. Changing the field rebuilds the aggregate list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents the user interface for GaugeChart.values.range
	/// </summary>
	internal class ChartBindingPanel : ViewModelEditorBase<GaugeRangeValue>
	{
		/// <summary>
		/// Fixed at construction and offered for every range this panel edits.
		/// </summary>
		private readonly IEnumerable<ISchemaField> _fields;
		private GaugeRangeValue _viewModel;
		private ComboBox _aggregateSelector;
		private ComboBox _fieldSelector;
		private ComboBox _colorSelector;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartBindingPanel"/> class.
		/// </summary>
		/// <param name="fields">The fields.</param>
		/// <param name="ui">The UI.</param>
		public ChartBindingPanel(IEnumerable<ISchemaField> fields, DesignControlFactory ui)
			: base(ui)
		{
			_fields = fields;
			InitializeComponent();
		}

		/// <inheritdoc />
		protected override void OnSetViewModel(GaugeRangeValue viewModel)
		{
			_viewModel = viewModel;
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			// Set control properties
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new(96F, 96F);
			var mainLayout = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
				new[]
				{
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartFieldCaption), _fieldSelector = DesignControlFactory.ComboBox(false, false) },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartAggregateCaption), _aggregateSelector = DesignControlFactory.ComboBox(false, false) },
					new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ChartColorCaption), _colorSelector = DesignControlFactory.ComboBox(false, false) },
					new Control[] { null, DesignControlFactory.RowGap(0) }
				});
			Controls.Add(mainLayout);
			ResumeLayout(true);
		}

		private void UpdateAggregations()
		{
			// Clearing also drops the current selection, so callers reselect the aggregate
			// afterwards.
			_aggregateSelector.Items.Clear();
			if (_viewModel is not null)
			{
				_aggregateSelector.Items.AddRange(_viewModel.GetAggregations().Cast<object>().ToArray());
			}
		}

		/// <summary>
		/// With a null view model, all three lists end up empty and no bindings are added.
		/// Otherwise the first field is preselected when at least one field exists.
		/// </summary>
		private void BindToModel()
		{
			_fieldSelector.DisplayMember = nameof(ISchemaField.Name);
			_fieldSelector.Items.Clear();
			if (_viewModel is not null)
			{
				_fieldSelector.Items.AddRange(_fields.ToArray());
			}

			if (_fieldSelector.Items.Count > 0)
			{
				_fieldSelector.SelectedIndex = 0;
			}

			_colorSelector.Items.Clear();
			if (_viewModel is not null)
			{
				_colorSelector.Items.AddRange(_viewModel.GetColorList());
			}

			UpdateAggregations();

			if (_viewModel is null)
			{
				return;
			}

			// The field setter writes the field, rebuilds the aggregate list, then reselects the
			// model's aggregate. Without that reselect, the combo box would show no aggregate
			// after every field change.
			AddBindings(
				_viewModel.TwoWayBind(_fieldSelector, m => m.Field, (t, field) =>
				{
					t.Field = field;
					UpdateAggregations();
					_aggregateSelector.SelectedItem = _viewModel.Aggregate;
				}, new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)),
				_viewModel.TwoWayBind(_aggregateSelector, m => m.Aggregate, (t, v) => { t.Aggregate = v; },
					new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),
				_viewModel.TwoWayBind(_colorSelector, m => m.Color, (t, v) => { t.Color = v; }, new ComboBoxValueAdapter<string>(_colorSelector)));
		}
	}
}
