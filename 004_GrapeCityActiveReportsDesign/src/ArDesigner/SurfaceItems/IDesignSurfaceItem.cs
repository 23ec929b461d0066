/*
 * Item drawn on a design surface with GDI+, with settable bounds and an attached behavior.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IDesignSurfaceItem
	{
		void Render(Graphics graphics);

		Rectangle Bounds { get; set; }

		IBehavior Behavior { get; }
	}
}
