/*
 * Encodes a chart area through the base converter. When its Xml is non-null, the Xml entry is
 * replaced by a property of type Resource that holds the same value; a null Xml leaves the base
 * output unchanged.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class ChartAreaCodeDomConverter : CodeDomConverter
  {
    public static readonly ChartAreaCodeDomConverter Instance = new ChartAreaCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var chartArea = (ChartArea)obj;
      if (chartArea.Xml != null)
      {
        descr.RemoveProperty("Xml");
        descr.AddProperty(new Property
        {
          Name = "Xml",
          Value = new ConstDescriptor { Value = chartArea.Xml },
          Type = PropertyType.Resource
        });
      }
      return descr;
    }
  }
}
