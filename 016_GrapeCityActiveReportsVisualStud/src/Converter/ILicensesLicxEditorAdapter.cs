/*
 * Contract for editing a project's licenses.licx file, either whole or one entry at a time.
 */
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal interface ILicensesLicxEditorAdapter
	{
		void EditLicx(Project project);

        void AddLicxEntry(Project project, string licFilePath, string assemblyName, string licxEntry);
	}
}
