/*
 * Holds four float edge sizes, left, right, top and bottom, as public fields.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class Margins2
	{
		public Margins2()
		{
		}

		public float Left;
		public float Right;
		public float Top;
		public float Bottom;
	}
}
