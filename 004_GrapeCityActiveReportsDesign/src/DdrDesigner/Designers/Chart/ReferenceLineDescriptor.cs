/*
 * Presents a chart's reference line as editable designer properties. Initialize stores
 * Chart.ReferenceLine in _realReferenceLine and in the base _realPart, and it uses neither the
 * part type nor the index it passes to the base. Value and LegendLabel are read and written on the
 * reference line itself and raise RaiseComponentChanged only when the new value differs. Color,
 * style and width go through StyleDesigner: reads wrap the computed style in a fresh designer
 * object, and writes assign the style property directly.
 */
using AA = GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class ReferenceLineDescriptor : StyledPartDescriptor
    {
        private AA.ReferenceLine _realReferenceLine;

        protected override void InitActionList()
        {
            // Same action list as the axis line descriptor.
            ActionLists.Add(new ChartPartActionList(this));
        }

        internal override void Initialize(ChartDesigner chartDesigner, ChartAdornerController.ChartParts partType, int numberGliph)
        {
            base.Initialize(chartDesigner, partType, numberGliph);
            // Chart exposes a single ReferenceLine, so partType and numberGliph are not consulted
            // here.
            _realReferenceLine = Chart.ReferenceLine;
            _realPart = _realReferenceLine;
        }

        [ShadowProperty("Color", "Color")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderColorConverter))]
        [Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderColorDesigner LineColor
        {
            get
            {
                // Each read builds a new BorderColorDesigner from the computed border color; the
                // line's color is the border color of its style.
                return new BorderColorDesigner(StyleDesigner.ComputedStyle.BorderColor);
            }
            set
            {
                StyleDesigner.BorderColor = value;
            }
        }

        [ShadowProperty("Value", "Value")]
        [Category("Appearance")]
        [TypeConverter(typeof(VariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Value
        {
            get
            {
                // The stored ExpressionInfo is returned as it is, without conversion;
                // VariantExpressionInfoConverter, named on the property, handles its display.
                return _realReferenceLine.Value;
            }
            set
            {
                // The ExpressionInfo inequality decides the outcome: an equal value leaves the
                // line untouched and raises nothing.
                if (_realReferenceLine.Value != value)
                {
                    _realReferenceLine.Value = value;
                    RaiseComponentChanged();
                }
            }
        }

        [ShadowProperty("Style", "Style")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderStyleConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyleDesigner BorderStyle
        {
            get
            {
                // The line's dash style is the border style of its style, read from the computed
                // style and wrapped anew on each read.
                return new BorderStyleDesigner(StyleDesigner.ComputedStyle.BorderStyle);
            }
            set
            {
                StyleDesigner.BorderStyle = value;
            }
        }

        [ShadowProperty("Width", "Width")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderWidthConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderWidthDesigner Width
        {
            get
            {
                // Width follows the same pattern as LineColor and BorderStyle: it is read from the
                // computed style and written straight to StyleDesigner.
                return new BorderWidthDesigner(StyleDesigner.ComputedStyle.BorderWidth);
            }
            set
            {
                StyleDesigner.BorderWidth = value;
            }
        }

        [ShadowProperty("LegendLabel", "LegendLabel")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string LegendLabel
        {
            get
            {
                return _realReferenceLine.LegendLabel;
            }
            set
            {
                // String inequality compares by value, so assigning identical text, or null over
                // null, raises no change.
                if (_realReferenceLine.LegendLabel != value)
                {
                    _realReferenceLine.LegendLabel = value;
                    RaiseComponentChanged();
                }
            }
        }
    }
}
