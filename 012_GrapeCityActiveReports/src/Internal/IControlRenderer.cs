using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// A section report control that draws its own content (declared nowhere; written from its callers:
	/// ARControl draws a control that implements it through it, Shape implements it).
	/// </summary>
	internal interface IControlRenderer
	{
		void Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos, GraphicsCache gcGraphicsCache);
	}
}
