/*
 * Declares a single contract for painting onto a caller-supplied GDI+ Graphics surface.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	public interface IGraphicsRenderer
	{
		void Render(Graphics graphics);
	}
}
