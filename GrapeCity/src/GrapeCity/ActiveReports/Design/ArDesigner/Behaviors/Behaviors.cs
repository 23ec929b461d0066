/*
 * Defines how surface behaviors receive input and how a host routes it. A behavior handles mouse
 * events against the Glyph under the pointer, plus drag, feedback, command key and key events. The
 * host can capture a behavior, release it, or ask whether it holds capture.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
  internal interface IBehaviorsHost
  {
    void Capture(IBehavior behavior, bool lockToDesignSurface);
    void Release(IBehavior behavior);
    bool IsCaptured(IBehavior behavior);
  }

  internal interface IBehavior
  {
    void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e);
    void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e);
    void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e);
    void OnDoubleClick(Glyph glyph, BehaviorEventArgs e);

    void OnDragEnter(BehaviorDragEventArgs e);
    void OnDragOver(BehaviorDragEventArgs e);
    void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e);
    void OnDragLeave(BehaviorEventArgs e);
    void OnDragDrop(BehaviorDragEventArgs e);
    void OnCommandKey(BehaviorCommandKeyArgs e);
    void OnKeyDown(KeyEventArgs e);
    void OnKeyUp(KeyEventArgs e);
  }
}
