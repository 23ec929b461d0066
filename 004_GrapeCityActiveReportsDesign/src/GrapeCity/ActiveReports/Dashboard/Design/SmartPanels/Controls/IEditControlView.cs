/*
 * Declares an editor view for a smart panel value. It exposes the displayed value and its type,
 * the hosting control, a desired height, control info and a toggle for the error state.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
	internal interface IEditControlView
	{
		object DisplayedUIValue { get; set; }

		Type DisplayedUIValueType { get; }

		Control Control { get; }

		int DesiredHeight { get; }

		ControlInfo ControlInfo { get; }

		void SetErrorState(bool errorOccurred);
	}
}
