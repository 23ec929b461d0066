using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{	
	/// <summary> notification of a changed color </summary>
	internal delegate void ChangeEventHandler(object sender, ColorChangedEventArgs e);

	/// <summary> notification of a selection in the grid </summary>
	internal delegate void SelectEventHandler(object sender, GridSizeChangedEventArgs e);

	/// <summary> notification of an addition to the grid </summary>
	internal delegate void AddEventHandler(object sender, GridSizeChangedEventArgs e);

	/// <summary> plain notification </summary>
	internal delegate void NotifyEventHandler(object sender, EventArgs e);

	/// <summary> notification carrying the template object </summary>
	internal delegate void TemplateEventHandler(object sender, object templateObject);

	/// <summary> notification of a changed panel state </summary>
	internal delegate void NodeEventHandler(object sender, PanelStateEventArgs e);
}
