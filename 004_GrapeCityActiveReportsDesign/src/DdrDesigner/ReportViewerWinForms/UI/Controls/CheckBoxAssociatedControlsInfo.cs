using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	sealed class CheckBoxAssociatedControlsInfo : AssociatedControlsInfo
	{
		public CheckBoxAssociatedControlsInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}

		/// <summary>
		/// Indent size of controls in associated controls with a header label in pixels.
		/// </summary>
		private const float _controlIndent = .16666666666666666666666666666667f;   // 1/6 inch.
		/// <summary>
		/// Uses the horizontal conversion because the indent is a horizontal offset.
		/// </summary>
		public override int ControlIndent => ControlRendering.InchesToPixelsX(_controlIndent);

		/// <summary>
		/// Zero inches, so associated check boxes sit flush against each other on any screen.
		/// </summary>
		private const float _controlSpacing = 0f;   // 0 inches.
		public override int ControlSpacing => ControlRendering.InchesToPixelsY(_controlSpacing);
	}
}
