/*
 * Runs the general data region wizard, whose first step lets the user pick a region type. On Next
 * it hands over to a sub-wizard built for that type: table, tablix, chart, or AI-based with or
 * without the cache. Before leaving the first step, it loads data set fields when the settings
 * were built from data set definitions, so sub-wizards get a filled field dictionary. Going back
 * while on the first step clears the sub-model and resets the chosen type to Table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataRegionWizard : WizardViewModelBase
	{
		private readonly DataRegionWizardSettings2 _settings;
		private readonly WizardViewModelManager _wizardManager;
		private readonly WizardServices _services;
		private readonly IEnumerable<ParameterItem> _parameters;

		DataRegionModel WizardViewModelBase.Model
		{
			get { return Model; }
		}

		public WizardManager.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }
		public DataRegionSelectionModel2 Model { get; }

		/// <summary>
		/// Minimal immutable ISchemaField that wraps the name and type of each loaded field.
		/// </summary>
		protected class SchemaField2 : ISchemaField
		{
			public SchemaField2(string name, Type dataType)
			{
				Name = name;
				DataType = dataType;
			}
			public string Name { get; }
			public Type DataType { get; }
		}

		public DataRegionWizard(WizardServices services, DataRegionWizardSettings2 settings, IEnumerable<ParameterItem> parameters)
		{
			_parameters = parameters;
			_services = services;
			_settings = settings;
			_wizardManager = _services.WizardManager;
			Model = new DataRegionSelectionModel2();
            var regionTypes = GetAllowedDataRegionTypes(services, settings);
			FirstStep = new WizardManager.WizardSteps.AddDataRegion(_settings.DataSetFields, regionTypes, _wizardManager.NextCmd);
		}

		/// <summary>
		/// Starts from every DataRegionType value and removes CacheAIBased unless several
		/// conditions all hold. IsDndApiCall must be set, the AI cache must exist and be non-empty,
		/// fields must be known, and GetExistingCacheDataSets must find at least one matching data
		/// set.
		/// </summary>
		private List<DataRegionType> GetAllowedDataRegionTypes(WizardServices services, DataRegionWizardSettings2 settings)
		{
          var allowedTypes = Enum.GetValues(typeof(DataRegionType)).Cast<DataRegionType>().ToList();
		  if (!settings.IsDndApiCall || services.AIDataRegionsCache == null 
		  || services.AIDataRegionsCache.IsEmpty() || settings.DataSetFields == null
		  || !DataSetFieldMapper.GetExistingCacheDataSets(settings.DataSetFields, services.AIDataRegionsCache).Any())
		  {
		  	allowedTypes.Remove(DataRegionType.CacheAIBased);
		  }

		  return allowedTypes;
		}

 		public string GetFormTitle()
		{
			return DataBindingWizardResources.DataRegionWizardTitle;
		}

		public void BeforeGoBack(WizardManager.IWizardStep<INotifyPropertyChanged> step, WizardManager.IWizardStep<INotifyPropertyChanged>? currentStep)
		{
			Model.SubModel = null;
			ResetStepResult();
		}

		public async Task<bool> BeforeNextAsync()
		{
			bool result = await _wizardManager.BeforeNextAsync();
			if (!result)
				return false;
			// NeedUpdate is true only for settings built from data set definitions. Assigning
			// DataSetFields clears it, so fields load at most once, even when loading failed and
			// returned a partial dictionary.
			if (_settings.NeedUpdate)
			{
				_settings.DataSetFields = await GetDataSetFieldsAsync();
			}
			return SaveStepResult();
		}

		public bool TryGetNextStep(out WizardManager.IWizardStep<INotifyPropertyChanged> nextStep)
		{
			// Leaving the AddDataRegion step creates the sub-wizard for the selected type; from
			// any other step, this view model gives no next step.
			nextStep = _wizardManager.CurrentStep is WizardManager.WizardSteps.AddDataRegion step ? SetSubWizard(step.SelectedDataRegion) : null!;
			return nextStep != null;
		}

		private bool SaveStepResult()
		{
			if (_wizardManager.CurrentStep is WizardManager.WizardSteps.AddDataRegion step)
				Model.SelectedDataRegionType = step.SelectedDataRegion;
			return true;
		}

		private void ResetStepResult()
		{
			// Undoes the type stored by SaveStepResult when Back is pressed while on
			// AddDataRegion.
			if (_wizardManager.CurrentStep is WizardManager.WizardSteps.AddDataRegion)
				Model.SelectedDataRegionType = DataRegionType.Table;
		}

		private WizardManager.IWizardStep<INotifyPropertyChanged> SetSubWizard(DataRegionType selectedDataRegionType)
		{
			WizardViewModelBase viewModel;
			// Each type maps to one factory call. AIBased and CacheAIBased differ only in the
			// final useCache flag, which makes the AI wizard skip its settings step.
			switch (selectedDataRegionType)
			{
				case DataRegionType.Table:
					viewModel = WizardViewModelFactory.CreateTableWizardViewModel(_services, _settings.DataSetFields);
					break;
				case DataRegionType.Tablix:
					viewModel = WizardViewModelFactory.CreateTablixWizardViewModel(_services, _settings.DataSetFields);
					break;
				case DataRegionType.Chart:
					viewModel = WizardViewModelFactory.CreateChartWizardViewModel(_services, _settings.DataSetFields);
					break;
				case DataRegionType.AIBased:
					viewModel = WizardViewModelFactory.CreateAIBasedWizardViewModel(_services, _settings.DataSetFields, _settings.IsDndApiCall, false);
					break;
                case DataRegionType.CacheAIBased:
					viewModel = WizardViewModelFactory.CreateAIBasedWizardViewModel(_services, _settings.DataSetFields, _settings.IsDndApiCall, true);
					break;
				default: throw new ArgumentOutOfRangeException(Model.SelectedDataRegionType.ToString());
			}
			// After the sub-wizard is registered, the step returned comes from the manager's
			// active view model. If none is active, the result is null and TryGetNextStep returns
			// false.
			_wizardManager.AddViewModel(viewModel);
			return _wizardManager.ActiveViewModel?.FirstStep!;
		}

		/// <summary>
		/// Builds one entry per data set, keyed by the data set name and the shared data source
		/// name. Any failure, including a duplicate key from two same-named data sets, is shown
		/// through the alert manager, and the entries gathered so far are returned.
		/// </summary>
		private async Task<Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]>?> GetDataSetFieldsAsync()
		{
			var dict = new Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]>();
			try
			{
				foreach (var dataset in _settings.DataSets)
				{
					var fields = await GetFieldsAsync(dataset, _settings.DataSource.ReportDataSource!);
					dict.Add(new DataSetFieldMapper.DataSetDescriptor(dataset.DataSetName, _settings.DataSource.DataSourceName), fields.Select(x => (ISchemaField)new SchemaField2(x.Name, x.DataType)).ToArray());
				}
			}
			catch (Exception ex)
			{
				((IAlertManager)_wizardManager).ShowError(DataBindingWizardResources.GettingFieldsErrorTitle,
					DataBindingWizardResources.GettingFieldsError, ex.Message);
			}
			return dict;
		}

		private async Task<DataSetFieldInfo[]> GetFieldsAsync(DataSetDefinition dataset, PageReportModel.DataSource dataSource)
		{
			// Field definitions already on the data set are reused; only otherwise is a
			// DatasetFieldLoader created to load them.
			if (dataset.Fields != null)
				return dataset.Fields;
			var fieldsProvider = new DatasetFieldLoader(_settings.ReportServices, _settings.ExpressionBuilder, _wizardManager, _parameters);
			return await fieldsProvider.GetFieldsAsync(dataset, dataSource);
		}

		public void BeforeCancel(WizardManager.IWizardStep<INotifyPropertyChanged> currentStep)
		{
		}
	}
}
