/*
 * View of a section that highlights the given controls, clears that highlighting and lists its
 * control views.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface ISectionItemView
	{
		void HighlightControls(IEnumerable<IControlItem> controls);
		void RemoveHighlight();

		IEnumerable<IControlItemView> ControlViews { get; }
	}
}
