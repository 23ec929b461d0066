/*
 * Holds one page's layout page and the items placed on it, plus an area-to-render-info map that
 * stays null until SetMap attaches it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class PageLayout
	{
		public readonly IEnumerable<PageItem> Items;
		public readonly ILayoutPage LayoutPage;

		private Dictionary<ILayoutArea, AreaRenderInfo> map;

		public Dictionary<ILayoutArea, AreaRenderInfo> Map { get => map; private set => map = value; }

		public PageLayout(ILayoutPage layoutPage, List<PageItem> items)
		{
			LayoutPage = layoutPage;
			Items = items;
		}

		/// <summary>
		/// Stores the caller's dictionary itself, so later changes to it show through Map.
		/// </summary>
		public void SetMap(Dictionary<ILayoutArea, AreaRenderInfo> areaMap)
		{
			Map = areaMap;
		}
	}
}
