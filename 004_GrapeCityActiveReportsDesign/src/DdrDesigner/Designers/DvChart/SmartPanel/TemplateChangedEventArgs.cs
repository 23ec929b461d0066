/*
 * Event data holding the selected chart template type in a public field set by the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class TemplateChangedEventArgs : EventArgs
	{
		public DvChartTemplateType SelectedTemplate;

		public TemplateChangedEventArgs(DvChartTemplateType type)
		{
			SelectedTemplate = type;
		}
	}
}
