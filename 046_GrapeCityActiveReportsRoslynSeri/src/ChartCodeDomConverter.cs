/*
 * Encodes a chart control through the control converter, then moves BackdropOptions,
 * ChartBorderOptions and GridLayoutOptions into Resource-typed properties, each only when it is
 * non-null. Every call also sets the shared serialization state to use a ComponentResourceManager,
 * even when none of the three was moved.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class ChartCodeDomConverter : ARControlDomConverter
  {
    public static readonly ChartCodeDomConverter Instance = new ChartCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var ch = (SectionReportModel.ChartControl)obj;
      if (ch.BackdropOptions != null)
      {
        // The entry is removed before the resource version is added, so one entry per name
        // remains.
        descr.RemoveProperty("BackdropOptions");
        descr.AddProperty(new Property
        {
          Name = "BackdropOptions",
          Value = new ConstDescriptor { Value = ch.BackdropOptions },
          Type = PropertyType.Resource
        });
      }

      if (ch.ChartBorderOptions != null)
      {
        descr.RemoveProperty("ChartBorderOptions");
        descr.AddProperty(new Property
        {
          Name = "ChartBorderOptions",
          Value = new ConstDescriptor { Value = ch.ChartBorderOptions },
          Type = PropertyType.Resource
        });
      }

      if (ch.GridLayoutOptions != null)
      {
        descr.RemoveProperty("GridLayoutOptions");
        descr.AddProperty(new Property
        {
          Name = "GridLayoutOptions",
          Value = new ConstDescriptor { Value = ch.GridLayoutOptions },
          Type = PropertyType.Resource
        });
      }

      // This state is set for every chart and lives on the manager, so it affects the whole
      // serialization run, not only this descriptor.
      ctx.Manager.State.ResourceManagerType = ResourceManagerType.ComponentResourceManager;
      return descr;
    }
  }
}
