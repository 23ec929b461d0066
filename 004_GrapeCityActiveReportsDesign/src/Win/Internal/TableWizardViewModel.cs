/*
 * Drives the table wizard as a chain of steps: field selection, row grouping, an optional columns
 * step, then report colors. It reads the current step from the wizard manager held in the services
 * object. BeforeNextAsync lets that manager refuse to leave the current step and, if it agrees,
 * copies the step's result into Model. TryGetNextStep then builds the following step from the
 * current step's view model. Grouping therefore sees only the chosen fields, and the columns step
 * sees only the fields left ungrouped.
 */
using System;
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
	internal class TableWizardViewModel : WizardViewModelBase
	{
		private WizardViewModelManager _wizardManager;

		private WizardServices _services;

		/// <summary>
		/// Explicit implementation, so callers holding the base contract get this same
		/// TableSettingsModel as a DataRegionModel.
		/// </summary>
		DataRegionModel WizardViewModelBase.Model => Model;

		public IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }

		public TableSettingsModel Model { get; }

		public TableWizardViewModel(WizardServices services, ReportItemWizardSettings settings)
		{
			_services = services;
			_wizardManager = _services.WizardManager;
			Model = new TableSettingsModel();
			// The first step is always field selection over the data set field map from the
			// settings.
			FirstStep = GetFirstStep(settings.DataSetFields);
		}

		public string GetFormTitle()
		{
			return DataBindingWizardResources.TableWizardTitle;
		}

		public void BeforeGoBack(IWizardStep<INotifyPropertyChanged> step, IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}

		/// <summary>
		/// Returns false without saving when the manager's own check fails, so Model keeps the
		/// earlier results; the captured context lets the save run back on the calling context.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> BeforeNextAsync()
		{
			if (!await _wizardManager.BeforeNextAsync().ConfigureAwait(continueOnCapturedContext: true))
			{
				return false;
			}
			SaveStepResult(Model, _wizardManager.CurrentStep);
			return true;
		}

		/// <summary>
		/// Returns false with nextStep null when the current step is ReportColors or any step type
		/// not matched below, which ends the forward chain.
		/// </summary>
		public bool TryGetNextStep(out IWizardStep<INotifyPropertyChanged> nextStep)
		{
			nextStep = null;
			switch (_wizardManager.CurrentStep)
			{
			case TableFields tableFields:
				nextStep = GetTableGroupingsStep(tableFields.ViewModel.SelectedFields);
				break;
			case TableGrouping tableGrouping:
			{
				// A null result means every selected field is a grouping source, so the columns
				// step is skipped and the wizard goes straight to colors.
				nextStep = GetTableColumnsStep(tableGrouping.ViewModel, _wizardManager as IAlertManager);
				if (nextStep == null)
				{
					nextStep = GetReportColorsStep(_services.ReportColorsProvider);
				}
				break;
			}
			case TableColumns _:
				nextStep = GetReportColorsStep(_services.ReportColorsProvider);
				break;
			}
			return nextStep != null;
		}

		private static void SaveStepResult(TableSettingsModel model, IWizardStep<INotifyPropertyChanged> step)
		{
			// Only the step types matched here write to Model; any other step leaves it unchanged.
			TableColumns tableColumns = step as TableColumns;
			if (tableColumns == null)
			{
				TableGrouping tableGrouping = step as TableGrouping;
				if (tableGrouping == null)
				{
					TableFields tableFields = step as TableFields;
					if (tableFields != null)
					{
						model.TableFieldsSettings = tableFields.FieldsSettingsModel;
						return;
					}
					if (!(step is ReportColors reportColors))
					{
						return;
					}
					// TableColumnsSettings is null here if the columns step never saved, for
					// example when it was skipped, so an empty column list is stored alongside the
					// styles.
					if (model.TableColumnsSettings == null)
					{
						model.TableColumnsSettings = new ColumnsModel
						{
							Columns = new List<ColumnSetting>()
						};
					}
					model.StylesRootNode = reportColors.ViewModel.GetStyleRootNode();
					return;
				}
				model.TableGroupingsSettings = tableGrouping.TableGroupingsSettings;
			}
			else
			{
				model.TableColumnsSettings = tableColumns.TableColumnsSettings;
			}
		}

		private static TableFields GetFirstStep(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			return new TableFields(new FieldSelectionModel(dataSetFields));
		}

		private TableGrouping GetTableGroupingsStep(IReadOnlyCollection<ISchemaField> selectedFields)
		{
			return new TableGrouping(new RowGroupingsViewModel(selectedFields, Model.ReportType));
		}

		private static TableColumns GetTableColumnsStep(RowGroupingsViewModel tableGroupingsViewModel, IAlertManager alertManager)
		{
			// Keeps the selected fields that no grouping uses as its source, comparing names
			// case-insensitively; with Groupings null, all fields are kept. Example: selected
			// Name, Amount and Region with one grouping on "REGION" leaves Name and Amount.
			List<ISchemaField> list = tableGroupingsViewModel.SelectedFields.Where((ISchemaField x) => tableGroupingsViewModel.Groupings == null || !tableGroupingsViewModel.Groupings.Items.Any((RowGrouping2 g) => string.Equals(x.Name, g.SourceFieldName, StringComparison.InvariantCultureIgnoreCase))).ToList();
			if (!list.Any())
			{
				return null;
			}
			return new TableColumns(new ColumnGroupingsViewModel(list, alertManager));
		}

		private static ReportColors GetReportColorsStep(CatalogBase reportColorsProvider)
		{
			return new ReportColors(new StylePreviewViewModel(reportColorsProvider, ReportItemType.Table, null));
		}

		public void BeforeCancel(IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}
	}
}
