/*
 * Design collection of sort designers over a list of sort definitions. It sets the editor title
 * from resources before handing the list to the base initializer.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class SortingCollection : DesignCollection<SortBy, SortingDesigner>
	{
		public SortingCollection(IList<SortBy> collection)
		{
			Title = Resources.Ddr.Resources.SortingDesigner_CollectionEditorTitle;
			Initialize(collection);
		}
	}
}
