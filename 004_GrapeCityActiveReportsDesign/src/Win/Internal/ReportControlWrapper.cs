/*
 * Wraps a report control held as a plain IComponent, so designer code can treat it as a component
 * and still reach ARControl members. Site and disposal pass straight through to the wrapped
 * component. Name, Top, Left and the z-order calls go through ReflectionHelper with an expression
 * naming the ARControl member, so the wrapped object is never cast here.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.SectionReportModel;

#nullable disable
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ReportControlWrapper : IComponent, IDisposable
  {
    public readonly IComponent Component;

    public ReportControlWrapper(IComponent control) => this.Component = control;

    public void Dispose()
    {
      // The wrapped component is disposed before Disposed fires, so handlers see it already
      // disposed. A null component is skipped, and the event still fires.
      IComponent component = this.Component;
      if (component != null)
        component.Dispose();
      EventHandler disposed = this.Disposed;
      if (disposed == null)
        return;
      disposed(this, EventArgs.Empty);
    }

    public ISite Site
    {
      get
      {
        IComponent component = this.Component;
        // With no wrapped component, Site reads as null and assignments are ignored.
        return component != null ? component.Site : null;
      }
      set
      {
        IComponent component = this.Component;
        if (component == null)
          return;
        component.Site = value;
      }
    }

    public event EventHandler Disposed;

    public string Name
    {
      get
      {
        ARControl control = null;
        // The lambda's captured local is null. The expression names the member, and Component is
        // passed separately as the object to read.
        return ReflectionHelper.GetPropertyValue<ARControl, string>(this.Component, (Expression<Func<ARControl, string>>) (_ => control.Name));
      }
    }

    public float Top
    {
      get
      {
        ARControl control = null;
        return ReflectionHelper.GetPropertyValue<ARControl, float>(this.Component, (Expression<Func<ARControl, float>>) (_ => control.Top));
      }
    }

    public float Left
    {
      get
      {
        ARControl control = null;
        return ReflectionHelper.GetPropertyValue<ARControl, float>(this.Component, (Expression<Func<ARControl, float>>) (_ => control.Left));
      }
    }

    public void BringToFront()
    {
      ARControl control = null;
      // The argument array is empty because BringToFront takes no parameters. SendToBack follows
      // the same pattern.
      ReflectionHelper.CallMethod<ARControl>(this.Component, (Expression<Action<ARControl>>) (_ => control.BringToFront()), new object[0]);
    }

    public void SendToBack()
    {
      ARControl control = null;
      ReflectionHelper.CallMethod<ARControl>(this.Component, (Expression<Action<ARControl>>) (_ => control.SendToBack()), new object[0]);
    }
  }
}
