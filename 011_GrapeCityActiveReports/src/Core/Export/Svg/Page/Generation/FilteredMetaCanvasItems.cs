/*
 * Meta canvas items that mark where an SVG group opens, with the id of its stored group, and where
 * it closes.
 */
using static GrapeCity.ActiveReports.Drawing.Serialization.MetaCanvas;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal class SvgGroupStartItem : CanvasItem
	{
		public readonly string GroupId;

		public SvgGroupStartItem(string groupId)
		{
			GroupId = groupId;
		}
	}
	internal class SvgGroupEndItem : CanvasItem
	{
	}
}
