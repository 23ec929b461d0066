/*
 * Presents the title of a chart axis in the property grid. Initialize chooses the category axis or
 * one indexed value axis and makes that axis's Title the base _realPart, and the properties then
 * read and write the title through _realAxis. Enum settings travel as ExpressionInfo text: getters
 * turn the enum into its member name and setters parse that name back, raising
 * RaiseComponentChanged only when the parsed value differs. Caption edits run inside a
 * ComponentUpdate scope on the designer's component. StyleProperties limits the reported style
 * kinds to font, color and text decoration.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using K = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using AA = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class AxisTitleDescriptor : StyledPartDescriptor
    {
        /// <summary>
        /// One array shared by every instance and returned unchanged from StyleProperties.
        /// </summary>
        private static readonly Styles[] StylesArray = new Styles[] { Styles.Font, Styles.Color, Styles.TextDecoration };

        private AA.Axis _realAxis;

        internal override void Initialize(ChartDesigner chartDesigner, ChartAdornerController.ChartParts partType, int numberGliph)
        {
            base.Initialize(chartDesigner, partType, numberGliph);
            // numberGliph matters only for a Y title, where it indexes ChartValueAxes; an X title
            // always uses the category axis.
            switch (partType)
            {
                case ChartAdornerController.ChartParts.AxisXTitle:
                    _realAxis = Chart.CategoryAxis.Axis;
                    break;

                case ChartAdornerController.ChartParts.AxisYTitle:
                    _realAxis = Chart.ChartValueAxes[numberGliph].Axis;
                    break;
            }
            // Unlike AxisLineDesciptor, the part handed to the base class is the title object, not
            // the axis.
            _realPart = _realAxis.Title;
        }

        [ShadowProperty("PropertyTextOrientation", "PropertyTextOrientationDescription")]
        [LocalizedCategory("Title")]
        [ExpressionBaseType(typeof(AA.AxisTextOrientation))]
        [TypeConverter(typeof(EnumExpressionInfoConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo TextOrientation
        {
            get
            {
                // Converts the enum value to its member name so the grid can treat it as an
                // expression string.
                return ExpressionInfo.FromString(_realAxis.Title.TextOrientation.ToString());
            }
            set
            {
                // Enum.Parse accepts a member name or a numeric string and throws
                // ArgumentException for anything else, including empty text; the getter's own
                // output always parses back to the value it came from, so re-setting it raises
                // nothing.
                var orientation = (AA.AxisTextOrientation)Enum.Parse(typeof(AA.AxisTextOrientation), value.Expression);
                if (_realAxis.Title.TextOrientation != orientation)
                {
                    _realAxis.Title.TextOrientation = orientation;
                    RaiseComponentChanged();
                }
            }
        }

        [ShadowProperty("PropertyAxisTitle", "PropertyAxisTitleDescription")]
        [LocalizedCategory("Title")]
        [TypeConverter(typeof(StringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        private ExpressionInfo Caption
        {
            get
            {
                // Title is cast to AA.Title to reach Caption, as the TitlePosition accessors do
                // for Position.
                return ((AA.Title)_realAxis.Title).Caption;
            }
            set
            {
                // An equal caption returns before any update scope is opened, so nothing is
                // raised.
                if (((AA.Title)_realAxis.Title).Caption == value)
                {
                    return;
                }
                // Both the assignment and the change notification happen inside the
                // ComponentUpdate scope on Designer.Component, which is disposed once they finish.
                using (new K.ComponentUpdate(Designer.Component))
                {
                    ((AA.Title)_realAxis.Title).Caption = value;
                    RaiseComponentChanged();
                }
            }
        }

        [ShadowProperty("PropertyTitlePosition", "PropertyTitlePositionDescription")]
        [LocalizedCategory("Title")]
        [ExpressionBaseType(typeof(AA.TitlePosition))]
        [TypeConverter(typeof(EnumExpressionInfoConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo TitlePosition
        {
            get
            {
                return ExpressionInfo.FromString(((AA.Title)_realAxis.Title).Position.ToString());
            }
            set
            {
                // Same parse-then-compare scheme as TextOrientation, applied to TitlePosition
                // member names.
                var titlePosition = (AA.TitlePosition)Enum.Parse(typeof(AA.TitlePosition), value.Expression);
                if (((AA.Title)_realAxis.Title).Position != titlePosition)
                {
                    ((AA.Title)_realAxis.Title).Position = titlePosition;
                    RaiseComponentChanged();
                }
            }
        }

        protected override Styles[] StyleProperties
        {
            get
            {
                return StylesArray;
            }
        }
    }
}
