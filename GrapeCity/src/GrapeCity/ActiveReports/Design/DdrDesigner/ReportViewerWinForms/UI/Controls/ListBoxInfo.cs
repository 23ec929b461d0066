/*
 * Describes layout for the list box control: its height is a fixed 0.666667 inches, turned into
 * vertical pixels by the control renderer.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal sealed class ListBoxInfo : ControlInfo
	{
		private const float _listBoxHeight = 0.666667f;

		public ListBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			:base(serviceProvider, controlRendering)
		{
		}
		public override int Height => this.ControlRendering.InchesToPixelsY(_listBoxHeight);
	}
}
