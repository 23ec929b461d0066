/*
 * Glyph painted from paint arguments, optionally through a color matrix.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IImageGlyph
	{
		void Paint(PaintEventArgs pe);
		void Paint(PaintEventArgs pe, System.Drawing.Imaging.ColorMatrix colorMatrix);
	}
}
