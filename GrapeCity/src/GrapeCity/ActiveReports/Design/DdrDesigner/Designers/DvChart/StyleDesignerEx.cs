/*
 * Builds the property-grid view of a Style for chart elements, showing only the requested style
 * groups, or all of them when styles is null. Most groups are copied from a StyleDesigner. Color,
 * TextDecoration, Font and Padding are added here instead. Font and Padding are nested designers
 * on the same Style, shown as expandable items.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
  internal sealed class StyleDesignerEx : ItemDesignerBase<Style>
  {
    private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

    private static class Defaults
    {
      public static readonly ExpressionInfo BorderColor = InheritValue;
      public static readonly ExpressionInfo BorderStyle = InheritValue;
      public static readonly ExpressionInfo BorderWidth = InheritValue;
    }

    public StyleDesignerEx(Style component, params Styles[] styles) : base(component)
    {
      // The four groups handled below are filtered out before StyleDesigner is built, so they do
      // not appear twice. A null styles array is passed on as null.
      this.GrabProperties(new StyleDesigner(component, styles?.Where(by=>by != Styles.Font && by != Styles.Padding && by != Styles.Color && by != Styles.TextDecoration).ToArray(), false));

      if (styles == null || styles.Contains(Styles.Color))
      {
        // Color's default value is the Inherit expression.
        AddProperty(
          this, x => x.Color,
          Categories.Appearance,
          Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderColor),
          Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
          Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<ColorStandardValuesConverter>)),
          Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)),
          new DescriptionAttribute(Resources.PropertyColorDescription),
          new DisplayNameAttribute(Resources.PropertyColor));
      }

      if (styles == null || styles.Contains(Styles.TextDecoration))
      {
        AddProperty(
          this, x => x.TextDecoration,
          Categories.Appearance,
          Attributes.Get<ExpressionBaseTypeAttribute>(typeof(TextDecoration)),
          Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
          Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
      }

      if (styles == null || styles.Contains(Styles.Font))
      {
        // Font stays null unless the Font group is requested. The nested designer edits the same
        // Style instance.
        this.Font = new FontDesigner(component);

        // DefaultFont matches through FontDesigner.Equals, so any font whose resolved settings are
        // Normal, Arial, 10pt, Normal counts as the default.
        AddProperty(
            this,
            x => x.Font,
            Categories.Appearance,
            new DefaultValueAttribute(FontDesigner.DefaultFont),
            new TypeConverterAttribute(typeof(FontItemDesignerConverter)),
            new EditorAttribute(typeof(SubItemFontUITypeEditor), typeof(UITypeEditor)));
      }

      if (styles == null || styles.Contains(Styles.Padding))
      {
        // Padding likewise stays null unless it is requested.
        this.Padding = new PaddingDesigner(component);

        AddProperty(
            this,
            x => x.Padding,
            Categories.Appearance,
            new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
            new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
      }
    }

    /// <summary>
    /// Color and TextDecoration pass values straight to the Style, with no Inherit mapping.
    /// </summary>
    public ExpressionInfo Color
    {
      get { return Component.Color; }
      set { Component.Color = value; }
    }

    public ExpressionInfo TextDecoration
    {
      get { return Component.TextDecoration; }
      set { Component.TextDecoration = value; }
    }

    public FontDesigner Font { get; set; }

    public PaddingDesigner Padding { get; set; }
  }
}
