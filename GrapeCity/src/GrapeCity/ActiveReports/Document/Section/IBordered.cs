/*
 * Anything with RectangleF bounds; the property is hidden from editor browsing.
 */
#nullable disable
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section;

public interface IBordered
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	RectangleF Bounds { get; }
}
