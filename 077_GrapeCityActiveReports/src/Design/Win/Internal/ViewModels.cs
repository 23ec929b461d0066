/*
 * View models for the wizard's chart-type picker, field picker and data source choice. Plot types
 * are grouped under a display name. DataSetFieldsModel swaps the shown field list when a dataset
 * is selected. Each DataSourceOption's Select command calls a shared reset callback, marks itself
 * selected and asks the Next command to re-check whether it can run.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PlotTypeGroup
	{
		public PlotTypeGroup(string name, params PlotTypeItem[] templates)
		{
			Name = name;
			PlotTypes = new List<PlotTypeItem>(templates);
		}

		public string Name { get; }
		public List<PlotTypeItem> PlotTypes { get; }
	}

	internal struct PlotTypeItem
	{
		public PlotTypeItem(DvChartTemplateType type, string name = null)
		{
			Type = type;
			// Falls back to the enum value's ToString text when no display name is given.
			Name = string.IsNullOrEmpty(name) ? type.ToString() : name;
		}

		public string Name { get; }

		public DvChartTemplateType Type { get; }
	}

	internal class DataSetFieldsModel : ActiveModel
	{
		private ISchemaField[] _fields;
		private readonly Dictionary<string, ISchemaField[]> _dataSetFields = new Dictionary<string, ISchemaField[]>();
		private IReadOnlyCollection<ISchemaField> _selectedFields = System.Array.Empty<ISchemaField>();

		public DataSetFieldsModel(Dictionary<string, ISchemaField[]> dataSetFields)
		{
			// Replaces the field initializer with the caller's dictionary, so later changes the
			// caller makes to it show up in DataSets and lookups.
			_dataSetFields = dataSetFields;
		}

		public ISchemaField[] Fields
		{
			get => _fields;
			set => SetProperty(ref _fields, value);
		}

		public IReadOnlyCollection<string> DataSets => _dataSetFields.Keys;

		public IReadOnlyCollection<ISchemaField> SelectedFields
		{
			get => _selectedFields;
			set => SetProperty(ref _selectedFields, value);
		}

		public string SelectedDataset { get; set; }

		/// <summary>
		/// The selection is recorded even for an unknown dataset, but Fields then keeps its
		/// previous list; a null name makes TryGetValue throw.
		/// </summary>
		public void UpdateFieldsByDataSet(string selectedDataset)
		{
			SelectedDataset = selectedDataset;
			if (_dataSetFields.TryGetValue(selectedDataset, out var fields))
				Fields = fields;
		}
	}

	internal class DataSourceOption : ActiveModel
	{
		private bool _selected;
		private readonly System.Action<DataSourceOption> _resetSelection;

		public DataSourceOption(IDelegateCommand next, System.Drawing.Image image, ActiveReports.ReportsCore.Configuration.DataSourceType dataSourceType,
			DataSourceDescriptor dataSource, System.Action<DataSourceOption> resetSelection)
		{
			_resetSelection = resetSelection;
			Next = next;
			DataSource = dataSource;
			DataSourceType = dataSourceType;
			Image = image;
			InitCommand();
		}

		private void InitCommand()
		{
			Select = new DelegateCommand(() =>
			{
				// The reset runs before this option is marked, so the callback cannot clear the
				// new choice; Next then re-evaluates whether it can execute.
				_resetSelection(this);
				Selected = true;
				Next.RaiseCanExecuteChanged();
			});
		}

		public System.Drawing.Image Image { get; }

		public ActiveReports.ReportsCore.Configuration.DataSourceType DataSourceType { get; }

		public DataSourceDescriptor DataSource { get; }

		public bool Selected
		{
			get => _selected;
			set => SetProperty(() => Selected, ref _selected, value);
		}

		public IDelegateCommand Select { get; private set; }
		public IDelegateCommand Next { get; private set; }
	}
}
