/*
 * Drives the tablix wizard through five steps in a fixed order: field selection, row grouping,
 * column grouping, values and report colors. BeforeNextAsync lets the shared wizard manager refuse
 * to leave the current step and otherwise stores that step's settings into Model. TryGetNextStep
 * builds each following step from the fields carried by the current step's view model. The column
 * grouping step also reads the row groupings saved to Model, so the row grouping result must
 * already be saved when its next step is requested.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using static GrapeCity.ActiveReports.Design.Win.Internal.WizardManager;
using static GrapeCity.ActiveReports.Design.Win.Internal.WizardManager.WizardSteps;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixWizardViewModel : WizardViewModelBase
	{
		private WizardViewModelManager _wizardManager;

		private WizardServices _services;

		DataRegionModel WizardViewModelBase.Model => Model;

		public IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

		public TablixSettingsModel2 Model { get; }

		public TablixWizardViewModel(WizardServices services, ReportItemWizardSettings settings)
		{
			_services = services;
			_wizardManager = _services.WizardManager;
			Model = new TablixSettingsModel2();
			FirstStep = GetFirstStep(settings.DataSetFields);
		}

		public string GetFormTitle()
		{
			return DataBindingWizardResources.TablixWizardTitle;
		}

		public void BeforeGoBack(IWizardStep<INotifyPropertyChanged> step, IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}

		public async System.Threading.Tasks.Task<bool> BeforeNextAsync()
		{
			if (!await _wizardManager.BeforeNextAsync().ConfigureAwait(continueOnCapturedContext: true))
			{
				return false;
			}
			// SaveStepResult always returns true, so once the manager agrees, the move is never
			// blocked here.
			return SaveStepResult();
		}

		public bool TryGetNextStep(out IWizardStep<INotifyPropertyChanged> nextStep)
		{
			// The default branch covers ReportColors and any unknown step, ending the chain with a
			// false result.
			switch (_wizardManager.CurrentStep)
			{
			case TablixFields tablixFields:
				nextStep = GetTablixRowGroupingsStep(tablixFields.ViewModel.SelectedFields);
				break;
			case TablixRowGrouping tablixRowGrouping:
				// The flag reads Model rather than the step, so it depends on BeforeNextAsync
				// having saved this step's groupings; it tells the column step whether any row
				// groups exist.
				nextStep = GetTablixColumnGroupingsStep(tablixRowGrouping.ViewModel.Fields, Model.RowGroupingsSettings.Groupings.Any());
				break;
			case TablixColumnGrouping tablixColumnGrouping:
				// Values are picked from the fields held by the column grouping view model, not
				// from the original selection.
				nextStep = GetTablixValuesStep(tablixColumnGrouping.ViewModel.Fields);
				break;
			case TablixValues _:
				nextStep = GetReportColorsStep(_services.ReportColorsProvider);
				break;
			default:
				nextStep = null;
				break;
			}
			return nextStep != null;
		}

		private bool SaveStepResult()
		{
			// Any other step type saves nothing.
			switch (_wizardManager.CurrentStep)
			{
			case TablixRowGrouping tablixRowGrouping:
				Model.RowGroupingsSettings = tablixRowGrouping.TablixRowGroupingsSettings;
				break;
			case TablixColumnGrouping tablixColumnGrouping:
				Model.ColumnGroupingsSettings = tablixColumnGrouping.TablixColumnGroupingsSettings;
				break;
			case TablixValues tablixValues:
				Model.ValuesSettings = tablixValues.TablixValuesSettingsModel;
				break;
			case TablixFields tablixFields:
				Model.FieldsSettings = tablixFields.FieldsSettingsModel;
				break;
			case ReportColors reportColors:
				Model.StylesRootNode = reportColors.ViewModel.GetStyleRootNode();
				break;
			}
			return true;
		}

		private static TablixFields GetFirstStep(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			return new TablixFields(new FieldSelectionModel(dataSetFields));
		}

		private static TablixValues GetTablixValuesStep(IEnumerable<ISchemaField> selectedFields)
		{
			return new TablixValues(new GroupingsViewModel(selectedFields));
		}

		private TablixRowGrouping GetTablixRowGroupingsStep(IEnumerable<ISchemaField> selectedFields)
		{
			return new TablixRowGrouping(new SteppedGroupingsViewModel(selectedFields, Model.ReportType));
		}

		private TablixColumnGrouping GetTablixColumnGroupingsStep(IEnumerable<ISchemaField> selectedFields, bool existsRowGroups)
		{
			// existsRowGroups is passed to the step unchanged, alongside a grouping view model
			// built with the model's report type.
			return new TablixColumnGrouping(new TotalGroupingsViewModel(selectedFields, Model.ReportType), existsRowGroups);
		}

		private static ReportColors GetReportColorsStep(CatalogBase reportColorsProvider)
		{
			return new ReportColors(new StylePreviewViewModel(reportColorsProvider, ReportItemType.Tablix, null));
		}

		public void BeforeCancel(IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}
	}
}
