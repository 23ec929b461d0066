/*
 * Exposes a custom report item's line as two grid properties, line color and line width. Each is
 * stored in the item's custom properties under a name built from the substitution prefix.
 * InitDefaultValues merges caller defaults over Black and 1pt, and the constructor turns them into
 * DefaultValueAttribute instances on CustomProperty descriptors. The getters read through those
 * descriptors, so unset values return the defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using DdrDesigner = GrapeCity.ActiveReports.Design.DdrDesigner;
using Internal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
    internal sealed class DesignLineStyle : CompoundType
    {
        #region Fields

        /// <summary>
        /// Designer names and keys into CustomProperties. The stored names come from
        /// CombinePropertyName with the substitution prefix.
        /// </summary>
        public static readonly string LineColorPropertyName = "LineColor";
        public static readonly string LineWidthPropertyName = "LineWidth";

        /// <summary>
        /// Filled by InitDefaultValues. They must be set before the constructor body runs, since
        /// the attributes copy them when created.
        /// </summary>
        private string _defaultColor;
        private string _defaultWidth;
        #endregion

        #region Constructors
        public DesignLineStyle(PageReportModel.CustomReportItem reportItem, string substitution, string defaultValue)
            : base(reportItem, defaultValue)
        {
            CustomProperties.Add(CustomProperty.Create(LineColorPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "LineColor"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo), new Attribute[] {
                new DefaultValueAttribute(_defaultColor),
                new EditorAttribute(typeof(DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.ColorExpressionInfoConverter))
                }));
            
            // Unlike the color, the width default is passed through ExpressionInfo.FromString and
            // cast back to string before it becomes the attribute value.
            CustomProperties.Add(CustomProperty.Create(LineWidthPropertyName,
                GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "LineWidth"),
                typeof(Enterprise.Data.Expressions.ExpressionInfo),new Attribute[] {
                new DefaultValueAttribute((string)Enterprise.Data.Expressions.ExpressionInfo.FromString(_defaultWidth)),
                new TypeConverterAttribute(typeof(DdrDesigner.Tools.LengthExpressionInfoConverter)),
                }));
        }

        protected override void InitDefaultValues(string[] defaultValues)
        {
            // Built-in defaults by position: color first, then width.
            var tempVal = new string[] { "Black", "1pt" };
            // Caller values override by index. For example, {"Red"} yields Red and 1pt. Entries
            // beyond two are ignored, and a null array throws.
            for (var i = 0; i < tempVal.Length && i < defaultValues.Length; ++i)
            {
                tempVal[i] = defaultValues[i];
            }
            _defaultColor = tempVal[0];
            _defaultWidth = tempVal[1];
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value of Line Color property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo LineColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[LineColorPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the value of Line Width property. Will get default value if the actual value is not present.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo LineWidth => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[LineWidthPropertyName].GetValue(CustomReportItem);

        /// <summary>
        /// Gets the default value of Line Color property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultLineColor => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[LineColorPropertyName].DefaultValue;

        /// <summary>
        /// Gets the default value of Line Width property.
        /// </summary>
        public Enterprise.Data.Expressions.ExpressionInfo DefaultLineWidth => (Enterprise.Data.Expressions.ExpressionInfo)CustomProperties[LineWidthPropertyName].DefaultValue;
        #endregion
    }
}
