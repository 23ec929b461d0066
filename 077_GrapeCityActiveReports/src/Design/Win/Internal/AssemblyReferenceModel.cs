/*
 * Backs an assembly picker. The constructor asks the package service for the referenced
 * assemblies, and the selected AssemblyName is looked up in that list to give its path. Filter and
 * AssemblyName raise change notification through SetProperty.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class AssemblyReferenceModel : ActiveModel
    {
        private string _name;

        private string _filter;

        private List<ReferenceInfo> _availableAssemblies;

        public string AssemblyPath
        {
            get
            {
                // Returns the path of the first entry whose name matches exactly; a name with no
                // match, or a null name, gives null.
                return _availableAssemblies.FirstOrDefault(a => a.AssemblyName == AssemblyName)?.AssemblyPath;
            }
        }
        public string Filter
        {
            get => _filter;
            set
            {
                _ = _filter;
                SetProperty(() => Filter, ref _filter, value);
            }
        }
        public string AssemblyName
        {
            get => _name;
            set
            {
                _ = _name;
                SetProperty(() => AssemblyName, ref _name, value);
            }
         }

        public IEnumerable<ReferenceInfo> Assemblies => _availableAssemblies;

        public AssemblyReferenceModel(IPackageService designerPackageService)
        {
            // A null service leaves the list null.
            _availableAssemblies = designerPackageService?.FindReferencedAssemblies();
        }
    }
}
