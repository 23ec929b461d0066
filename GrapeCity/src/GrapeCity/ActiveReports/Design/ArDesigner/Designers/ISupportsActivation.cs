/*
 * Contract for a designer that opens over a control item inside a host Control and closes again,
 * raising Opening, Closing and SelectionChanged; SuppressExit is write-only.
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
    bool IsActive { get; }
    bool SuppressExit { set; }
    void OpenDesigner(Control host, IControlItem controlItem);
    void CloseDesigner();
    void CloseImmediate();
  }
}
