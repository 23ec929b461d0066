/*
 * Maps section pen styles to GcGraphics dash styles; Double becomes Solid, since
 * LineAndRoundRectExtensions draws it as two solid strokes.
 */
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class PenStyleConverter
	{
		public static GrapeCity.Documents.Drawing.DashStyle ToGcDoc(this Document.Section.PenStyles dashStyle)
		{
			switch (dashStyle)
			{
				case Document.Section.PenStyles.Solid:
				case Document.Section.PenStyles.Double:
					return GrapeCity.Documents.Drawing.DashStyle.Solid;
				case Document.Section.PenStyles.DashDot:
					return GrapeCity.Documents.Drawing.DashStyle.DashDot;
				case Document.Section.PenStyles.Dot:
					return GrapeCity.Documents.Drawing.DashStyle.Dot;
				case Document.Section.PenStyles.DashDotDot:
					return GrapeCity.Documents.Drawing.DashStyle.DashDotDot;
				case Document.Section.PenStyles.Dash:
					return GrapeCity.Documents.Drawing.DashStyle.Dash;
			}
			// Reached for any style not listed above, including values outside the enum.
			return GrapeCity.Documents.Drawing.DashStyle.Solid;
		}
	}
}
