/*
 * Presents a Style's border color, style and width as one line-style group. Each property reads
 * and writes the Default value of the matching Border setting. The IMappedStyleDesigner methods
 * map a grid property back to that parent name, with "Default" as the sub-property. The grid
 * default is "Inherit" unless the constructor flags change it. Those flags can make an inherited
 * color empty, turn an inherited style into "Solid" on the model, and add a palette hint to the
 * color description.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class LineStyleDesigner : ItemDesignerBase<GrapeCity.ActiveReports.PageReportModel.Style>, IMappedStyleDesigner
    {
        /// <summary>
        /// One shared "Inherit" expression serves as the grid default for color, style and width.
        /// </summary>
        private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

        private static class Defaults
        {
            public static readonly ExpressionInfo BorderColor = InheritValue;

            public static readonly ExpressionInfo BorderStyle = InheritValue;

            public static readonly ExpressionInfo BorderWidth = InheritValue;
        }

        public LineStyleDesigner(Style style, bool hasNoDefaultColor = false, bool hasNoDefaultStyle = false, bool withPaletteColor = false)
            : base(style)
        {
            // hasNoDefaultColor switches the color default to an empty string, matching the model
            // change below. withPaletteColor only appends the palette hint to the description.
            AddProperty(this, x => Color, Categories.Border, ItemDesignerBase.Attributes.Get<object, DefaultValueAttribute>(hasNoDefaultColor ? ExpressionInfo.EmptyString : Defaults.BorderColor), ItemDesignerBase.Attributes.Get<GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)), ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<TransparentColorConverter>)), ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(TransparentColorTypeEditor)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineColorDescription + (withPaletteColor ? Resources.Ddr.Resources.LeaveEmptyToApplyPalette : "")), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineColor));
            // The model is rewritten only when its value is inherited and the flag is set, so an
            // explicit style such as "Dashed" is left alone. The style's grid default stays
            // "Inherit" even when the flag is set.
            if (style.BorderStyle.Default.IsInheritedValue() && hasNoDefaultStyle)
            {
                style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
            }

            // Same rule for color: an inherited color becomes an empty string, which agrees with
            // the empty default registered above when hasNoDefaultColor is set.
            if (style.BorderColor.Default.IsInheritedValue() && hasNoDefaultColor)
            {
                style.BorderColor.Default = ExpressionInfo.EmptyString;
            }

            AddProperty(this, x => Style, Categories.Border, ItemDesignerBase.Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderStyle), ItemDesignerBase.Attributes.Get<GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)), ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)), ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineStyleDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineStyle));
            // Width values without a unit are read in points, as set by the "pt" default unit
            // attribute.
            AddProperty(this, x => x.Width, Categories.Border, ItemDesignerBase.Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderWidth), ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)), ItemDesignerBase.Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)), new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineWidthDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineWidth));
        }

        public ExpressionInfo Color
        {
            get => Component.BorderColor.Default;
            set
            {
                Component.BorderColor.Default = value;
            }
        }

        public ExpressionInfo Width
        {
            get => Component.BorderWidth.Default;
            set
            {
                Component.BorderWidth.Default = value;
            }
        }

        public ExpressionInfo Style
        {
            get => Component.BorderStyle.Default;
            set
            {
                Component.BorderStyle.Default = value;
            }
        }

        /// <summary>
        /// Maps a grid property to the Style member it edits, so Width gives "BorderWidth". Any
        /// other property name throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetParentPropertyName(PropertyDescriptor prop)
        {
            switch (prop.Name)
            {
                case nameof(Color):
                    return "BorderColor";
                case nameof(Width):
                    return "BorderWidth";
                case nameof(Style):
                    return "BorderStyle";
            }

            throw new ArgumentOutOfRangeException(nameof(prop));
        }

        /// <summary>
        /// Every mapped property lives in the Default slot of its parent, matching the getters and
        /// setters above.
        /// </summary>
        public string GetPropertyName(PropertyDescriptor prop)
        {
            return "Default";
        }
    }
}
