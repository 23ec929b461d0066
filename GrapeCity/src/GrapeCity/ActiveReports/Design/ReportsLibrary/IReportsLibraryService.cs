/*
 * Reports library service, hidden from editor browsing, that loads one report by path, loads a
 * whole folder or clears.
 */
#nullable disable
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary;

[EditorBrowsable(EditorBrowsableState.Never)]
public interface IReportsLibraryService
{
	void LoadReport(string reportPath);

	void LoadFromFolder(string path);

	void Clear();
}
