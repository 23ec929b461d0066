/*
 * Reads the referenced-assembly list once from the provider at construction and tracks a chosen
 * assembly name and a filter text, both with change notification. The chosen path is not stored
 * but is looked up from the name on each read.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblySelectionModel : ActiveModel
	{
		private string _name;
		private string _filter;

		private readonly IReadOnlyCollection<ReferenceInfo> _availableAssemblies;

		public AssemblySelectionModel(IObjectDataSourceProvider service)
		{
			_availableAssemblies = service.FindReferencedAssemblies();
		}

		/// <summary>
		/// The first exact name match wins; the result is null when nothing is chosen or no entry
		/// matches.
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

		public IEnumerable<ReferenceInfo> Assemblies => _availableAssemblies;
	}
}
