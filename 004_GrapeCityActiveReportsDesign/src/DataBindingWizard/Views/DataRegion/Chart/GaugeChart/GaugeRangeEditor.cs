/*
 * Edits one gauge range through three combo boxes: the field, its aggregate and a color. Each time
 * a view model is set, the field and color lists are refilled from the schema fields and the
 * model, and all three are bound two-way. Picking a field rebuilds the aggregate list, because the
 * available aggregations come from the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart.GaugeChart
{
	internal class GaugeRangeEditor : CollectionItemEditor<GaugeRangeViewModel>
	{
		private readonly IEnumerable<ISchemaField> _fields;
		private GaugeRangeViewModel _viewModel;
		#region UI controls

		private ComboBox _aggregateSelector;
		private ComboBox _fieldSelector;
		private ComboBox _colorSelector;

		#endregion

		public GaugeRangeEditor(IEnumerable<ISchemaField> fields, DataWizardUiFactory ui): base(ui)
		{
			_fields = fields;
			InitializeComponent();
		}

		protected override void OnSetViewModel(GaugeRangeViewModel viewModel)
		{
			_viewModel = viewModel;
			BindToModel();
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
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartFieldCaption), (_fieldSelector = DataWizardUiFactory.ComboBox(false, false))},
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartAggregateCaption), (_aggregateSelector = DataWizardUiFactory.ComboBox(false, false))},
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.ChartColorCaption), (_colorSelector = DataWizardUiFactory.ComboBox(false, false))},
					new Control[] {null, DataWizardUiFactory.RowGap()},
				});
			Controls.Add(editors);

			ResumeLayout(true);
		}

		/// <summary>
		/// With no view model, the list is left empty.
		/// </summary>
		private void UpdateAggregations()
		{
			_aggregateSelector.Items.Clear();
			if (_viewModel != null)
			{
				_aggregateSelector.Items.AddRange(
					_viewModel.GetAggregations().Cast<object>().ToArray());
			}
		}

		private void BindToModel()
		{
			_fieldSelector.DisplayMember = nameof(ISchemaField.Name);
			_fieldSelector.Items.Clear();
			if (_viewModel!=null)
			{
				_fieldSelector.Items.AddRange(_fields.ToArray());
			}
			// The first field is selected before the bindings exist, so this selection doesn't
			// write to the model.
			if (_fieldSelector.Items.Count > 0)
				_fieldSelector.SelectedIndex = 0;

			_colorSelector.Items.Clear();
			if (_viewModel!=null)
			{
				_colorSelector.Items.AddRange(_viewModel.GetColorList());
			}

			UpdateAggregations();

			if (_viewModel == null)
				return;

			// Clearing the aggregate items drops the selection, so after a new field is set the
			// list is rebuilt and the model's Aggregate is selected again.
			AddBindings(
				_viewModel.TwoWayBind(_fieldSelector, m => m.Field, (t, field) => { t.Field = field; UpdateAggregations(); _aggregateSelector.SelectedItem = _viewModel.Aggregate; }, new ComboBoxValueAdapter<ISchemaField>(_fieldSelector)),
				_viewModel.TwoWayBind(_aggregateSelector, m => m.Aggregate, (t, v) => t.Aggregate = v, new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),
				_viewModel.TwoWayBind(_colorSelector, m=>m.Color, (t,v)=> t.Color = v, new ComboBoxValueAdapter<string>(_colorSelector)));
		}
	}
}
