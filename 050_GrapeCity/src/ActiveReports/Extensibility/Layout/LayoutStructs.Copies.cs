using System;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Layout {
	public static class LayoutPageExtensions {
		public static RectangleF CalculateEvaluationBounds(this ILayoutPage page,
			EvalPosition evalPosition = EvalPosition.Bottom, bool excludeMargins = false) {
			// The cast throws InvalidCastException for any ILayoutPage that is not a RenderedPage.
			var layoutPage = (RenderedPage)page;
			// Bottom places the band 1440 units above the page's bottom edge. Otherwise it sits
			// 360 units below the top margin.
			float top = (evalPosition == EvalPosition.Bottom) ? layoutPage.Height - 1440f :
				360f + layoutPage.TopMargin;
			float left = layoutPage.LeftMargin;
			float width = layoutPage.Width - layoutPage.LeftMargin - layoutPage.RightMargin;

			if (excludeMargins) {
				// Shifts top into coordinates measured without the margins. For Bottom the bottom
				// margin is also taken off, while width still excludes both side margins.
				top -= layoutPage.TopMargin;
				if (evalPosition == EvalPosition.Bottom) {
					top -= layoutPage.BottomMargin;
				}
				left = 0.0f;
			}
			// A short page or large margins can push top negative, so it is clamped to the page
			// edge.
			if (top <= 0) {
				top = 0;
			}
			// The band height is always the same, whatever the page size.
			return new RectangleF(left, top, width, 864.00006f);
		}
	}
}
