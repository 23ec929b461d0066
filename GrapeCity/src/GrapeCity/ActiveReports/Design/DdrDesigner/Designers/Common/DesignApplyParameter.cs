/*
 * Wraps an ApplyParameter for property-grid editing and exposes its Name, Type and Value with
 * converters. Committing an edit through IEditableObject fails when the name is empty. The Name
 * converter offers a fixed drop-down of the report's parameter names, and it finds the report
 * through the designer host taken from the grid's context.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
  internal class DesignApplyParameter : ItemDesignerBase<ApplyParameter>, IEditableObject
  {
    public DesignApplyParameter(ApplyParameter component) : base(component)
    {
      // Name goes through the nested converter, so the grid shows a drop-down limited to existing
      // report parameter names.
      ComponentProperty(x => x.Name, new TypeConverterAttribute(typeof(ApplyParameterNameTypeConverter)));
      ComponentProperty(x => x.Type, new TypeConverterAttribute(typeof(EnumConverter)));
      ComponentProperty(x => x.Value, new TypeConverterAttribute(typeof(StringExpressionInfoConverter)));
    }

    public void BeginEdit()
    {
    }

    public void EndEdit()
    {
      // A null or empty name makes the commit throw. BeginEdit and CancelEdit keep no snapshot, so
      // cancelling does not roll back changes already made.
      if (string.IsNullOrEmpty(Component.Name))
      {
        throw new Exception(Resources.Ddr.Resources.DesignApplyParameter_EndEdit_Parameter_name_cannot_be_empty_);
      }
    }

    public void CancelEdit()
    {
    }

    #region Implementation

    private sealed class ApplyParameterNameTypeConverter : StringConverter
    {
      public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        var report = ReportDesignHelpers.GetReportFromServiceProvider(
          ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost);
        var values = report.ReportParameters.Select(by => by.Name).ToArray();
        return new StandardValuesCollection(values);
      }
      /// <summary>
      /// Exclusive values mean only listed names can be picked; a report with no parameters gives
      /// an empty list.
      /// </summary>
      public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
    }

    #endregion
  }
}
