/*
 * Abstract base for map element templates that bundles style, action, visibility, offset, label,
 * tooltip and data-export settings, and exposes their expressions as one sequence. The constructor
 * seeds a style with a white background, a light gray gradient end, an 8pt font and a solid gray
 * border, and sets both offsets to zero float expressions. A new template therefore already
 * carries these values. Derived classes must implement Clone and may extend GetExpressions by
 * overriding it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.ComponentModel;

using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public abstract class MapSpatialElementTemplate : ICloneable
    {
        public abstract object Clone();

        protected MapSpatialElementTemplate()
        {
            DataElementOutput = Defaults.DataElementOutput;
            // Zero is formatted with the invariant culture so the parsed text is the same on every
            // machine; it matches the DefaultValue of 0 declared on both offset properties.
            OffsetX = ExpressionInfo.Parse(0.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            OffsetY = ExpressionInfo.Parse(0.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            this.Style = new Style
            {
                BackgroundColor = Defaults.BackgroundColor,
                BackgroundGradientEndColor = Defaults.BackgroundGradientEndColor,
                FontSize = Defaults.FontSize
            };
            // Border style and color go into the Default entries of the border properties, with
            // the Solid enum member stored as its name text.
            this.Style.BorderStyle.Default = Defaults.BorderStyle.ToString();
            this.Style.BorderColor.Default = Defaults.BorderColor;
        }

        public Style Style { get; set; }

        public ActionInfo ActionInfo { get; set; }

        [ExpressionBaseType(typeof(bool))]
        public ExpressionInfo Hidden { get; set; }

        [ExpressionBaseType(typeof(double))]
        [DefaultValue(Defaults.OffsetX)]
        public ExpressionInfo OffsetX { get; set; }

        [ExpressionBaseType(typeof(double))]
        [DefaultValue(Defaults.OffsetY)]
        public ExpressionInfo OffsetY { get; set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Label { get; set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo ToolTip { get; set; }

        public string DataElementName { get; set; }

        [DefaultValue(Defaults.DataElementOutput)]
        public DataElementOutput DataElementOutput { get; set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo DataElementLabel { get; set; }

        /// <summary>
        /// Yields style expressions first, then action expressions, then the six template
        /// expressions in fixed order. Style and ActionInfo are skipped when null, but Hidden, the
        /// offsets, Label, ToolTip and DataElementLabel are yielded even when null.
        /// </summary>
        internal virtual IEnumerable<ExpressionInfo> GetExpressions()
        {
            if (Style != null)
            {
                foreach (var s in ((IExpressionSource)Style).GetExpressions())
                {
                    yield return s;
                }
            }
            if (ActionInfo != null)
            {
                foreach (var item in ActionInfo.GetExpressions())
                {
                    yield return item;
                }
            }
            yield return Hidden;
            yield return OffsetX;
            yield return OffsetY;
            yield return Label;
            yield return ToolTip;
            yield return DataElementLabel;
        }

        /// <summary>
        /// The three const members can be used in the DefaultValue attributes above, and
        /// DataElementOutput is also used by the constructor; the static readonly strings are only
        /// used at construction.
        /// </summary>
        public static class Defaults
        {
            public const DataElementOutput DataElementOutput = PageReportModel.DataElementOutput.Output;
            public static readonly string BackgroundColor = "White";
            public static readonly string BackgroundGradientEndColor = "LightGray";
            public static readonly string BorderColor = "Gray";
            public static readonly BorderDrawingStyle BorderStyle = BorderDrawingStyle.Solid;
            public static readonly string FontSize = "8pt";
            public const double OffsetX = 0;
            public const double OffsetY = 0;
        }
    }
}
