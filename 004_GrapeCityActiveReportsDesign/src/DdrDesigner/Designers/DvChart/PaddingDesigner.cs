/*
 * Presents the four padding sides of a report Style as designer properties edited as lengths,
 * using the same default-mapping scheme as the font designer. Getters resolve a null or "Inherit"
 * side to DesignerDefaults.Padding. Update stores "Inherit" for any side equal to that default and
 * writes all four sides through the property descriptors in one ComponentUpdate scope.
 * PaddingItemDesignerConverter parses user text into four expressions and hands them to Update.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[RefreshProperties(RefreshProperties.All)]
	class PaddingDesigner : ItemDesignerBase<Style>, IPadding
    {
		public PaddingDesigner(Style component) : base(component)
		{
            // Each side gets a length type converter, a default unit of "pt" and an editor, under
            // Appearance. RefreshProperties.All makes a property grid re-query all properties
            // after an edit.
            ComponentProperty(x => x.PaddingLeft, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<LengthExpressionInfoConverter>)), Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingRight, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<LengthExpressionInfoConverter>)), Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingTop, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<LengthExpressionInfoConverter>)), Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
            ComponentProperty(x => x.PaddingBottom, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<LengthExpressionInfoConverter>)), Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)), new RefreshPropertiesAttribute(RefreshProperties.All));
        }

		public override int GetHashCode()
		{
			// Null sides hash as a two-quote string, and the XOR ignores which side holds which
			// value. So left 1pt with right 2pt hashes the same as left 2pt with right 1pt, though
			// Equals still tells them apart.
			return (Left ?? "\"\"").GetHashCode() ^
				(Right ?? "\"\"").GetHashCode() ^
				(Top ?? "\"\"").GetHashCode() ^
				(Bottom ?? "\"\"").GetHashCode();
		}
		public override bool Equals(object obj)
		{
			var that = obj as PaddingDesigner;
			// Compares resolved sides, so an "Inherit" side equals a side set explicitly to the
			// default padding.
			return that != null
                   && (Left.Equals(that.Left)
                       && Right.Equals(that.Right)
                       && Top.Equals(that.Top)
                       && Bottom.Equals(that.Bottom));
		}

		private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

        /// <summary>
        /// All four sides share one default, DesignerDefaults.Padding.
        /// </summary>
        public ExpressionInfo Left => InheritValueToString(Component.PaddingLeft, (string)DesignerDefaults.Padding);
		public ExpressionInfo Right => InheritValueToString(Component.PaddingRight, (string)DesignerDefaults.Padding);
		public ExpressionInfo Top => InheritValueToString(Component.PaddingTop, (string)DesignerDefaults.Padding);
		public ExpressionInfo Bottom => InheritValueToString(Component.PaddingBottom, (string)DesignerDefaults.Padding);

        public void Update(ExpressionInfo left, ExpressionInfo right, ExpressionInfo top, ExpressionInfo bottom)
        {
            // Default-valued sides are stored as "Inherit" so the style keeps inheriting; null
            // sides are written as null.
            if (left?.ToString() == DesignerDefaults.Padding) left = InheritValue;
            if (right?.ToString() == DesignerDefaults.Padding) right = InheritValue;
            if (top?.ToString() == DesignerDefaults.Padding) top = InheritValue;
            if (bottom?.ToString() == DesignerDefaults.Padding) bottom = InheritValue;
            using (new ComponentUpdate(this))
            {
                var pdc = GetProperties();
                // These descriptor names are the Style property names, the same ones
                // PaddingItemDesignerConverter uses to sort the sub-properties.
                pdc["PaddingLeft"].SetValue(this, left);
                pdc["PaddingRight"].SetValue(this, right);
                pdc["PaddingTop"].SetValue(this, top);
                pdc["PaddingBottom"].SetValue(this, bottom);
            }
        }

		private static string InheritValueToString(ExpressionInfo v, string def)
		{
			if (v == null) v = def;
			// Null and "Inherit" both resolve to def; any other value passes through as its string
			// form.
			return v.ToString() == "Inherit" ? def : v.ToString();
		}

        /// <summary>
        /// Built on an empty Style, so every side reads as the default through the null path.
        /// </summary>
        public static readonly PaddingDesigner DefaultPadding = new PaddingDesigner(new Style());
    }
}
