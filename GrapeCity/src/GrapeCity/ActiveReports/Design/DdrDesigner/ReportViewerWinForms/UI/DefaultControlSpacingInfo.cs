/*
 * A concrete spacing info that keeps every default distance from ControlSpacingInfo unchanged.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	internal sealed class DefaultControlSpacingInfo : ControlSpacingInfo
	{
		public DefaultControlSpacingInfo(IServiceProvider a, IControlRendering b)
			: base(a, b)
		{
		}
	}
}
