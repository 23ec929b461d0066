using System;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer
	{
		/// <summary>
		/// Raised when <see cref="ToolPanel"/> is set to other buttons (OnToolPanelChanged raises it
		/// through the handler field).
		/// </summary>
		internal event EventHandler ToolPanelChanged
		{
			add => toolPanelChangedHandler += value;
			remove => toolPanelChangedHandler -= value;
		}
	}
}
