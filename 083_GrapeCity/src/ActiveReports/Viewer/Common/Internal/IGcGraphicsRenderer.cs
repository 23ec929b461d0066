/*
 * Renders onto a GcGraphics surface and receives an image converter service alongside it. The
 * interface is marked as not CLS-compliant.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[System.CLSCompliant(false)]
	public interface IGcGraphicsRenderer
	{
		void Render(GcGraphics graphics, IImageConverterService imageConverter);
	}
}
