using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents the base view model that can select a reference.
    /// </summary>
    internal class AssemblyReferenceViewModel : ActiveModel
    {
        private string _name;
        private string _filter;

        private List<ReferenceInfo> _availableAssemblies;

        /// <summary>
        /// Gets the path to the selected assembly.
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                // Looked up by exact, case-sensitive name; gives null when nothing matches. Gives null
                // if the assembly list is null.
                return _availableAssemblies?.FirstOrDefault(a => a.AssemblyName == AssemblyName)?.AssemblyPath;
            }
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                SetProperty(() => Filter, ref _filter, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the selected assembly.
        /// </summary>
        /// <value>
        /// The name of the selected assembly.
        /// </value>
        public string AssemblyName
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(() => AssemblyName, ref _name, value);
            }
        }

        /// <summary>
        /// Gets the collection of references from which an one can be selected.
        /// </summary>
        public IEnumerable<ReferenceInfo> Assemblies
        {
            get { return _availableAssemblies; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyReferenceViewModel"/> class.
        /// </summary>
        public AssemblyReferenceViewModel(IPackageService packageService)
        {
            // Stays null when no package service is given, and then Assemblies is null too.
            _availableAssemblies = packageService?.FindReferencedAssemblies();
        }
    }
}
