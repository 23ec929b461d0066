/*
 * Writes a CornersRadius as a single inline constructor call instead of property assignments, and
 * builds the descriptor from scratch without the base encoding.
 */
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class CornerRadiusCodeDomConverter : CodeDomConverter
  {
    public static readonly CornerRadiusCodeDomConverter Instance = new CornerRadiusCodeDomConverter();
	
    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var cr = (CornersRadius) obj;
	  
      var newDescr = new ObjectDescriptor();
      newDescr.TypeName = typeof(CornersRadius).FullName;
      newDescr.WritingMode = WritingModes.Inline;
      // The argument order is Default, TopLeft, TopRight, BottomLeft, BottomRight, and it must
      // line up with the five-parameter CornersRadius constructor being called; changing the order
      // would swap corners in the generated code.
      newDescr.ConstructorArguments = new BaseDescriptor[]
      {
        new ConstDescriptor{ Value = cr.Default},
        new ConstDescriptor{ Value = cr.TopLeft},
        new ConstDescriptor{ Value = cr.TopRight},
        new ConstDescriptor{ Value = cr.BottomLeft},
        new ConstDescriptor{ Value = cr.BottomRight}
      };
      return newDescr;
    }
  }
}
