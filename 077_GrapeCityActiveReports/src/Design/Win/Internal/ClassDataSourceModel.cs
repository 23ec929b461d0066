/*
 * Lists the classes of one assembly and turns the classes the user picks into data set nodes. The
 * constructor loads class names from the package service, and the view sets SelectedClasses.
 * CreateDataSets then asks the service for each selected class's properties and uses them to fill
 * that node's fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ClassDataSourceModel : ActiveModel
    {
        private List<string> _availableClasses = new List<string>();
        private List<string> _selectedClasses = new List<string>();
        private string _assemblyLocation;
        private IPackageService _packageService;

        public ClassDataSourceModel(string assemblyLocation, IPackageService packageService)
        {
            _packageService = packageService;
            _assemblyLocation = assemblyLocation;
            // Falls back to an empty list when the service is null or when its result is not a
            // List<string>.
            _availableClasses = _packageService?.GetClasses(assemblyLocation) as List<string> ?? new List<string>();
        }

        public List<string> Classes
        {
            // Returns a copy, so callers cannot change the stored list through it.
            get => _availableClasses.ToList();
        }

        public string AssemblyName
        {
            get => new FileInfo(_assemblyLocation).Name;
        }

        public List<string> SelectedClasses
        {
            get => _selectedClasses;
            set
            {
                _ = _selectedClasses;
                SetProperty(() => SelectedClasses, ref _selectedClasses, value);
            }
        }

        public DataSetNode[] CreateDataSets()
        {
            var configurations = new DataSetNode[_selectedClasses.Count];
            for (int i = 0; i < _selectedClasses.Count; i++)
            {
                var l = _selectedClasses[i];
                // The data set is named after the last dot-separated segment, so
                // "Shop.Models.Order" becomes "Order".
                string classname = l.Split('.').Last();
                var customFields = new Dictionary<string, string>();
                foreach (var prop in _packageService?.GetClassProperties(_assemblyLocation, l))
                {
                    // Each property name maps to itself as both field name and value.
                    customFields.Add(prop, prop);
                }

                configurations[i] = new DataSetNode { DataSetName = classname, CustomFields = customFields };
            }

            return configurations;
        }
    }
}
