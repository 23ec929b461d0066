/*
 * Lists the classes the provider finds in one assembly file, keeps the user's chosen class names,
 * and turns each chosen class into a data set definition whose fields come from that class's
 * properties. The provider is asked for classes once at construction and again for each chosen
 * class in CreateDataSets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ClassSelectionModel : ActiveModel, WizardManager.IDataSetsProvider
	{
		private readonly IReadOnlyCollection<string> _availableClasses;
		private readonly string _assemblyLocation;
		private readonly IObjectDataSourceProvider _dataSourceProvider;
		private readonly IEnumerable<IDataSetItem> _dataSets;

		public ClassSelectionModel(string assemblyPath, IObjectDataSourceProvider dataSourceProvider)
		{
			_dataSourceProvider = dataSourceProvider;
			_assemblyLocation = assemblyPath;
			// With no provider, the class list is empty rather than null.
			_availableClasses = _dataSourceProvider?.GetClasses(assemblyPath) ?? Array.Empty<string>();
		}

		/// <summary>
		/// Each read returns a new list copy.
		/// </summary>
		public IReadOnlyCollection<string> Classes => _availableClasses.ToList();

		public string AssemblyName => new FileInfo(_assemblyLocation).Name;

		private List<string> _selectedClasses = new List<string>();

		public List<string> SelectedClasses
		{
			get => _selectedClasses;
			set => SetProperty(() => SelectedClasses, ref _selectedClasses, value);
		}

		public DataSetDefinition[] CreateDataSets()
		{
			var dataSets = new DataSetDefinition[_selectedClasses.Count];
			for (var i = 0; i < _selectedClasses.Count; i++)
			{
				var className = _selectedClasses[i];
				// The data set is named after the last dot-separated segment, so "A.B.Customer"
				// becomes "Customer".
				var dataSetName = className.Split('.').Last();
				// Each property name is passed twice to the field info. With no provider, the
				// whole chain yields null and Fields stays null.
				var properties = _dataSourceProvider?.GetClassProperties(_assemblyLocation, className).Select(x => new DataSetFieldInfo(x, x, null)).ToArray();
				dataSets[i] = new DataSetDefinition { DataSetName = dataSetName, Fields = properties};
			}
			return dataSets;
		}

		IEnumerable<IDataSetItem> WizardManager.IDataSetsProvider.DataSets => _dataSets;
	}
}
