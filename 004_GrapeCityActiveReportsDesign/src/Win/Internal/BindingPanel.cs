/*
 * Base container control that owns a list of disposable subscriptions. Subclasses register them
 * through AddBindings, and ClearBindings or disposal releases them. A static constructor registers
 * two resource types with the embedded resource manager before any instance is built.
 */
using global::GrapeCity.ActiveReports.Design.DataBindingWizard;
using global::GrapeCity.ActiveReports.Design.Resources;
using global::System;
using global::System.Collections.Generic;
using global::System.Windows.Forms;
using global::GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class BindingPanel : ContainerControl
  {
    protected List<IDisposable> Bindings;
    protected readonly ControlFactory Ui;

    static BindingPanel()
    {
      EmbeddedResourceManager.InjectTo(new Type[2]
      {
        typeof (DataBindingWizardResources),
        typeof (CommonResources)
      });
    }

    public BindingPanel(ControlFactory ui)
    {
      this.Bindings = new List<IDisposable>();
      this.Ui = ui;
      this.AccessibleName = this.GetType().Name + "_Panel";
    }

    protected void ClearBindings()
    {
      // Null entries are skipped, so AddBindings may receive nulls. The list is emptied
      // afterwards, so a later call never disposes the same entries twice.
      this.Bindings.ForEach((Action<IDisposable>) (a =>
      {
        if (a == null)
          return;
        a.Dispose();
      }));
      this.Bindings.Clear();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.ClearBindings();
      base.Dispose(disposing);
    }

    protected void AddBindings(params IDisposable[] bindings) => this.Bindings.AddRange((IEnumerable<IDisposable>) bindings);
  }
}
