/*
 * Converts a font designer to and from a single editable text line in a property grid, in the
 * order style, family, size, weight. ConvertTo joins the four parts with the culture's list
 * separator followed by a space. ConvertFrom splits such a line in the same positional order and
 * runs each part through an expression converter. It then writes the results into the font
 * designer the property already holds rather than building a new one. All other cases go to the
 * expandable base converter, which also provides the expansion into sub-properties.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Globalization;

  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.Enterprise.Data.Expressions;

  internal sealed class FontItemDesignerConverter : ExpandableObjectConverter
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
        if (value is FontDesigner fd)
        {
          // With a comma as list separator this yields "style, family, size, weight"; the values
          // are formatted with the invariant culture, and only the separator comes from the given
          // culture.
          return string.Format(
              CultureInfo.InvariantCulture,
              "{0}{4} {1}{4} {2}{4} {3}",
              fd.FontStyle,
              fd.FontFamily,
              fd.FontSize,
              fd.FontWeight,
              culture.TextInfo.ListSeparator);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string s)
      {
        // The current value is read through the context, so conversion from text needs a context
        // whose property descriptor yields a FontDesigner for the instance.
        if (context.PropertyDescriptor?.GetValue(context.Instance) is FontDesigner inst)
        {
          var str = s.Trim();
          // Blank or whitespace input leaves the font as it is.
          if (string.IsNullOrEmpty(str))
          {
            return inst;
          }
          // The parts are taken by position, matching the order ConvertTo writes them in.
          var values = Tools.BaseExpandableConverter.GetValuesFromList(str, culture);

          var fontStyle = Tools.EnumExpressionInfoConverter.CreateForEnum(typeof(Tools.Enums.FontStyle)).ConvertFrom(context, culture, values[0]) as ExpressionInfo;
          var fontFamily = ExpressionInfo.FromString(values[1]);
          // A family entered as Arial is stored as Inherit.
          if (fontFamily?.ToString() == "Arial") fontFamily = ExpressionInfo.FromString("Inherit");
          var fontSize = (new Tools.FontSizeExpressionInfoConverter()).ConvertFrom(context, culture, values[2]) as ExpressionInfo;
          var fontWeight = Tools.EnumExpressionInfoConverter.CreateForEnum(typeof(Tools.Enums.FontWeight)).ConvertFrom(context, culture, values[3]) as ExpressionInfo;

          // Updating in place keeps the same object on the owning property, which is also what
          // gets returned.
          inst.Update(fontStyle, fontFamily, fontSize, fontWeight);
          return inst;
        }
      }
      return base.ConvertFrom(context, culture, value);
    }
  }
}
