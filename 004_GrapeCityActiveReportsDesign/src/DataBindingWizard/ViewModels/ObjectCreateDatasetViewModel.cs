using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    /// <summary>
    /// Provides models of available dataset and fields for object data source configuration.
    /// </summary>
    internal sealed class ObjectCreateDatasetViewModel :
        ActiveModel, IStepWithDataSets
    {
        private readonly IReadOnlyCollection<string> _availableClasses;
        private readonly string _assemblyLocation;
        private readonly IObjectDataSourceProvider _dataSourceProvider;

        /// <summary>
        /// Explicit interface implementation with no initializer, so it is always null for this
        /// step.
        /// </summary>
        IEnumerable<IDataSetViewModel> IStepWithDataSets.DataSets { get; }

        private List<string> _selectedClasses = new List<string>();

        /// <summary>
        /// Initializes a new instance of <see cref="ObjectCreateDatasetViewModel"/> class.
        /// </summary>
        /// <param name="assemblyPath">Full path of the assembly with object data sources.</param>
        /// <param name="dataSourceProvider">Underlying object data source control.</param>
        public ObjectCreateDatasetViewModel(string assemblyPath, IObjectDataSourceProvider dataSourceProvider)
        {
            _dataSourceProvider = dataSourceProvider;
            _assemblyLocation = assemblyPath;
            // A null provider leaves the class list empty instead of failing later on enumeration.
            _availableClasses = _dataSourceProvider?.GetClasses(assemblyPath) ?? Array.Empty<string>();
        }
        
        /// <summary>
        /// Gets all classes of the selected assembly.
        /// </summary>
        public IReadOnlyCollection<string> Classes => _availableClasses.ToList();

        /// <summary>
        /// Gets the name of the selected assembly.
        /// </summary>
        public string AssemblyName => new FileInfo(_assemblyLocation).Name;

        /// <summary>
        /// Gets or sets classes what should be processed.
        /// </summary>
        public List<string> SelectedClasses
        {
            // The getter returns the live list, so changes made through it raise no change
            // notification.
            get => _selectedClasses;
            set => SetProperty(() => SelectedClasses, ref _selectedClasses, value);
        }

        /// <summary>
        /// Builds one data set per selected class, in selection order. The data set name is the
        /// last dot-separated segment, so "A.B.Customer" becomes "Customer".
        /// </summary>
        public DataSetModel[] CreateDataSets()
        {
            DataSetModel[] dataSets = new DataSetModel[_selectedClasses.Count];
            for (var index = 0; index < _selectedClasses.Count; index++)
            {
                var sel = _selectedClasses[index];
                var name = sel.Split('.').Last();
                // With a null provider, Fields stays null rather than becoming an empty array.
                // Each property name is used as both field name and data field; its type is not known here.
                var props = _dataSourceProvider?.GetClassProperties(_assemblyLocation, sel).Select(x => new DataSetFieldModel(x, x, null)).ToArray();
                dataSets[index] = new DataSetModel { DataSetName = name, Fields = props };
            }
            return dataSets;
        }
    }
}
