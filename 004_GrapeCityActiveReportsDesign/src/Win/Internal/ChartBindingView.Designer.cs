using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class ChartBindingView : ViewModelHostBase<ChartBindingModel>
	{
		public ChartBindingView(IEnumerable<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> fields, ControlFactory editors) : base(editors)
		{
			_fields = fields;
			InitializeComponent();
		}

		protected override void OnSetViewModel(ChartBindingModel value)
		{
			_viewModel = value;
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			var panel = ControlFactory.TableLayoutEditors(new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
				new Control[][]
				{
					new Control[] { ControlFactory.Label(DataBindingWizardResources.ChartFieldCaption), _fieldSelector = ControlFactory.ComboBox(false, false) },
					new Control[] { ControlFactory.Label(DataBindingWizardResources.ChartAggregateCaption), _aggregateSelector = ControlFactory.ComboBox(false, false) },
					new Control[] { ControlFactory.Label(DataBindingWizardResources.ChartColorCaption), _colorSelector = ControlFactory.ComboBox(false, false) },
					new Control[] { null, ControlFactory.RowGap(0) },
				});
			Controls.Add(panel);
			ResumeLayout(true);
		}

		private void UpdateAggregations()
		{
			_aggregateSelector.Items.Clear();
			if (_viewModel != null)
			{
				_aggregateSelector.Items.AddRange(_viewModel.GetAggregations().Cast<object>().ToArray());
			}
		}

		private void BindToModel()
		{
			_fieldSelector.DisplayMember = nameof(DdrDesigner.Services.Infrastructure.ReportData.ISchemaField.Name);
			_fieldSelector.Items.Clear();
			if (_viewModel != null)
			{
				_fieldSelector.Items.AddRange(_fields.ToArray());
			}
			if (_fieldSelector.Items.Count > 0)
			{
				_fieldSelector.SelectedIndex = 0;
			}

			_colorSelector.Items.Clear();
			if (_viewModel != null)
			{
				_colorSelector.Items.AddRange(_viewModel.GetColorList());
			}

			UpdateAggregations();
			if (_viewModel == null)
			{
				return;
			}
			AddBindings(new IDisposable[]
				{
				_viewModel.TwoWayBind(_fieldSelector, m => m.Field, (m, v) =>
					{
						m.Field = v;
						UpdateAggregations();
						_aggregateSelector.SelectedItem = _viewModel.Aggregate;
					}, (ControlAdapter<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>)new ComboBoxValueAdapter<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(_fieldSelector)),
				_viewModel.TwoWayBind(_aggregateSelector, m => m.Aggregate, (m, v) =>
					{
						m.Aggregate = v;
					}, (ControlAdapter<AggregateType>)new ComboBoxValueAdapter<AggregateType>(_aggregateSelector)),
				_viewModel.TwoWayBind(_colorSelector, m => m.Color, (m, v) =>
					{
						m.Color = v;
					}, (ControlAdapter<string>)new ComboBoxValueAdapter<string>(_colorSelector))
				});
		}
	}
}
