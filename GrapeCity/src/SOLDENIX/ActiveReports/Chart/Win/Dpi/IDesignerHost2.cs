/*
 * Receives a designer form, a chart control and a collection editor through write-only properties,
 * and is notified of collection and selection changes.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using System.Collections;
	using GrapeCity.ActiveReports.Chart.Win;
	using GrapeCity.ActiveReports.Chart.Win.Designer;

	internal interface IDesignerHost2
	{
		ChartDesignerForm Form { set; }
		SharpGraph Control { set; }
		CollectionEditor CollMgr { set; }
		void OnCollectionChange(CollectionType collectionType);
		void OnSelectionChange(object selection);
		/// <summary>
		/// The new item comes back through an out parameter, so each implementation has to assign
		/// it before returning.
		/// </summary>
		void OnItemAddEvent(out object item);
		bool ActivateItem(ArrayList items);
	}
}
