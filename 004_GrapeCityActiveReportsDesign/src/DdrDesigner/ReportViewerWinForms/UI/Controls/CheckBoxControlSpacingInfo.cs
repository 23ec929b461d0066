/*
 * Supplies check box spacing in pixels by converting fixed inch constants through
 * ControlRendering.InchesToPixelsY, so every value follows the renderer's vertical resolution.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	sealed class CheckBoxControlSpacingInfo : ControlSpacingInfo
	{
		public CheckBoxControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}

		private const float _betweenHeaderLabel = .083333333333333333333333333333333f; // 1/12
		public override int BetweenHeaderLabel => ControlRendering.InchesToPixelsY(_betweenHeaderLabel);

		private const float _betweenStandardControls = 0f;
		/// <summary>
		/// Groups of associated controls are separated by 1/16 inch, declared just below, while
		/// standard controls get no spacing at all.
		/// </summary>
		public override int BetweenAssociatedControlGroups => ControlRendering.InchesToPixelsY(_betweenAssociatedControls);
		private const float _betweenAssociatedControls = .06250f;  // 1/16
		public override int BetweenStandardControls => ControlRendering.InchesToPixelsY(_betweenStandardControls);
	}
}
