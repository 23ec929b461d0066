/*
 * Exposes the start and end points of a line control as floats.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface ILineControlItem
	{
		PointF StartPoint { get; }
		PointF EndPoint { get; }
	}
}
