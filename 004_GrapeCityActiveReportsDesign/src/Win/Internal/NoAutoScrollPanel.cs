using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

/// <summary>
/// Represents a <see cref="Panel" /> that does not scroll to the focused control.
/// </summary>
internal sealed class NoAutoScrollPanel : Panel
{
	/// <summary>
	/// Keeps the current scroll position whenever a child control gets focus.
	/// </summary>
	protected override Point ScrollToControl(Control activeControl) => DisplayRectangle.Location;
}
