/*
 * Converts a font designer to and from a single line of text for the property grid. ConvertTo
 * joins style, family, size and weight with the culture's list separator. ConvertFrom splits such
 * a line with the same culture and turns each part into an expression. It then writes the parts
 * into the FontDesigner already held by the edited property and returns that same object rather
 * than a new one.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  sealed class FontItemDesignerConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        return true;
      }

      return base.CanConvertTo(context, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
      {
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        var fnt = value as FontDesigner;
        if (fnt != null)
        {
          // The order is style, family, size, weight, with the list separator at index 4, so with
          // a comma separator the text has the shape "style, family, size, weight"; ConvertFrom
          // reads the parts back in this same order.
          return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}", fnt.FontStyle, fnt.FontFamily, fnt.FontSize,
            fnt.FontWeight, culture.TextInfo.ListSeparator);
        }
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var val = value as string;
      if (val != null)
      {
        // The current value is read from the grid context instead of being created; when there is
        // no property descriptor or the value is not a FontDesigner, the base converter handles
        // the string.
        var fontItemDesigner = context.PropertyDescriptor?.GetValue(context.Instance) as FontDesigner;
        if (fontItemDesigner != null)
        {
          var strValue = val.Trim();
          // Blank or whitespace-only input leaves the font unchanged and returns it as is.
          if (string.IsNullOrEmpty(strValue))
          {
            return fontItemDesigner;
          }
          var valuesFromList = BaseExpandableConverter.GetValuesFromList(strValue, culture);
          // Indexes 0 to 3 follow the order ConvertTo writes; style and weight go through
          // enum-based expression converters and size through the font-size converter.
          var style = EnumExpressionInfoConverter.CreateForEnum(typeof(Tools.Enums.FontStyle)).ConvertFrom(context, culture, valuesFromList[0]) as ExpressionInfo;
          ExpressionInfo info = ExpressionInfo.FromString(valuesFromList[1]);
          // A family that is exactly "Arial" is stored as the expression "Inherit" instead.
          if (info?.ToString() == "Arial")
          {
            info = ExpressionInfo.FromString("Inherit");
          }

          var size = new FontSizeExpressionInfoConverter().ConvertFrom(context, culture, valuesFromList[2]) as ExpressionInfo;
          var weight = EnumExpressionInfoConverter.CreateForEnum(typeof(Tools.Enums.FontWeight)).ConvertFrom(context, culture, valuesFromList[3]) as ExpressionInfo;
          // All four parsed values are passed to Update together, so one typed line replaces
          // style, family, size and weight at once.
          fontItemDesigner.Update(style, info, size, weight);
          return fontItemDesigner;
        }
      }
      return base.ConvertFrom(context, culture, value);
    }
  }
}
