/*
 * Lists the assemblies the project references, fetched once from the provider at construction, and
 * tracks the chosen assembly name and a filter text. AssemblyPath resolves the chosen name against
 * that list.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using GrapeCity.Viewer.Common.Model;
  using System.Collections.Generic;
  using System.Linq;

  internal class ObjectCreateConnectionViewModel : ActiveModel
  {
    private string _name;
    private string _filter;
    private readonly IReadOnlyCollection<ReferenceInfo> _availableAssemblies;

    public ObjectCreateConnectionViewModel(IObjectDataSourceProvider service)
    {
      _availableAssemblies = service.FindReferencedAssemblies();
    }

    /// <summary>
    /// Null when no listed assembly has exactly the chosen name.
    /// </summary>
    public string AssemblyPath => _availableAssemblies.FirstOrDefault(x => x.AssemblyName == AssemblyName)?.AssemblyPath;

    public string Filter
    {
      get => _filter;
      set => SetProperty(() => Filter, ref _filter, value);
    }

    public string AssemblyName
    {
      get => _name;
      set => SetProperty(() => AssemblyName, ref _name, value);
    }

    public IEnumerable<ReferenceInfo> Assemblies
    {
      get { return _availableAssemblies; }
    }
  }
}
