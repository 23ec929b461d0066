/*
 * Builds grouped designer property sets for dashboard custom report items: gradient fill, line and
 * font settings. Each group registers one expression-typed descriptor per setting. The
 * descriptor's storage name is the caller's prefix combined with a fixed suffix, and it carries
 * the converter and editor the property grid uses. Defaults live in fields that only
 * InitDefaultValues assigns, by overlaying caller strings on built-in fallbacks. The constructor
 * bodies read those fields into DefaultValueAttribute, so the fields must already hold their
 * values when a body runs. The nested converters choose which descriptors the grid shows and in
 * what order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using CustomItemDescriptor = CustomPropertyGroup;
    using CustomItemConverter = CustomPropertyGroup.CustomPropertyGroupConverter;
    using CustomPropertyDescriptorFactory = CustomPropertyDescriptor;

    /// <summary>
    /// Groups gradient style, fill colour and end colour; its converter drops the end colour row
    /// while the style equals the None expression.
    /// </summary>
    [TypeConverter(typeof(GradientPropertiesConverter))]
    internal sealed class GradientProperties : CustomItemDescriptor
    {
        /// <summary>
        /// These names are the keys into CustomProperties and also the entries of
        /// PropertySortOrder, so a rename has to keep both in step.
        /// </summary>
        public static readonly string GradientStylePropertyName = "GradientStyle";
        public static readonly string FillColorPropertyName = "FillColor";
        public static readonly string GradientEndColorPropertyName = "GradientEndColor";

        /// <summary>
        /// Fixed display order for the grid, style first, instead of the default alphabetical
        /// order.
        /// </summary>
        private static readonly string[] PropertySortOrder =
        {
            GradientStylePropertyName,
            FillColorPropertyName,
            GradientEndColorPropertyName
        };

        /// <summary>
        /// Default strings stay null unless InitDefaultValues has assigned them before the
        /// constructor body reads them.
        /// </summary>
        private string _defaultGradientStyle;
        private string _defaultFillColor;
        private string _defaultGradientEndColor;

        public GradientProperties(CustomReportItem crItem, string prefix, string name) 
            : base(crItem, name)
        {
            // RefreshProperties.All makes the grid query the properties again after a style edit,
            // so the converter can add or remove the end colour row at once.
            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    GradientStylePropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "GradientStyle"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new RefreshPropertiesAttribute(RefreshProperties.All),
                        new DefaultValueAttribute(_defaultGradientStyle),
                        new ExpressionBaseTypeAttribute(typeof (GradientType)),
                        new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))
                    }));

            // Fill and end colours use the transparent-aware converter and editor, unlike the line
            // and font colours.
            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    FillColorPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "FillColor"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultFillColor),
                        new TypeConverterAttribute(typeof(ColorTransparentExpressionInfoConverter)),
                        new EditorAttribute(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))
                    }));

            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    GradientEndColorPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "GradientEndColor"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultGradientEndColor),
                        new TypeConverterAttribute(typeof(ColorTransparentExpressionInfoConverter)),
                        new EditorAttribute(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))
                    }));
        }

        /// <summary>
        /// Overlays values by position onto the fallbacks None, Black, White; a shorter array keeps
        /// the remaining fallbacks and extra entries are ignored. Example: {"None", "Red"} gives
        /// style None, fill Red, end White. A null array throws at values.Length.
        /// </summary>
        protected override void InitDefaultValues(string[] values)
        {
            string[] result = { "None", "Black", "White" };

            for (int i = 0; i < result.Length && i < values.Length; i++)
            {
                result[i] = values[i];
            }

            _defaultGradientStyle = result[0];
            _defaultFillColor = result[1];
            _defaultGradientEndColor = result[2];
        }

        /// <summary>
        /// Reads the value stored on the owning item through its descriptor on every call; nothing
        /// is cached here.
        /// </summary>
        public ExpressionInfo GradientStyle => (ExpressionInfo)CustomProperties[GradientStylePropertyName].GetValue(CustomReportItem);

        public ExpressionInfo FillColor => (ExpressionInfo)CustomProperties[FillColorPropertyName].GetValue(CustomReportItem);

        public ExpressionInfo GradientEndColor => (ExpressionInfo)CustomProperties[GradientEndColorPropertyName].GetValue(CustomReportItem);


        /// <summary>
        /// Returns the descriptor's declared default rather than the item's current value.
        /// </summary>
        public ExpressionInfo DefaultGradientStyle => (ExpressionInfo)CustomProperties[GradientStylePropertyName].DefaultValue;

        public ExpressionInfo DefaultFillColor => (ExpressionInfo)CustomProperties[FillColorPropertyName].DefaultValue;

        public ExpressionInfo DefaultGradientEndColor => (ExpressionInfo)CustomProperties[GradientEndColorPropertyName].DefaultValue;
        
        internal sealed class GradientPropertiesConverter : CustomItemConverter
        {
            public override PropertyDescriptorCollection GetProperties(
                ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                GradientProperties bp = (GradientProperties)value;

                // Equality with a freshly parsed None expression decides visibility; any other
                // style, including a computed expression, keeps the end colour visible.
                bool noneBackgroundStyle = ExpressionInfo.FromString("None") == bp.GradientStyle;

                // create new collection from CustomProperties
                var pdc = new List<PropertyDescriptor>(3);

                pdc.Add(bp.CustomProperties[GradientStylePropertyName]);
                pdc.Add(bp.CustomProperties[FillColorPropertyName]);
                if (!noneBackgroundStyle)
                {
                    pdc.Add(bp.CustomProperties[GradientEndColorPropertyName]);
                }

                // Sorting by PropertySortOrder keeps style, fill, end colour in that order whether
                // two or three rows are present.
                return new PropertyDescriptorCollection(pdc.ToArray()).Sort(PropertySortOrder);
            }
        }
    }

    /// <summary>
    /// Groups line colour and line width for one prefix, both stored as expressions.
    /// </summary>
    internal sealed class LineProperties : CustomItemDescriptor
    {
        public static readonly string LineColorPropertyName = "LineColor";
        public static readonly string LineWidthPropertyName = "LineWidth";

        private string _defaultColor;
        private string _defaultWidth;

        public LineProperties(CustomReportItem crItem, string prefix, string name) 
            : base(crItem, name)
        {
            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    LineColorPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "LineColor"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultColor),
                        new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
                        new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))
                    }));

            // The width default passes _defaultWidth through ExpressionInfo.FromString and back to
            // string before it becomes the DefaultValueAttribute value.
            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    LineWidthPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "LineWidth"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute((string)ExpressionInfo.FromString(_defaultWidth)),
                        new TypeConverterAttribute(typeof(LengthExpressionInfoConverter))
                    }));
        }

        /// <summary>
        /// Fallbacks are Black and 1pt; for example {"Red"} yields colour Red and width 1pt, and
        /// extra entries are ignored.
        /// </summary>
        protected override void InitDefaultValues(string[] values)
        {
            string[] result = { "Black", "1pt" };

            for (int i = 0; i < result.Length && i < values.Length; i++)
            {
                result[i] = values[i];
            }

            _defaultColor = result[0];
            _defaultWidth = result[1];
        }

        public ExpressionInfo LineColor => (ExpressionInfo)CustomProperties[LineColorPropertyName].GetValue(CustomReportItem);

        public ExpressionInfo LineWidth => (ExpressionInfo)CustomProperties[LineWidthPropertyName].GetValue(CustomReportItem);


        public ExpressionInfo DefaultLineColor => (ExpressionInfo)CustomProperties[LineColorPropertyName].DefaultValue;

        public ExpressionInfo DefaultLineWidth => (ExpressionInfo)CustomProperties[LineWidthPropertyName].DefaultValue;
    }

    /// <summary>
    /// Groups font family, size, style and colour; its converter only fixes their display order.
    /// </summary>
    [TypeConverter(typeof(FontPropertiesConverter))]
    internal sealed class FontProperties : CustomItemDescriptor
    {
        internal static readonly string FontFamilyPropertyName = "FontFamily";
        internal static readonly string FontSizePropertyName = "FontSize";
        internal static readonly string FontStylePropertyName = "FontStyle";
        internal static readonly string FontColorPropertyName = "FontColor";

        private static readonly string[] PropertySortOrder =
        {
            FontFamilyPropertyName, FontSizePropertyName, FontStylePropertyName, FontColorPropertyName
        };
        
        private string _defaultFontFamily;
        private string _defaultFontSize;
        private string _defaultFontStyle;
        private string _defaultFontColor;

        public FontProperties(CustomReportItem crItem, string prefix, string name) 
            : base(crItem, name)
        {
            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    FontFamilyPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "FontFamily"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultFontFamily),
                        new TypeConverterAttribute(typeof(FontFamilyExpressionInfoConverter)),
                        new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                    }));

            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    FontSizePropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "FontSize"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultFontSize),
                        new TypeConverterAttribute(typeof(FontSizeExpressionInfoConverter)),
                        new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                    }));

            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    FontStylePropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "FontStyle"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultFontStyle),
                        new ExpressionBaseTypeAttribute(typeof (System.Drawing.FontStyle)),
                        new TypeConverterAttribute(typeof(EnumExpressionInfoConverter)),
                        new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                    }));

            CustomProperties.Add(
                CustomPropertyDescriptorFactory.Create(
                    FontColorPropertyName,
                    DesignerConstants.CombinePropertyName(prefix, "FontColor"),
                    typeof(ExpressionInfo),
                    new Attribute[]
                    {
                        new DefaultValueAttribute(_defaultFontColor),
                        new TypeConverterAttribute(typeof(ColorExpressionInfoConverter)),
                        new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
                    }));
        }

        /// <summary>
        /// Fallbacks are Arial, 10pt, Regular, Black; for example {"Tahoma", "12pt"} keeps Regular
        /// and Black for style and colour.
        /// </summary>
        protected override void InitDefaultValues(string[] values)
        {
            string[] result = { "Arial", "10pt", "Regular", "Black" };

            for (int i = 0; i < result.Length && i < values.Length; i++)
            {
                result[i] = values[i];
            }

            _defaultFontFamily = result[0];
            _defaultFontSize = result[1];
            _defaultFontStyle = result[2];
            _defaultFontColor = result[3];
        }

        public ExpressionInfo FontFamily => (ExpressionInfo)CustomProperties[FontFamilyPropertyName].GetValue(CustomReportItem);

        public ExpressionInfo FontSize => (ExpressionInfo)CustomProperties[FontSizePropertyName].GetValue(CustomReportItem);

        public ExpressionInfo FontStyle => (ExpressionInfo)CustomProperties[FontStylePropertyName].GetValue(CustomReportItem);

        public ExpressionInfo FontColor => (ExpressionInfo)CustomProperties[FontColorPropertyName].GetValue(CustomReportItem);


        public ExpressionInfo DefaultFontFamily => (ExpressionInfo)CustomProperties[FontFamilyPropertyName].DefaultValue;

        public ExpressionInfo DefaultFontSize => (ExpressionInfo)CustomProperties[FontSizePropertyName].DefaultValue;

        public ExpressionInfo DefaultFontStyle => (ExpressionInfo)CustomProperties[FontStylePropertyName].DefaultValue;

        public ExpressionInfo DefaultFontColor => (ExpressionInfo)CustomProperties[FontColorPropertyName].DefaultValue;
        
        
        internal sealed class FontPropertiesConverter : CustomItemConverter
        {
            public override PropertyDescriptorCollection GetProperties(
                ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Keeps every descriptor the base converter returns and only reorders them.
                return base.GetProperties(context, value, attributes).Sort(PropertySortOrder);
            }
        }
    }
}
