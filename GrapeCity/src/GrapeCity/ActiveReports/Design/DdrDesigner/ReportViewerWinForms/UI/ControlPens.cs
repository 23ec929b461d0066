/*
 * Creates pens from the shared ControlColors; each property returns a new pen that the caller
 * disposes.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	public class ControlPens
	{
		private readonly ControlColors _colors;

		public ControlPens(ControlColors colors)
		{
			_colors = colors;
		}

		public Pen SelectedText => new Pen(_colors.SelectedText);

		public Pen ControlDark => new Pen(_colors.ControlDark);
	}
}
