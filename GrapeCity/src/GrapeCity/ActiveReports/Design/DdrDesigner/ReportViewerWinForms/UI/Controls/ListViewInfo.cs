/*
 * Describes layout for the list view control: its height is a fixed 1.14583 inches, turned into
 * vertical pixels by the control renderer.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal class ListViewInfo : ControlInfo
	{
		private const float _listViewHeight = 1.14583f;

		public ListViewInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			:base(serviceProvider, controlRendering)
		{
		}

		public override int Height => this.ControlRendering.InchesToPixelsY(_listViewHeight);
	}
}
