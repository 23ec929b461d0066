/*
 * Gives the aggregate encoding property a modal "..." editor in the property grid. EditValue finds
 * the AggregateEncodingDesigner behind the selected component, runs the data explorer's Edit
 * command on that designer's Parent with its _type, and then returns the item's Action to the
 * grid.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal partial class AggregateEncodingDesigner : ItemDesignerBase<AggregateEncoding>, IReportItemChild
  {
    private class AggregateEncodingActionUITypeEditor : UITypeEditor
    {
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext c)
      {
        return UITypeEditorEditStyle.Modal;
      }

      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
        if (!(context?.Instance is IComponent c))
          return base.EditValue(context, provider, value);

        var current = Services.UI.PropertyItemProvider.Create(c);
        // The Edit command needs this designer's Parent and _type, so any other selected component
        // is treated as an error.
        if (!(current.CurrentComponent is AggregateEncodingDesigner designer))
        {
          throw new Exception("Invalid current component.");
        }

        current.ExecuteCommand(DataExplorerCommands.Edit, designer.Parent, new[] { designer._type }, out _);

        // When the instance is a ReportItem, its Action is returned; otherwise the grid keeps the
        // value it passed in.
        var item = context.Instance as ReportItem;
        return item != null ? item.Action : value;
      }
    }
  }
}
