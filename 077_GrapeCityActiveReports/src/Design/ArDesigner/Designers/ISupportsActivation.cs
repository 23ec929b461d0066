/*
 * Contract for a designer that opens in place over a report control. Callers open it with the host
 * control and the selected item, can check IsActive or set SuppressExit, and close it through one
 * of two close methods.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Used for designers which opens inplace for report item.
    /// </summary>
    internal interface ISupportsActivation
    {
        event EventHandler SelectionChanged;
        event EventHandler Opening;
        event EventHandler<EditModeExitEventArgs> Closing;
        void OpenDesigner(Control designingControl, IControlItem selectedItem);
        bool IsActive { get; }
        bool SuppressExit { set; }
        void CloseDesigner();
        void CloseImmediate();
    }
}
