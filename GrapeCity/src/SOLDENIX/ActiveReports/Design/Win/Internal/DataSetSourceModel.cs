/*
 * Lists the classes a package service finds in an assembly and turns the user's selected classes
 * into data set definitions. The class list is read once in the constructor. CreateDataSets later
 * asks the service for each selected class's properties, in selection order.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DataSetSourceModel : ActiveModel
	{
		private string _assemblyLocation;

		private List<string> _availableClasses = new List<string>();
		private List<string> _selectedClasses = new List<string>();
		private readonly IPackageService _packageService;

		/// <summary>
		/// Returns a copy, so callers cannot change the stored list through it.
		/// </summary>
		public List<string> Classes => _availableClasses.ToList();

		public string AssemblyName => new FileInfo(_assemblyLocation).Name;

		public List<string> SelectedClasses
		{
			get
			{
				return _selectedClasses;
			}
			set
			{
				SetProperty(() => SelectedClasses, ref _selectedClasses, value);
			}
		}

		public DataSetSourceModel(string assemblyLocation, IPackageService packageService)
		{
			_packageService = packageService;
			_assemblyLocation = assemblyLocation;
			// Falls back to an empty list when the service is null or its result is not a
			// List<string>.
			_availableClasses = packageService?.GetClasses(assemblyLocation) as List<string> ?? new List<string>();
		}


		public DataSetDefinition[] CreateDataSets()
		{
			var output = new DataSetDefinition[_selectedClasses.Count];
			for (var i = 0; i < _selectedClasses.Count; ++i)
			{
				var name = _selectedClasses[i];

				// The data set name is the last dot-separated segment of the class name; for
				// example, "Sales.Models.Order" gives "Order".
				var dataSetName = name.Split('.').Last();
				var customFields = new Dictionary<string, string>();
				var properties = _packageService?.GetClassProperties(_assemblyLocation, name);
				foreach (var field in properties)
				{
					// Each property name is used as both the key and the value passed to
					// DataSetFieldInfo.
					customFields.Add(field, field);
				}

				output[i] = new DataSetDefinition
				{
					DataSetName = dataSetName,
					Fields = customFields.Select(f => new DataSetFieldInfo(f.Key, f.Value, null)).ToArray()
				};
			}

			return output;
		}
	}
}
