/*
 * Collection designer over an ApplyParametersCollection that hands the model items to the base
 * through Initialize and supplies a new DesignApplyParameter as the wrapper for each
 * ApplyParameter.
 */
#nullable disable
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignApplyParametersCollection : DesignCollection<ApplyParameter, DesignApplyParameter>
  {
    public DesignApplyParametersCollection(ApplyParametersCollection items)
    {
      Initialize(items);
    }
    public override DesignApplyParameter CreateDesigner(ApplyParameter item)
    {
      return new DesignApplyParameter(item);
    }
  }
}
