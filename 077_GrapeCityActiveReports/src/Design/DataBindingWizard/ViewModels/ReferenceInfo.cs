/*
 * Holds the name, file path and version of one assembly as three public fields that the
 * constructor sets once, with no checks.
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
