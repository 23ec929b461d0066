/*
 * Exposes the four font properties of a report Style as designer properties, each with a type
 * converter and an editor, and maps between stored values and displayed defaults. Reading a
 * property turns a missing or "Inherit" value into a fixed default ("Normal", "Arial", "10pt",
 * "Normal"). Update does the reverse: it stores "Inherit" for any argument equal to its default,
 * then writes all four values through the property descriptors inside one ComponentUpdate scope.
 * Equality and hashing use the resolved values, so a stored "Inherit" and an explicit default
 * compare equal.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[RefreshProperties(RefreshProperties.All)]
	class FontDesigner : ItemDesignerBase<Style>, IFont
	{

		public FontDesigner(Style component) : base(component)
		{
            // Each call passes a Style font property with the Appearance category and its
            // attributes. RefreshProperties.All makes a property grid re-read every property after
            // this one changes.
            ComponentProperty(x => x.FontStyle, Categories.Appearance, new ExpressionBaseTypeAttribute(typeof(FontStyle)), new TypeConverterAttribute(typeof(TypeConverterWrapper<FontStyleExpressionInfoConverter>)), new EditorAttribute(typeof(FontSizeUITypeEditor), typeof(ExpressionInfoUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.FontFamily, Categories.Appearance, new TypeConverterAttribute(typeof(TypeConverterWrapper<FontFamilyExpressionInfoConverter>)), new EditorAttribute(typeof(FontSizeUITypeEditor), typeof(ExpressionInfoUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.FontSize, Categories.Appearance, new TypeConverterAttribute(typeof(TypeConverterWrapper<FontSizeExpressionInfoConverter>)), new EditorAttribute(typeof(FontSizeUITypeEditor), typeof(ExpressionInfoUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.FontWeight, Categories.Appearance, new ExpressionBaseTypeAttribute(typeof(FontWeight)), new TypeConverterAttribute(typeof(TypeConverterWrapper<FontWeightExpressionInfoConverter>)), new EditorAttribute(typeof(FontSizeUITypeEditor), typeof(ExpressionInfoUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
        }

		public override int GetHashCode()
		{
			// Null values hash as the literal two-quote string. The four hashes are XORed, so the
			// result does not depend on which property holds which value.
			return (FontStyle ?? "\"\"").GetHashCode() ^
				(FontFamily ?? "\"\"").GetHashCode() ^
				(FontSize ?? "\"\"").GetHashCode() ^
				(FontWeight ?? "\"\"").GetHashCode();
		}
		public override bool Equals(object obj)
		{
			var that = obj as FontDesigner;
			// Compares resolved values, matching GetHashCode. For example, a Style holding
			// "Inherit" for FontWeight equals one holding "Normal".
			return that != null
                   && (FontStyle.Equals(that.FontStyle)
                       && FontFamily.Equals(that.FontFamily)
                       && FontSize.Equals(that.FontSize)
                       && FontWeight.Equals(that.FontWeight));
		}

		private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

		/// <summary>
		/// Example: a null or "Inherit" FontSize reads as "10pt", while "12pt" reads unchanged.
		/// </summary>
		public ExpressionInfo FontStyle => InheritValueToString(Component.FontStyle, "Normal");
		public ExpressionInfo FontFamily => InheritValueToString(Component.FontFamily, "Arial");
		public ExpressionInfo FontSize => InheritValueToString(Component.FontSize, "10pt");
		public ExpressionInfo FontWeight => InheritValueToString(Component.FontWeight, "Normal");

		public void Update(ExpressionInfo fontStyle, ExpressionInfo fontFamily, ExpressionInfo fontSize, ExpressionInfo fontWeight)
		{
			// A value equal to its default is stored as "Inherit" rather than literally. A null
			// argument skips the check and is written as null.
			if (fontStyle?.ToString() == "Normal") fontStyle = InheritValue;
			if (fontFamily?.ToString() == "Arial") fontFamily = InheritValue;
			if (fontSize?.ToString() == "10pt") fontSize = InheritValue;
			if (fontWeight?.ToString() == "Normal") fontWeight = InheritValue;
			// All four writes go through the property descriptors inside one ComponentUpdate
			// scope, rather than being set on Component directly.
			using (new ComponentUpdate(this))
			{
				var pdc = GetProperties();
				pdc["FontStyle"].SetValue(this, fontStyle);
				pdc["FontFamily"].SetValue(this, fontFamily);
				pdc["FontSize"].SetValue(this, fontSize);
				pdc["FontWeight"].SetValue(this, fontWeight);
			}

		}

		private static string InheritValueToString(ExpressionInfo v, string def)
		{
			// Null and "Inherit" both yield def; any other value is returned as its string form.
			if (v == null) v = def;
			return v.ToString() == "Inherit" ? def : v.ToString();
		}

        /// <summary>
        /// Sets the defaults explicitly. Its getters return the same values that a Style set to
        /// "Inherit" or left empty would.
        /// </summary>
        public static readonly FontDesigner DefaultFont = new FontDesigner(new Style()
        {
            FontSize = "10pt",
            FontFamily = "Arial",
            FontStyle = "Normal",
            FontWeight = "Normal"
        });

	}
}
