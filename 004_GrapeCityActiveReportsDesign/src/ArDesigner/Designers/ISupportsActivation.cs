/*
 * Contract for an in-place designer that opens inside a parent control for one control item,
 * raises opening, closing and selection events, and closes normally or immediately.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal interface ISupportsActivation
	{
		event EventHandler SelectionChanged;
		event EventHandler Opening;
		event EventHandler<EditModeExitEventArgs> Closing;
		void OpenDesigner(Control parent, IControlItem controlItem);
		bool IsActive { get; }
		bool SuppressExit { set; }
		void CloseDesigner();
		void CloseImmediate();
	}
}
