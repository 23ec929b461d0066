/*
 * Hit testing on a page: reports the interactive areas under a given point.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IPageInteractivity
	{
		IEnumerable<InteractiveArea> HitTest(PointF point);
	}
}
