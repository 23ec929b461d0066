/*
 * Exposes a custom report item's fill as three grid properties: gradient style, fill color and
 * gradient end color. Each is stored in the item's custom properties under a name built from the
 * substitution prefix. InitDefaultValues merges caller-supplied defaults over built-in ones, and
 * the constructor turns those into DefaultValueAttribute instances on CustomProperty descriptors.
 * The typed getters read through those descriptors, so unset values come back as defaults.
 * FillStyleConverter chooses which properties the grid shows and hides the end color while the
 * gradient style is None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using DdrDesigner = GrapeCity.ActiveReports.Design.DdrDesigner;
using Internal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
#pragma warning disable CS0618
    [TypeConverter(typeof(FillStyleConverter))]
#pragma warning restore
    internal sealed class DesignFillStyle : CompoundType
    {
        #region Fields

        /// <summary>
        /// These are the designer names and the keys into CustomProperties. The stored names come
        /// from CombinePropertyName.
        /// </summary>
        public static readonly string GradientStylePropertyName = "GradientStyle";
        public static readonly string FillColorPropertyName = "FillColor";
        public static readonly string GradientEndColorPropertyName = "GradientEndColor";

        /// <summary>
        /// Set by InitDefaultValues. They must hold their values before the constructor body runs,
        /// because each DefaultValueAttribute copies the field when it is created.
        /// </summary>
        private string _defaultGradientStyle;
        private string _defaultFillColor;
        private string _defaultGradientEndColor;
        #endregion
        
        /// <summary>
        /// Declared after the name fields because static initializers run in textual order. Moved
        /// above them, it would capture null names.
        /// </summary>
        private static readonly string[] PropertySortOrder = new string[] {
            GradientStylePropertyName,
            FillColorPropertyName,
            GradientEndColorPropertyName
        };

        #region Constructors
        public DesignFillStyle(PageReportModel.CustomReportItem reportItem, string substitution, string defaultValue)
            : base(reportItem, defaultValue)
        {
            CustomProperties.Add(CustomProperty.Create(GradientStylePropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "GradientStyle"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new System.ComponentModel.RefreshPropertiesAttribute(RefreshProperties.All),
                new DefaultValueAttribute(_defaultGradientStyle),
                new Rdl.ExpressionBaseTypeAttribute(typeof(GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType)),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.EnumExpressionInfoConverter))
                }));

            CustomProperties.Add(CustomProperty.Create(FillColorPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "FillColor"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultFillColor),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.ColorTransparentExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(UITypeEditor))
                }));

            CustomProperties.Add(CustomProperty.Create(GradientEndColorPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "GradientEndColor"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultGradientEndColor),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.ColorTransparentExpressionInfoConverter)),
                new EditorAttribute(typeof(DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(UITypeEditor))
                }));
        }

        protected override void InitDefaultValues(string[] defaultValues)
        {
            // default values array order should match the property order in constructor
            var tempVal = new string[] { "None", "Black", "White" };
            // Caller values override by index, and missing trailing entries keep the built-ins.
            // For example, {"Linear"} gives Linear, Black, White. Extra entries are ignored, and a
            // null array throws on Length.
            for (var i = 0; i < tempVal.Length && i < defaultValues.Length; ++i)
            {
                tempVal[i] = defaultValues[i];
            }
            _defaultGradientStyle = tempVal[0];
            _defaultFillColor = tempVal[1];
            _defaultGradientEndColor = tempVal[2];
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value of Gradient Style property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo GradientStyle => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[GradientStylePropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the value of Fill Color property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo FillColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FillColorPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the value of Gradient End Color property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo GradientEndColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[GradientEndColorPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the default value of Gradient Style property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultGradientStyle => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[GradientStylePropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Fill Color property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultFillColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[FillColorPropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Gradient End Color property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultGradientEndColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[GradientEndColorPropertyName].DefaultValue;
        #endregion

        #region TypeConverter implementation
        internal sealed class FillStyleConverter : CompoundTypeConverter
        {

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                DesignFillStyle valueObj = (DesignFillStyle)value;
                // Compares the current gradient style, which is the default when unset, with the
                // None expression. With the built-in default of None, an unset style hides the end
                // color.
                var isGradientTypeNone = Enterprise.Data.Expressions.ExpressionInfo.FromString("None") == valueObj.GradientStyle;

                var list = new List<PropertyDescriptor>(3)
                {
                    (PropertyDescriptor)valueObj.CustomProperties[DesignFillStyle.GradientStylePropertyName],
                    (PropertyDescriptor)valueObj.CustomProperties[DesignFillStyle.FillColorPropertyName]
                };

                if (!isGradientTypeNone)
                {
                    // add gradient end color only if gradient type is not None
                    list.Add((PropertyDescriptor)valueObj.CustomProperties[DesignFillStyle.GradientEndColorPropertyName]);
                }

                var properties = new PropertyDescriptorCollection(list.ToArray());
                // Sorting fixes the order to gradient style, fill color, then end color, whatever
                // order the list was built in.
                return properties.Sort(PropertySortOrder);
            }
        }
        #endregion
    }
}
