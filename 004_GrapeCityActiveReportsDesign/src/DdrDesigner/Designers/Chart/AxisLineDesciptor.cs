/*
 * Exposes the line of a chart axis as designer properties. Initialize picks either one of the
 * chart's value axes or its category axis, keeps it in _realAxis and points the base _realPart at
 * it. AxisEndCap then reads and writes that axis directly. Color and style are read from
 * StyleDesigner's computed style and written to StyleDesigner itself, and each edit is reported
 * through RaiseComponentChanged. Initialize has to run before AxisEndCap is touched, because its
 * getter and setter dereference _realAxis.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using AA = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class AxisLineDesciptor : StyledPartDescriptor
    {
        private AA.Axis _realAxis;

        /// <summary>
        /// Attaches the chart part action list, the same one ReferenceLineDescriptor adds for its
        /// part.
        /// </summary>
        protected override void InitActionList()
        {
            ActionLists.Add(new ChartPartActionList(this));
        }

        internal override void Initialize(ChartDesigner chartDesigner, ChartAdornerController.ChartParts partType, int numberGliph)
        {
            base.Initialize(chartDesigner, partType, numberGliph);
            // A Y line belongs to one of the chart's value axes, so numberGliph picks which one;
            // an X line always maps to the single category axis and numberGliph is not used for
            // it.
            if (partType == ChartAdornerController.ChartParts.AxisYLine)
            {
                _realAxis = Chart.ChartValueAxes[numberGliph].Axis;
            }
            else if (partType == ChartAdornerController.ChartParts.AxisXLine)
            {
                _realAxis = Chart.CategoryAxis.Axis;
            }
            // The base class's _realPart refers to the same axis object that the properties below
            // edit.
            _realPart = _realAxis;
        }

        [ShadowProperty("PropertyAxisColor", "PropertyAxisColorDescription")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderColorConverter))]
        [Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderColorDesigner AxisColor
        {
            get
            {
                // Each read wraps the computed border color in a new BorderColorDesigner, so the
                // grid shows the effective value while the setter assigns the style's own color.
                return new BorderColorDesigner(StyleDesigner.ComputedStyle.BorderColor);
            }
            set
            {
                StyleDesigner.BorderColor = value;
                // Raised on every assignment, even when the color is the same, unlike AxisEndCap,
                // which compares first.
                RaiseComponentChanged();
            }
        }

        [ShadowProperty("PropertyAxisEndCap", "PropertyAxisEndCapDescription")]
        [Category("Appearance")]
        [ExpressionBaseType(typeof(AxisEndCap))]
        [TypeConverter(typeof(EnumExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo AxisEndCap
        {
            get
            {
                return _realAxis.EndCap;
            }
            set
            {
                // Skipping equal expressions keeps a reassignment of the current end cap from
                // raising a change notification.
                if (_realAxis.EndCap != value)
                {
                    _realAxis.EndCap = value;
                    RaiseComponentChanged();
                }
            }
        }

        [ShadowProperty("PropertyAxisStyle", "PropertyAxisStyleDescription")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderStyleConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyleDesigner BorderStyle
        {
            get
            {
                // As with AxisColor, the read comes from the computed style and the write goes to
                // StyleDesigner; the axis style shown here is the border style.
                return new BorderStyleDesigner(StyleDesigner.ComputedStyle.BorderStyle);
            }
            set
            {
                StyleDesigner.BorderStyle = value;
                RaiseComponentChanged();
            }
        }
    }
}
