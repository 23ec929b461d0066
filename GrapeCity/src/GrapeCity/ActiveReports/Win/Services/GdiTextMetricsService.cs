using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using gdi = System.Drawing;
using StringFormat = System.Drawing.StringFormat;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// GDI+ based service for computing text metrics.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	#pragma warning disable CS1591
	public sealed class GdiTextMetricsService : IGdiTextMetrics
	{
		private GdiTextMetricsService()
		{
			// ReSharper disable once UnusedVariable
			var dummy = typeof(Metafile).AssemblyQualifiedName;//force reference to GDI+
		}
		
		public static readonly IGdiTextMetrics Instance = new GdiTextMetricsService();

		/// <summary>
		/// Measure the width and height of the given string in inches.
		/// </summary>
		/// <remarks>
		/// Methods measures with a StringFormat.GenericDefault plus the FitBlackBox,
		/// MeasureTrailingSpaces and LineLimit flags.
		/// </remarks>
		public SizeF MeasureString(GrapeCity.ActiveReports.Document.Drawing.Font font, string strText)
		{
			using (var stringFormat = new StringFormat(StringFormat.GenericDefault))
			{
				stringFormat.FormatFlags |= StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces |
				                            StringFormatFlags.LineLimit;

				// A 1x1 bitmap only supplies a Graphics with screen DPI for measuring.
				using (var bitmap = new Bitmap(1, 1))
				using (var graphics = Graphics.FromImage(bitmap))
				{
					// Layout width is 48 inches in device pixels, so lines wrap only past 48
					// inches.
					var sizf = graphics.MeasureString(strText, FontExtensions.ToGdi(font), (int)(48f * graphics.DpiX), stringFormat);
					// Pixels divided by DPI give inches; for example 192 pixels at 96 dpi is 2
					// inches.
					sizf.Width = sizf.Width / graphics.DpiX;
					sizf.Height = sizf.Height / graphics.DpiY;
					return sizf;
				}
			}
		}
	}
	#pragma warning restore CS1591
}
