/*
 * Builds a property-grid view of a report Style for chart parts. A general StyleDesigner is
 * created for the style and its properties are grabbed onto this designer. Font, Padding, Color,
 * TextDecoration and Format are then added by this class itself, each only when hides is null or
 * contains that entry. Color, TextDecoration and Format read and write the wrapped Style directly,
 * while Font and Padding are sub-designers built on the same style.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class StyleDesignerEx : ItemDesignerBase<Style>
  {
    public StyleDesignerEx(Style style, Styles[] hides)
      : base(style)
    {
      // The list passed to StyleDesigner drops the five entries this class adds itself, so that
      // designer never receives them; a null hides is passed on as null.
      this.GrabProperties(new StyleDesigner(style, hides != null
        ? hides.Where(s => s != Styles.Font && s != Styles.Padding && s != Styles.Color && s != Styles.TextDecoration && s != Styles.Format).ToArray()
        : null, false));
      // Each of the five is added when hides is null or names it; for example hides = { Color }
      // adds only Color, while hides = null adds all five.
      if (hides == null || hides.Contains(Styles.Color))
      {
        // Color defaults to Inherit and is edited as a System.Drawing.Color expression, with the
        // color editor and a standard-values list, under localized name and description.
        AddProperty(this, x => x.Color,
                    Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderColor),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
                    Attributes.Get<TypeConverterAttribute>(typeof(Design.Win.Internal.WrappedExpressionConverter<Design.Win.Internal.ColorStandardValuesConverter>)),
                    Attributes.Get<System.ComponentModel.EditorAttribute>(typeof(Design.Win.Internal.ColorTypeEditor)),
                    new DescriptionAttribute(Resources.Ddr.Resources.PropertyColorDescription),
                    new DisplayNameAttribute(Resources.Ddr.Resources.PropertyColor)
        );
      }
      if (hides == null || hides.Contains(Styles.TextDecoration))
      {
        // TextDecoration is edited as an expression over the PageReportModel.TextDecoration enum,
        // using the expression editor and an enum-based converter.
        AddProperty(this, x => x.TextDecoration,
                    Categories.Appearance,
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(PageReportModel.TextDecoration)),
                    Attributes.Get<System.ComponentModel.EditorAttribute>(typeof(Design.Win.Internal.ExpressionInfoTypeEditor)),
                    Attributes.Get<TypeConverterAttribute>(typeof(Win.Internal.WrappedExpressionConverter<EnumExpressionInfoConverter>))
        );
      }
      if (hides == null || hides.Contains(Styles.Font))
      {
        // Font and Padding stay null when their entry is excluded, because they are created only
        // inside these branches.
        Font = new FontDesigner(style);
        AddProperty(this, x => x.Font,
          Categories.Appearance,
          new DefaultValueAttribute(FontDesigner.DefaultFont),
          new TypeConverterAttribute(typeof(FontItemDesignerConverter)),
          new System.ComponentModel.EditorAttribute(typeof(SubItemFontUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))
        );
      }
      if (hides == null || hides.Contains(Styles.Padding))
      {
        Padding = new PaddingDesigner(style);
        AddProperty(this, x => x.Padding,
          Categories.Appearance,
          new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
          new TypeConverterAttribute(typeof(PaddingItemDesignerConverter))
        );
      }
      if (hides == null || hides.Contains(Styles.Format))
      {
        // Format is edited through the format UI editor and a wrapped format expression converter.
        AddProperty(this, x => x.Format,
                    Categories.Appearance,
                    Attributes.Get<TypeConverterAttribute>(typeof(Design.Win.Internal.WrappedExpressionConverter<FormatExpressionInfoConverter>)),
                    Attributes.Get<System.ComponentModel.EditorAttribute>(typeof(FormatUITypeEditor))
        );
      }
    }

    /// <summary>
    /// A single shared ExpressionInfo holds the literal "Inherit" and is used as the default value.
    /// </summary>
    private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

    private static class Defaults
    {
      /// <summary>
      /// BorderColor is the default for the Color property.
      /// </summary>
      public static readonly ExpressionInfo BorderColor = InheritValue;
      public static readonly ExpressionInfo BorderStyle = InheritValue;
      public static readonly ExpressionInfo BorderWidth = InheritValue;
    }

    /// <summary>
    /// These getters and setters go straight to the wrapped Style, so grid edits change it
    /// directly.
    /// </summary>
    public ExpressionInfo Color { get { return Component.Color; } set { Component.Color = value; } }
    public ExpressionInfo TextDecoration { get { return Component.TextDecoration; } set { Component.TextDecoration = value; } }
    public ExpressionInfo Format { get { return Component.Format; } set { Component.Format = value; } }
    public FontDesigner Font { get; set; }
    public PaddingDesigner Padding { get; set; }
  }
}
