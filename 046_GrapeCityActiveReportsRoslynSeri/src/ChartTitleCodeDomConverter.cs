/*
 * Encodes a chart title through the base converter. When its Xml is non-null, the Xml entry is
 * replaced by a Resource-typed property that holds the same value; a null Xml leaves the base
 * output unchanged.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class ChartTitleCodeDomConverter : CodeDomConverter
  {
    public static readonly ChartTitleCodeDomConverter Instance = new ChartTitleCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var descr = (ObjectDescriptor)base.Encode(ctx, obj);
      var title = (Title)obj;
      if (title.Xml != null)
      {
        descr.RemoveProperty("Xml");
        descr.AddProperty(new Property
        {
          Name = "Xml",
          Value = new ConstDescriptor { Value = title.Xml },
          Type = PropertyType.Resource
        });
      }
      return descr;
    }
  }
}
