/*
 * Designer for an ApplyParametersAction that exposes its parameter list as one Parameters
 * property, with each entry wrapped by DesignApplyParameter through
 * DesignApplyParametersCollection.
 */
#nullable disable
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignApplyParametersAction : ItemDesignerBase<ApplyParametersAction>
  {
    public DesignApplyParametersAction(ApplyParametersAction component) : base(component)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      // The null check above has to come first, because the collection is built from
      // component.Parameters.
      Parameters = new DesignApplyParametersCollection(component.Parameters);
      this.AddProperty(this, x => x.Parameters);
    }

    public DesignApplyParametersCollection Parameters { get; }
  }
}
