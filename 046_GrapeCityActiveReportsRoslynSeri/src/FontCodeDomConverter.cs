/*
 * Turns a font into an inline constructor call with only as many arguments as the font needs. The
 * argument count is set by the last trait that differs from its default, and every argument before
 * that one is filled in as well. Enum values become member references, and other values become
 * typed constants.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class FontCodeDomConverter : CodeDomConverter
  {
    public static readonly FontCodeDomConverter Instance = new FontCodeDomConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var font = (Font) obj;
      // Later checks only raise the count, so the highest non-default trait decides it. A Bold
      // font in Point units, with charset 1 and not vertical, gets 3 arguments (Name, Size,
      // Style). A Regular font in a non-Point unit gets 4, with Regular written explicitly.
      int cnt = 2;
      if (font.Style != FontStyle.Regular)
      {
        cnt = 3;
      }

      if (font.Unit != GraphicsUnit.Point)
      {
        cnt = 4;
      }

      if (font.GdiCharSet != 1)
      {
        cnt = 5;
      }

      if (font.GdiVerticalFont)
      {
        cnt = 6;
      }

      var propertyValues = new object[cnt];
      var constructorSignature = new Type[cnt];
      propertyValues[0] = font.Name;
      constructorSignature[0] = typeof(string);
      propertyValues[1] = font.Size;
      constructorSignature[1] = typeof(float);
      if (cnt > 2)
      {
        propertyValues[2] = font.Style;
        constructorSignature[2] = typeof(FontStyle);
      }

      if (cnt > 3)
      {
        propertyValues[3] = font.Unit;
        constructorSignature[3] = typeof(GraphicsUnit);
      }

      if (cnt > 4)
      {
        propertyValues[4] = font.GdiCharSet;
        constructorSignature[4] = typeof(byte);
      }

      if (cnt > 5)
      {
        propertyValues[5] = font.GdiVerticalFont;
        constructorSignature[5] = typeof(bool);
      }

      // Enum values become Type.Member references; all other values become constants tagged with
      // their runtime type name.
      var args = propertyValues.Select(x =>
      {
        if (x is Enum)
          return (BaseDescriptor) new MemberDescriptor{Name = x.ToString(), Owner = x.GetType().FullName};
        return new ConstDescriptor {Value = x, TypeName = x?.GetType().FullName};
      }).ToArray();
      
      return new ObjectDescriptor
      {
        WritingMode = WritingModes.Inline,
        TypeName = typeof(Font).FullName,
        ConstructorArguments = args
      };
    }
  }
}
