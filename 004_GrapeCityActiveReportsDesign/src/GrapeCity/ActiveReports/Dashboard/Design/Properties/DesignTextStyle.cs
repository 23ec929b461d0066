/*
 * Exposes a custom report item's text style as four grid properties: font family, size, style and
 * color. Each is stored in the item's custom properties under a name built from the substitution
 * prefix. InitDefaultValues merges caller defaults over Arial, 10pt, Regular and Black. The
 * constructor then builds one CustomProperty per setting, with its default, converter and editor.
 * Getters read through those descriptors, so unset values return defaults. TextStyleConverter
 * keeps the base property list and only fixes its order.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using DdrDesigner = GrapeCity.ActiveReports.Design.DdrDesigner;
using Internal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
#pragma warning disable CS0618
    [TypeConverter(typeof(TextStyleConverter))]
#pragma warning restore
    internal sealed class DesignTextStyle : CompoundType
    {
        #region Fields

        /// <summary>
        /// Designer names and keys into CustomProperties. They also define the display order
        /// through PropertySortOrder.
        /// </summary>
        internal static readonly string FontFamilyPropertyName = "FontFamily";
        internal static readonly string FontSizePropertyName = "FontSize";
        internal static readonly string FontStylePropertyName = "FontStyle";
        internal static readonly string FontColorPropertyName = "FontColor";

        /// <summary>
        /// Filled by InitDefaultValues. They must be set before the constructor body runs, because
        /// each DefaultValueAttribute copies the field when created.
        /// </summary>
        private string _defaultFontFamily;
        private string _defaultFontSize;
        private string _defaultFontStyle;
        private string _defaultFontColor;
        #endregion

        #region Constructors
        /// <summary>
        /// Static initializers run in textual order, so this array must stay below the name fields
        /// or it would hold nulls.
        /// </summary>
        private static readonly string[] PropertySortOrder = new string[] {
            FontFamilyPropertyName,
            FontSizePropertyName,
            FontStylePropertyName,
            FontColorPropertyName
        };

        public DesignTextStyle(PageReportModel.CustomReportItem reportItem, string substitution, string defaultValue)
            : base(reportItem, defaultValue)
        {
            CustomProperties.Add(CustomProperty.Create(FontFamilyPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "FontFamily"), typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultFontFamily),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.FontFamilyExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))
                }));

            CustomProperties.Add(CustomProperty.Create(FontSizePropertyName, 
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "FontSize"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultFontSize),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.FontSizeExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))
                }));

            CustomProperties.Add(CustomProperty.Create(FontStylePropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "FontStyle"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultFontStyle),
                new Rdl.ExpressionBaseTypeAttribute(typeof(System.Drawing.FontStyle)),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.EnumExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))
                }));
            
            CustomProperties.Add(CustomProperty.Create(FontColorPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "FontColor"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultFontColor),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.ColorExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(UITypeEditor))
                }));
        }

        protected override void InitDefaultValues(string[] defaultValues)
        {
            // Position order must match the constructor: family, size, style, color.
            var tempVal = new string[] { "Arial", "10pt", "Regular", "Black" };
            // Caller values override by index. For example, {"Tahoma", "12pt"} yields Tahoma,
            // 12pt, Regular, Black. Extra entries are ignored, and a null array throws.
            for (var i = 0; i < tempVal.Length && i < defaultValues.Length; ++i)
            {
                tempVal[i] = defaultValues[i];
            }
            _defaultFontFamily = tempVal[0];
            _defaultFontSize = tempVal[1];
            _defaultFontStyle = tempVal[2];
            _defaultFontColor = tempVal[3];
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value of Font Family property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo FontFamily => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontFamilyPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the value of Font Size property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo FontSize => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontSizePropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the value of Font Style property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo FontStyle => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontStylePropertyName].GetValue(CustomReportItem);
        
        /// <summary>
        /// Gets the value of Font Color property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo FontColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontColorPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the default value of Font Family property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultFontFamily => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontFamilyPropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Font Size property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultFontSize => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontSizePropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Font Style property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultFontStyle => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontStylePropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Font Color property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultFontColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FontColorPropertyName].DefaultValue;
        #endregion

        #region TypeConverter implementation
        internal sealed class TextStyleConverter : CompoundTypeConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Nothing is hidden, unlike in FillStyleConverter. The base list is sorted by the
                // named order, and any property not named in PropertySortOrder is placed after the
                // named ones.
                var properties = base.GetProperties(context, value, attributes);
                return properties.Sort(PropertySortOrder);
            }
        }
        #endregion
    }
}
