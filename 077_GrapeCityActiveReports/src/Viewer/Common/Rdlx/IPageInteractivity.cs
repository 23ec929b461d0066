using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IPageInteractivity
	{
		/// <summary>
		/// Returns a sequence, so a point may match zero or several interactive areas.
		/// </summary>
		IEnumerable<InteractiveArea> HitTest(PointF point);
	}
}
