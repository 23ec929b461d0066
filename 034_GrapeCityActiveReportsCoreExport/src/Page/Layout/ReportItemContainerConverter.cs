/*
 * Lays out a container's children as a flow, then moves the flow and each of its items by the
 * container's Left and Top. The flow also takes the container's width and height.
 */
using System;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal class ReportItemContainerConverter
	{
		public static ILayoutElement Convert(IReportItemContainer reportItemContainer)
		{
			return Convert(reportItemContainer, CancellationToken.None);
		}

		public static ILayoutElement Convert(IReportItemContainer reportItemContainer, CancellationToken cancel)
		{
			IReportItem reportItem = (IReportItem)(object)reportItemContainer;
			LayoutContainer flow = FlowLayout.LayoutAsFlow(((IReportItemContainer)(object)reportItem).ReportItems, cancel);

			// Child offsets are relative to the container, e.g. a child at Left 1in in a container
			// at 2in ends at 3in.
			foreach (ILayoutElement item in flow.Items)
			{
				item.Left += reportItem.Left;
				item.Top += reportItem.Top;
			}

			flow.Left = reportItem.Left;
			flow.Top = reportItem.Top;
			flow.Height = reportItem.Height;
			flow.Width = reportItem.Width;
			return flow;
		}
	}
}
