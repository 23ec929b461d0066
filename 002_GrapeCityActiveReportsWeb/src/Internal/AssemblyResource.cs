/*
 * Locates a report stored as a manifest resource under a "res:" path and opens it. The constructor
 * takes the given assembly if it holds a resource matching the cleaned path ignoring case, else
 * the first referenced assembly that does; with none, all three names stay null and GetStream
 * returns null.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	internal class AssemblyResource : ResourceLocator2
	{
		private readonly Assembly _resourceAssembly;

		private readonly string _fileName;

		private readonly string _folderName;

		public Assembly AssemblyWithResource => _resourceAssembly;

		public override string FileName => _fileName;

		public override string FolderName => _folderName;

		public AssemblyResource(string resourceName, Assembly assembly)
			: base("res:", resourceName)
		{
			_resourceAssembly = GetResourceAssembly(assembly);
			if (AssemblyWithResource != null)
			{
				_folderName = AssemblyWithResource.GetName().Name;
				// Skips the assembly's simple name plus one separator, so Reports.Invoice.rdlx
				// under an assembly named Reports gives folder Reports and file Invoice.rdlx.
				_fileName = CleanPath.Substring(FolderName.Length + 1);
			}
		}

		private Assembly GetResourceAssembly(Assembly assembly)
		{
			if (!ContainsReportResource(assembly))
			{
				return (from a in assembly.GetReferencedAssemblies().Select(Assembly.Load)
					where ContainsReportResource(a)
					select a).FirstOrDefault();
			}
			return assembly;
		}

		public override Stream GetStream()
		{
			// Opens the name in the resource's own casing, because manifest lookup matches names
			// exactly.
			return AssemblyWithResource?.GetManifestResourceStream(AssemblyWithResource.GetManifestResourceNames().FirstOrDefault(IsResourceFound) ?? CleanPath);
		}

		private bool ContainsReportResource(Assembly a)
		{
			return a.GetManifestResourceNames().FirstOrDefault((string n) => IsResourceFound(n)) != null;
		}

		private bool IsResourceFound(string n)
		{
			return n.Equals(CleanPath, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
