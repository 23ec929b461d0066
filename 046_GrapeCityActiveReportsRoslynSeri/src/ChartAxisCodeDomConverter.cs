/*
 * Encodes a chart axis through the base converter. When the Xml read through its AxisBase view is
 * non-null, the descriptor's Xml entry is replaced by a Resource-typed property holding that
 * value; a null Xml leaves the base output unchanged.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class ChartAxisCodeDomConverter : CodeDomConverter
  {
    public static readonly ChartAxisCodeDomConverter Instance = new ChartAxisCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var axis = (Axis)obj;
      if (((AxisBase)axis).Xml != null)
      {
        descr.RemoveProperty("Xml");
        descr.AddProperty(new Property
        {
          Name = "Xml",
          Value = new ConstDescriptor { Value = ((AxisBase)axis).Xml },
          Type = PropertyType.Resource
        });
      }
      return descr;
    }
  }
}
