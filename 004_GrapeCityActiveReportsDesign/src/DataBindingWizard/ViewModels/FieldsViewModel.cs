/*
 * Keeps the field lists of several data sets and shows the fields of one of them.
 * UpdateFieldsByDataSet records the chosen descriptor and swaps Fields to its array, while
 * SelectedFields holds the user's picks separately and starts empty.
 */
using System;
using System.Collections.Generic;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.DataSetFieldsMapProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.DataSetFieldsMapProvider;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class FieldsViewModel : ActiveModel
	{
		private ISchemaField[] _fields;

		private readonly Dictionary<DataSetDescriptor, ISchemaField[]> _dataSetFields =
			new Dictionary<DataSetDescriptor, ISchemaField[]>();

		/// <summary>
		/// Empty rather than null so bindings can enumerate it before anything is picked.
		/// </summary>
		private IReadOnlyCollection<ISchemaField> _selectedFields = Array.Empty<ISchemaField>();

		public FieldsViewModel(Dictionary<DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			_dataSetFields = dataSetFields;
		}

		public ISchemaField[] Fields
		{
			get { return _fields; }
			set { SetProperty(ref _fields, value); }
		}

		public IReadOnlyCollection<DataSetDescriptor> DataSets => _dataSetFields.Keys;
		public IReadOnlyCollection<ISchemaField> SelectedFields
		{
			get { return _selectedFields; }
			set { SetProperty(ref _selectedFields, value); }
		}
		public DataSetDescriptor SelectedDatasetDescriptor { get; set; }

		public void UpdateFieldsByDataSet(DataSetDescriptor dataSetDescriptor)
		{
			// A null descriptor changes nothing, not even the selection.
			if (dataSetDescriptor == null) return;

			SelectedDatasetDescriptor = dataSetDescriptor;

			// An unknown descriptor is still recorded as selected, but Fields keeps its previous
			// array.
			if (_dataSetFields.TryGetValue(dataSetDescriptor, out var fields))
				Fields = fields;
		}
	}
}
