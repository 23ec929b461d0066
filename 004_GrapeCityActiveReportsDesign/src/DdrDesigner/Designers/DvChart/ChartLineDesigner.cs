/*
 * Exposes a chart line's color, style and width as expression-valued properties in the Border
 * category, and each property reads and writes straight through to the wrapped Line. Constructor
 * flags change the defaults. One flag gives color an empty default and turns an inherited color
 * into an empty string. Another turns an inherited style into a solid one. A third adds a palette
 * hint to the color description. The IMappedStyleDesigner members map each of the three property
 * descriptors to a parent property of the same name and give every descriptor the style name
 * "Default".
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    class ChartLineDesigner : ItemDesignerBase<Line>, IMappedStyleDesigner
    {
        /// <summary>
        /// One shared "Inherit" expression, built once, serves as the default for color, style and
        /// width.
        /// </summary>
        private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");
        private static class Defaults {
            public static readonly ExpressionInfo BorderColor = InheritValue;
            public static readonly ExpressionInfo BorderStyle = InheritValue;
            public static readonly ExpressionInfo BorderWidth = InheritValue;
        };

        /// <summary>
        /// The optional flags let callers that want an empty color, a solid line or a palette hint
        /// reuse this designer, and with all flags false every property defaults to "Inherit".
        /// </summary>
        public ChartLineDesigner(Line component, bool defaultColorIsEmpty = false, bool defaultStyleIsSolid = false, bool paletteColorsDescription = false) : base(component)
        {
            // styles
            AddProperty(this, x => this.Color, Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(defaultColorIsEmpty ? ExpressionInfo.EmptyString : Defaults.BorderColor),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<ColorExpressionInfoConverter>)),
                Attributes.Get<EditorAttribute>(typeof(ColorExpressionEditor)),
                new DescriptionAttribute(Resources.PropertyLineColorDescription + (paletteColorsDescription ? Resources.LeaveEmptyToApplyPalette : "")),
                new DisplayNameAttribute(Resources.PropertyLineColor));

            // A style or color is replaced only when it is still inherited, so a value the user
            // has set explicitly is kept. The Color property is registered before this step, with
            // its default already chosen from defaultColorIsEmpty.
            if (component.Style.IsInheritedValue() && defaultStyleIsSolid)
                component.Style = ExpressionInfo.FromString("Solid");
            if (component.Color.IsInheritedValue() && defaultColorIsEmpty)
                component.Color = ExpressionInfo.EmptyString;

            AddProperty(this, x => this.Style, Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderStyle),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.LineStyle)),
                Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<EnumExpressionInfoConverter>)),
                Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)),
                new DescriptionAttribute(Resources.PropertyLineStyleDescription),
                new DisplayNameAttribute(Resources.PropertyLineStyle));

            // Width uses a length converter with points as the default unit, so a bare number such
            // as 2 is read as 2pt.
            AddProperty(this, x => x.Width, Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderWidth),
                Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), 
                Attributes.Get<EditorAttribute>(typeof(FontSizeUITypeEditor)),
                new DescriptionAttribute(Resources.PropertyLineWidthDescription),
                new DisplayNameAttribute(Resources.PropertyLineWidth));
        }

        /// <summary>
        /// The three properties hold no state of their own, and Visible serialization makes the
        /// designer save the Line's values through them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Color
        {
            get => Component.Color;
            set => Component.Color = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Width
        {
            get => Component.Width;
            set => Component.Width = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Style
        {
            get => Component.Style;
            set => Component.Style = value;
        }

        /// <summary>
        /// Each of Color, Style and Width maps to itself, and any other descriptor name throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetParentPropertyName(PropertyDescriptor prop)
        {
            switch (prop.Name)
            {
                case nameof(Color): return nameof(Color);
                case nameof(Style): return nameof(Style);
                case nameof(Width): return nameof(Width);
                default: throw new ArgumentOutOfRangeException(nameof(prop));
            }
        }

        /// <summary>
        /// Every descriptor maps to the same style name, "Default", whatever the property.
        /// </summary>
        public string GetPropertyName(PropertyDescriptor a) => "Default";
    }
}
