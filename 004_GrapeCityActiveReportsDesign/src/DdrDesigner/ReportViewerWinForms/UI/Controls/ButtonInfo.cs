using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ButtonInfo : ControlInfo
	{
		/// <summary>
		/// Pixel values come from a fixed constant and do not depend on the screen's resolution.
		/// </summary>
		public ButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}

		private const int _defaultButtonTextPadding = 9;
		/// <summary>
		/// The horizontal and vertical buttons text padding in pixels.
		/// </summary>
		public int ButtonTextPadding => _defaultButtonTextPadding;
	}
}
