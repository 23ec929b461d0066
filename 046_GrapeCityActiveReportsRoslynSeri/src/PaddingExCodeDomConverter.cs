/*
 * Writes a PaddingEx as an inline constructor call with Left, Top, Right and Bottom as arguments,
 * and builds the descriptor from scratch without the base encoding.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class PaddingExCodeDomConverter : CodeDomConverter
  {
    public static readonly PaddingExCodeDomConverter Instance = new PaddingExCodeDomConverter();
	
    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var pad = (PaddingEx) obj;
	  
      var newDescr = new ObjectDescriptor();
      newDescr.TypeName = typeof(PaddingEx).FullName;
      // The argument order Left, Top, Right, Bottom must line up with the PaddingEx constructor
      // being called; swapping entries would shift the sides in the generated code.
      newDescr.ConstructorArguments = new BaseDescriptor[]
      {
        new ConstDescriptor{ Value = pad.Left},
        new ConstDescriptor{ Value = pad.Top},
        new ConstDescriptor{ Value = pad.Right},
        new ConstDescriptor{ Value = pad.Bottom}
      };
	  
      newDescr.WritingMode = WritingModes.Inline;
      return newDescr;
    }
  }
}
