/*
 * Holds one referenced assembly's name, file path and version as public fields, all set by the
 * constructor.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	public class ReferenceInfo
	{
		public string AssemblyName;
		public string AssemblyPath;
		public string AssemblyVersion;

		public ReferenceInfo(string name, string path, string version)
		{
			AssemblyName = name;
			AssemblyPath = path;
			AssemblyVersion = version;
		}
	}
}
