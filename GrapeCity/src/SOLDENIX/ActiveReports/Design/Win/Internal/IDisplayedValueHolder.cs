/*
 * Wraps a UI control that shows a value of a given type, with its desired height, control info and
 * a switch for showing an error state.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IDisplayedValueHolder
	{
		object DisplayedUIValue { get; set; }

		Type DisplayedUIValueType { get; }

		Control Control { get; }

		int DesiredHeight { get; }

		ControlInfo ControlInfo { get; }

		void SetErrorState(bool hasError);
	}
}
