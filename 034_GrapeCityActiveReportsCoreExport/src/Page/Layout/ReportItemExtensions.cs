namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal static class ReportItemExtensions
	{
		/// <summary>
		/// The container's items and, depth first, the items inside them.
		/// </summary>
		public static IEnumerable<IReportItem> AllReportItems(this IReportItemContainer container)
		{
			foreach (var item in container.ReportItems ?? Enumerable.Empty<IReportItem>())
			{
				yield return item;
				if (item is IReportItemContainer inner)
					foreach (var child in inner.AllReportItems())
						yield return child;
			}
		}
	}
}
