using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A report that takes parameters (the section
	// and page report models implement it).
	public interface IParameterizedReport
	{
		IList<IReportParameter> Parameters { get; }

		// Restores the parameters' default values (the parameters pane calls it before rebuilding its list).
		void Refresh();
	}
}
