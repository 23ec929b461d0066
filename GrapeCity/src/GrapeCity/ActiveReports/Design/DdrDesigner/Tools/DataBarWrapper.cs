/*
 * Holds the six expressions of a data bar as editable properties: value, minimum, zero point,
 * maximum, color and negative color. Each property is a plain get and set over its own field, with
 * no validation and no change notification. The attributes tell a PropertyGrid to show the four
 * numeric properties through the integer expression converter and the expression editor. The two
 * color properties use a converter and an editor that allow transparent.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class DataBarWrapper
    {
        private ExpressionInfo _value;
        private ExpressionInfo _minimum;
        private ExpressionInfo _zero;
        private ExpressionInfo _maximum;
        private ExpressionInfo _color;
        private ExpressionInfo _negativeColor;

        /// <summary>
        /// The defaults give a bar at value 50 on a 0 to 100 scale with zero at 0, drawn in Green;
        /// NegativeColor starts from an empty expression string.
        /// </summary>
        internal DataBarWrapper()
        {
            _value = ExpressionInfo.FromString("50");
            _minimum = ExpressionInfo.FromString("0");
            _zero = ExpressionInfo.FromString("0");
            _maximum = ExpressionInfo.FromString("100");
            _color = ExpressionInfo.FromString("Green");
            _negativeColor = ExpressionInfo.FromString("");
        }

        /// <summary>
        /// The setters store whatever they are given, null included; no ordering of Minimum, Zero,
        /// Value and Maximum is enforced here.
        /// </summary>
        [TypeConverter(typeof(IntegerExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        [TypeConverter(typeof(IntegerExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }

        [TypeConverter(typeof(IntegerExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Zero
        {
            get
            {
                return _zero;
            }
            set
            {
                _zero = value;
            }
        }

        [TypeConverter(typeof(IntegerExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        /// <summary>
        /// The converter and the editor both allow transparent, so the grid offers the same choices
        /// whether a color is typed or picked.
        /// </summary>
        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo NegativeColor
        {
            get
            {
                return _negativeColor;
            }
            set
            {
                _negativeColor = value;
            }
        }
    }
}
