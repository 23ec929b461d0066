/*
 * Presents the four font settings of a Style so that the stored value Inherit and the default
 * values are interchangeable. On read, a null or Inherit setting becomes its default: Normal,
 * Arial, 10pt, Normal. Update turns any default back into Inherit, then writes all four settings
 * through the designer's property descriptors inside one ComponentUpdate scope. Equality and
 * hashing use the resolved values, so a style with every font setting inherited equals
 * DefaultFont.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  [RefreshProperties(RefreshProperties.All)]
  internal class FontDesigner : ItemDesignerBase<Style>, IFont
  {
    private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");
    /// <summary>
    /// Serves as the Font property's DefaultValue in StyleDesignerEx. It matches any designer whose
    /// four resolved values equal these.
    /// </summary>
    public static readonly FontDesigner DefaultFont = new FontDesigner(new Style { FontSize = "10pt", FontFamily = "Arial", FontStyle = "Normal", FontWeight = "Normal" });

    public FontDesigner(Style component) : base(component)
    {
      ComponentProperty(x => x.FontStyle, Categories.Appearance,
        new ExpressionBaseTypeAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontStyle)),
        new TypeConverterAttribute(typeof(BaseStyleConverter<FontStyleExpressionInfoConverter>)),
        new EditorAttribute(typeof(ExpressionInfoTypeEditor), typeof(ExpressionInfoUITypeEditor)),
        new RefreshPropertiesAttribute(RefreshProperties.All));
      ComponentProperty(x => x.FontFamily, Categories.Appearance,
        new TypeConverterAttribute(typeof(BaseStyleConverter<FontFamilyExpressionInfoConverter>)),
        new EditorAttribute(typeof(ExpressionInfoTypeEditor), typeof(ExpressionInfoUITypeEditor)),
        new RefreshPropertiesAttribute(RefreshProperties.All));
      ComponentProperty(x => x.FontSize, Categories.Appearance,
        new TypeConverterAttribute(typeof(BaseStyleConverter<FontSizeExpressionInfoConverter>)),
        new EditorAttribute(typeof(ExpressionInfoTypeEditor), typeof(ExpressionInfoUITypeEditor)),
        new RefreshPropertiesAttribute(RefreshProperties.All));
      ComponentProperty(x => x.FontWeight, Categories.Appearance,
        new ExpressionBaseTypeAttribute(typeof(FontWeight)),
        new TypeConverterAttribute(typeof(BaseStyleConverter<FontWeightExpressionInfoConverter>)),
        new EditorAttribute(typeof(ExpressionInfoTypeEditor), typeof(ExpressionInfoUITypeEditor)),
        new RefreshPropertiesAttribute(RefreshProperties.All));
    }

    public override int GetHashCode()
    {
      // XORs the hashes of the four resolved values, so designers that Equals treats as equal hash
      // alike.
      return
        (FontStyle ?? "\"\"").GetHashCode() ^
        (FontFamily ?? "\"\"").GetHashCode() ^
        (FontSize ?? "\"\"").GetHashCode() ^
        (FontWeight ?? "\"\"").GetHashCode();
    }

    public override bool Equals(object o)
    {
      var p = o as FontDesigner;
      if (p == null)
        return false;
      // Compares resolved values, so Inherit and the matching default count as equal. For example,
      // FontSize Inherit on one side and 10pt on the other both read as 10pt.
      return FontStyle.Equals(p.FontStyle)
             && FontFamily.Equals(p.FontFamily)
             && FontSize.Equals(p.FontSize)
             && FontWeight.Equals(p.FontWeight);
    }

    public ExpressionInfo FontStyle => InheritValueToString(Component.FontStyle, "Normal");

    public ExpressionInfo FontFamily => InheritValueToString(Component.FontFamily, "Arial");

    public ExpressionInfo FontSize => InheritValueToString(Component.FontSize, "10pt");

    public ExpressionInfo FontWeight => InheritValueToString(Component.FontWeight, "Normal");

    public void Update(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
    {
      // Defaults are stored as Inherit. A null argument skips the check and is written as null.
      if (fontStyle?.ToString() == "Normal")
        fontStyle = InheritValue;
      if (fontFamily?.ToString() == "Arial")
        fontFamily = InheritValue;
      if (fontSize?.ToString() == "10pt")
        fontSize = InheritValue;
      if (fontWeight?.ToString() == "Normal")
        fontWeight = InheritValue;
      using (new ComponentUpdate(this))
      {
        // Writes go through the descriptors returned by GetProperties, since this class's own font
        // properties are read-only.
        var properties = GetProperties();
        properties["FontStyle"].SetValue(this, fontStyle);
        properties["FontFamily"].SetValue(this, fontFamily);
        properties["FontSize"].SetValue(this, fontSize);
        properties["FontWeight"].SetValue(this, fontWeight);
      }
    }

    private static string InheritValueToString(ExpressionInfo info, string defaultValue)
    {
      // A null setting is treated as the default. For example, FontSize null or Inherit gives
      // 10pt, while 12pt stays 12pt.
      if (info == null)
      {
        info = defaultValue;
      }

      return info.ToString() == "Inherit" ? defaultValue : info.ToString();
    }
  }
}
