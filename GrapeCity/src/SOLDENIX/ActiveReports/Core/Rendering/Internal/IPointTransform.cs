/*
 * Maps a sequence of points to a transformed sequence of points.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IPointTransform
	{
		IEnumerable<PointF> Transform(IEnumerable<PointF> points);
	}
}
