/*
 * Lets converter code edit licenses.licx through ILicensesLicxEditorAdapter by forwarding to the
 * static LicensesLicxEditor. Only EditLicx needs the stored DTE instance; AddLicxEntry works from
 * the project and its arguments alone.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsLicensesLicxEditorAdapter : ILicensesLicxEditorAdapter
    {
        private readonly _DTE _dte;

        public VsLicensesLicxEditorAdapter(_DTE dte)
        {
            _dte = dte;
        }

        public void EditLicx(Project project)
            => LicensesLicxEditor.EditLicx(_dte, project);

        public void AddLicxEntry(Project project, string licFilePath, string assemblyName, string licxEntry)
            => LicensesLicxEditor.AddLicxEntry(project, licFilePath, assemblyName, licxEntry);
    }
}
