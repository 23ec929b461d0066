using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Controls
{
	internal sealed class ScrollablePanel : Panel
	{
		protected override Point ScrollToControl(Control activeControl)
		{
			// Keeps the scroll position unchanged when a child gets focus, rather than jumping to
			// that child.
			return DisplayRectangle.Location; // prevent the panel to scroll the child control into view.
		}
	}
}
