/*
 * Drives a chart-creation wizard and defines the option structs handed to the new-report dialog.
 * ChartWizard starts at a query step built from the available data set fields. On each Next,
 * BeforeNextAsync lets the wizard manager validate, then writes the current step's choices into
 * the ChartDataRegion model. After that, TryGetNextStep picks the following step from the current
 * step's type and the saved plot type. The path runs from query to values, then to gauge ranges or
 * data groupings where the plot type allows, and ends at report colors, which has no successor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using WizardSteps = GrapeCity.ActiveReports.Design.Win.Internal.WizardManager.WizardSteps;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartWizard : WizardViewModelBase
	{
		private readonly WizardViewModelManager _wizardManager;
		private readonly WizardServices _services;
		
		/// <summary>
		/// Exposes the chart model through the base contract's Model member.
		/// </summary>
		DataRegionModel WizardViewModelBase.Model => Model;

		public WizardManager.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

		public ChartDataRegion Model { get; }
		public ChartWizard(WizardServices services, ReportItemWizardSettings settings)
		{
			_services = services;
			_wizardManager = _services.WizardManager;

			Model = new ChartDataRegion();
			FirstStep = GetFirstStep(settings.DataSetFields);
		}

		public string GetFormTitle() => DataBindingWizardResources.ChartWizardTitle;

		/// <summary>
		/// Going back needs no bookkeeping, because results are only written on Next, and a later
		/// Next over the same step overwrites them.
		/// </summary>
		public void BeforeGoBack(WizardManager.IWizardStep<INotifyPropertyChanged> step, WizardManager.IWizardStep<INotifyPropertyChanged> currentStep) { }

		/// <summary>
		/// Returns false without saving when the manager rejects the step. Otherwise it saves, and
		/// SaveStepResult always reports success.
		/// </summary>
		public async Task<bool> BeforeNextAsync()
		{
			if (await _wizardManager.BeforeNextAsync())
			{
				return SaveStepResult();
			}

			return false;
		}

		/// <summary>
		/// Must be called after BeforeNextAsync, because the query branch reads Model.PlotType,
		/// which is only set when the query step's result is saved. Gauge ranges and data groupings
		/// both lead to report colors. Any other current step, including report colors itself,
		/// yields null and false, which ends the sequence.
		/// </summary>
		public bool TryGetNextStep(out WizardManager.IWizardStep<INotifyPropertyChanged>? nextStep)
		{
			WizardManager.IWizardStep<INotifyPropertyChanged>? step;
			switch (_wizardManager.CurrentStep)
			{
				case WizardSteps.ChartQuery query:
					step = CreateChartValuesStep(query);
					break;
				case WizardSteps.ChartValues<ChartValueList<ChartValueViewModel>> simpleValueStep:
					step = GetChartSimpleValueStep(simpleValueStep);
					break;
				case WizardSteps.ChartValues<ChartValueList<FieldRangeViewModel>> startEndValues:
					step = GetChartStartEndValueStep(startEndValues);
					break;
				case WizardSteps.GaugeRanges:
					step = GetReportColorsStep(_services.ReportColorsProvider);
					break;
				case WizardSteps.ChartDataGroupings:
					step = GetReportColorsStep(_services.ReportColorsProvider);
					break;
				default:
					step = null;
					break;
			}

			nextStep = step;
			return nextStep != null;
		}

		/// <summary>
		/// Gauge plots go to the ranges step. Plot types that support data groupings go to the
		/// groupings step with all and selected fields, and the rest skip straight to colors. This
		/// is the same decision as GetChartSimpleValueStep, applied to the start/end value list.
		/// </summary>
		private WizardManager.IWizardStep<INotifyPropertyChanged> GetChartStartEndValueStep(WizardSteps.ChartValues<ChartValueList<FieldRangeViewModel>> startEndValuesStep)
		{
			if (Model.PlotType == DvChartTemplateType.Gauge)
			{
				return new WizardSteps.GaugeRanges(new GaugeRangesModel(startEndValuesStep.ViewModel.GetAllFields()));

			}
			if (ChartDataViewModel.IsAvailable(Model.PlotType))
			{
				return new WizardSteps.ChartDataGroupings(new ChartDataViewModel(startEndValuesStep.ViewModel.GetAllFields(), Model.PlotType, startEndValuesStep.ViewModel.GetSelectedFields()));
			}
			return GetReportColorsStep(_services.ReportColorsProvider);
		}

		/// <summary>
		/// Mirrors the start/end variant for the single-value list.
		/// </summary>
		private WizardManager.IWizardStep<INotifyPropertyChanged> GetChartSimpleValueStep(WizardSteps.ChartValues<ChartValueList<ChartValueViewModel>> simpleValuesStep)
		{
			if (Model.PlotType == DvChartTemplateType.Gauge)
			{
				return new WizardSteps.GaugeRanges(new GaugeRangesModel(simpleValuesStep.ViewModel.GetAllFields()));
			}
			if (ChartDataViewModel.IsAvailable(Model.PlotType))
			{
				return new WizardSteps.ChartDataGroupings(new ChartDataViewModel(simpleValuesStep.ViewModel.GetAllFields(), Model.PlotType, simpleValuesStep.ViewModel.GetSelectedFields()));
			}
			return GetReportColorsStep(_services.ReportColorsProvider);
		}

		/// <summary>
		/// Copies the current step's view-model choices into the chart model, and steps not listed
		/// leave the model unchanged. A missing plot type is stored as the enum's default value.
		/// </summary>
		private bool SaveStepResult()
		{
			switch (_wizardManager.CurrentStep)
			{
				case WizardSteps.ChartQuery query:
					Model.DataSetName = query.ViewModel.SelectedQuery.DataSetName;
					Model.PlotType = query.ViewModel.SelectedPlotType.GetValueOrDefault();
					break;
				case WizardSteps.GaugeRanges gauges:
					Model.ChartRangesSettings = new GaugeSettings
					{
						Ranges = gauges.ViewModel.CreateRangesSettings()
					};
					break;
				case WizardSteps.ChartValues<ChartValueList<FieldRangeViewModel>> startEndStep:
					Model.ValuesSettings = new ValueSettings
					{
						Values = startEndStep.ViewModel.CreateValueSettings()
					};
					break;
				case WizardSteps.ChartValues<ChartValueList<ChartValueViewModel>> simpleValuesStep:
					Model.ValuesSettings = new ValueSettings
					{
						Values = simpleValuesStep.ViewModel.CreateValueSettings()
					};
					break;
				case WizardSteps.ChartDataGroupings chartDataGroupings:
					// When the grouping view model reports categories or series as unavailable,
					// they are set to null rather than left at any earlier value.
					Model.CategoriesSettings = chartDataGroupings.ViewModel.IsCategoriesAvailable ? chartDataGroupings.ViewModel.CategoriesViewModel.CreateCategoriesSettings() : null;
					Model.SeriesSettings = chartDataGroupings.ViewModel.IsSeriesAvailable ? chartDataGroupings.ViewModel.SeriesViewModel.CreateSeriesSettings() : null;
					break;
				case WizardSteps.ReportColors reportColors:
					Model.StylesRootNode = reportColors.ViewModel.GetStyleRootNode();
					break;
			}

			return true;
		}

		static WizardSteps.ChartQuery GetFirstStep(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields) =>
			new WizardSteps.ChartQuery(new ChartDataModel(dataSetFields));

		/// <summary>
		/// Candle stick, bubble and box plot charts take ranged fields, so they get the
		/// FieldRangeViewModel list, while every other plot type gets the single-value list. The
		/// selected plot type must be non-null here, because its Value is read directly.
		/// </summary>
		private WizardManager.IWizardStep<INotifyPropertyChanged> CreateChartValuesStep(WizardSteps.ChartQuery step)
		{
			switch (Model.PlotType)
			{
				case DvChartTemplateType.CandleStick:
				case DvChartTemplateType.Bubble:
				case DvChartTemplateType.BoxPlot:
					return new WizardSteps.ChartValues<ChartValueList<FieldRangeViewModel>>(ViewModelFactory.Create<ChartValueList<FieldRangeViewModel>>(step.ViewModel.SelectedFields, step.ViewModel.SelectedPlotType!.Value), Model.PlotType);
				default:
					return new WizardSteps.ChartValues<ChartValueList<ChartValueViewModel>>(ViewModelFactory.Create<ChartValueList<ChartValueViewModel>>(step.ViewModel.SelectedFields, step.ViewModel.SelectedPlotType!.Value), Model.PlotType);
			}
		}

		/// <summary>
		/// Builds the colors step by configuring a chart style preview against the current model
		/// and the designer host from the service provider. The as-cast leaves the host null if
		/// that service is absent or of another type.
		/// </summary>
		private WizardSteps.ReportColors GetReportColorsStep(CatalogBase reportColorsProvider)
		{
			var strategy = new StylePreviewViewModel(
				reportColorsProvider,
				ReportItemType.Chart,
				null);

			var renderingService = new ChartSetupOptions(
				_services.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost,
				Model,
				null
			);

			strategy.ConfigureRenderer(renderingService, true);

			var reportColors = new WizardSteps.ReportColors(strategy);

			return reportColors;
		}

		public void BeforeCancel(WizardManager.IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}
	}

	/// <summary>
	/// Read-only bundle of dialog options: whether strings from configuration are allowed, the
	/// optional data providers, and the report types to offer.
	/// </summary>
	internal struct DataBindingWizardOptions
	{
		public DataBindingWizardOptions(
			bool allowsStringsFromConfig,
			DataSourceDescriptor[]? dataProviders,
			IEnumerable<ReportOption> reportOptions)
		{
			AllowsStringsFromConfig = allowsStringsFromConfig;
			DataProviders = dataProviders;
			ReportOptions = reportOptions;
		}

		public bool AllowsStringsFromConfig { get; }

		public DataSourceDescriptor[]? DataProviders { get; }

		public IEnumerable<ReportOption> ReportOptions { get; }
	}

	/// <summary>
	/// One entry that the report-type selector turns into a button, with enabled defaulting to true
	/// and no hint by default.
	/// </summary>
	internal struct ReportOption
	{
		public ReportWizardReportType ReportType;

		public bool Enabled;

		public HintLink? Hint;

		public ReportOption(
			ReportWizardReportType reportType,
			bool enabled = true,
			HintLink? hint = null)
		{
			ReportType = reportType;
			Enabled = enabled;
			Hint = hint;
		}
	}
}
