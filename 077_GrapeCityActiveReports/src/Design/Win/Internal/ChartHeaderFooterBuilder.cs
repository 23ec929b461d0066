/*
 * Adds a chart footer and a centered, vertically middle-aligned header, each with a default
 * padding style.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	internal static class ChartHeaderFooterBuilder
	{
		internal static void AddFooter(Chart chart)
		{
			bool flag = chart == null;
			if (!flag)
			{
				// An existing footer is kept as it is, while AddHeader always replaces the header.
				bool flag2 = chart.Footer == null;
				if (flag2)
				{
					chart.Footer = ChartFactory.CreateFooterHeader();
					chart.Footer.Style = ChartStyleFactory.CreateDefaultFooterStyle();
				}
			}
		}

		internal static void AddHeader(Chart chart, string title)
		{
			bool flag = chart == null;
			if (!flag)
			{
				chart.Header = ChartFactory.CreateFooterHeader();
				chart.Header.VAlign = VAlign.Middle;
				// The title is passed through CaseSplitter.Convert; the report builder passes the
				// dataset name here.
				chart.Header.Title = CaseSplitter.Convert(title);
				chart.Header.HAlign = HAlign.Center;
				chart.Header.Style = ChartStyleFactory.CreateDefaultHeaderStyle();
			}
		}
	}
}
