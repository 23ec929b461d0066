/*
 * Names which part of a cross control view is meant, top, middle or bottom, with None as the zero
 * default.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
	internal enum CrossControlViewPart
	{
		None,
		Top,
		Middle,
		Bottom
	}
}
