/*
 * Content range that also carries a drawing offset and a settable current page number.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IOffsetContentRange : IContentRange
	{
		PointF Offset { get; }

		int CurrentPageNumber { get; set; }
	}
}
