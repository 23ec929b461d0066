/*
 * View around a WinForms Control: it shows a value of a given type, reports the height it wants
 * and switches an error display on or off.
 */
#nullable disable
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

internal interface IEditControlView
{
	object DisplayedUIValue { get; set; }

	Type DisplayedUIValueType { get; }

	Control Control { get; }

	int DesiredHeight { get; }

	void SetErrorState(bool errorStateSet);
}
