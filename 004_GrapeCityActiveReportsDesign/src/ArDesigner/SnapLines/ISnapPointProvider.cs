/*
 * Supplies two sets of snap points: moving ones derived from the given hit-test points, and fixed
 * ones that need no input.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal interface ISnapPointProvider
	{
		IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoints);

        IEnumerable<SnapPoint> GetFixedPoints();
	}
}
