using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IGdiTextMetrics" /> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GdiTextMetricsService : IGdiTextMetrics
	{
		/// <summary>
		/// The singleton instance
		/// </summary>
		public static readonly IGdiTextMetrics Instance = new GdiTextMetricsService();

		private GdiTextMetricsService()
		{
			// Add this reference to keep System.Drawing.Primitives dll in the output folder
			var _ = typeof(Metafile).AssemblyQualifiedName;
		}

		/// <summary>
		/// Measures the string.
		/// </summary>
		/// <param name="font">The font.</param>
		/// <param name="strText">The string text.</param>
		/// <returns>The size text occupies.</returns>
		public SizeF MeasureString(GrapeCity.ActiveReports.Document.Drawing.Font font, string strText)
		{
			using (var sf = new StringFormat(StringFormat.GenericDefault))
			{
				sf.FormatFlags |=
					// Draw text as is, ie hold all white spaces
					StringFormatFlags.MeasureTrailingSpaces |
					// Fit blackbox to the text.
					StringFormatFlags.FitBlackBox |
					// Lay out only whole lines.
					StringFormatFlags.LineLimit;
				// The 1x1 bitmap only supplies a screen-resolution Graphics to measure with.
				using (var refBmp = new Bitmap(1, 1))
				{
					using (var refGfx = Graphics.FromImage(refBmp))
					{
						// Lines wrap at 48 inches expressed in pixels. The pixel result is divided
						// by dpi to give inches, so 192 px at 96 dpi is 2 in.
						var s = refGfx.MeasureString(strText, font.ToGdi(), (int)(48 * refGfx.DpiX), sf);
						s.Width = s.Width / refGfx.DpiX;
						s.Height = s.Height / refGfx.DpiY;
						return s;
					}
				}
			}
		}
	}
}
