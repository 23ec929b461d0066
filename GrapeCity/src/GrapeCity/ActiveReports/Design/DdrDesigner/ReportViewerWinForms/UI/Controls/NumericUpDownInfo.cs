/*
 * Describes layout for the numeric up-down control. It overrides nothing, so every value comes
 * from the ControlInfo base.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal sealed class NumericUpDownInfo : ControlInfo
	{
		public NumericUpDownInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			:base(serviceProvider, controlRendering)
		{
		}
	}
}
