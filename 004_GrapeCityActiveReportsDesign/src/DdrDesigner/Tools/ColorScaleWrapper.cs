/*
 * Holds the settings of a three-point color scale for editing: an input value, minimum, middle and
 * maximum thresholds, and a color for each threshold. The constructor takes the value from the
 * caller and seeds the other six from fixed literals. Every property is a plain get/set over its
 * own field, with no validation and no link between fields, so Minimum, Middle and Maximum keep
 * whatever order they are given. Attributes on each property choose the type converter and UI
 * editor that a component-model property grid uses: integer-expression handling for the four
 * numeric ones and a transparency-aware color converter and editor for the three colors.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class ColorScaleWrapper
    {
        private ExpressionInfo _value;
        private ExpressionInfo _minimum;
        private ExpressionInfo _minimumColor;
        private ExpressionInfo _middle;
        private ExpressionInfo _middleColor;
        private ExpressionInfo _maximum;
        private ExpressionInfo _maximumColor;

        /// <summary>
        /// The caller's expression is stored as-is, with no null check. The defaults give a
        /// 0–50–100 scale going Silver → Gainsboro → WhiteSmoke, each parsed through
        /// ExpressionInfo.FromString just as a typed entry would be.
        /// </summary>
        internal ColorScaleWrapper(ExpressionInfo reportItemValue)
        {
            _value = reportItemValue;
            _minimum = ExpressionInfo.FromString("0");
            _minimumColor = ExpressionInfo.FromString("Silver");
            _middle = ExpressionInfo.FromString("50");
            _middleColor = ExpressionInfo.FromString("Gainsboro");
            _maximum = ExpressionInfo.FromString("100");
            _maximumColor = ExpressionInfo.FromString("WhiteSmoke");
        }

        /// <summary>
        /// Value shares the integer converter and expression editor with the thresholds, so it is
        /// shown and entered the same way they are.
        /// </summary>
        [TypeConverter(typeof(IntegerExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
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

        [TypeConverter(typeof(IntegerExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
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

        /// <summary>
        /// Unlike the numeric properties, the color properties use converters and editors that also
        /// offer Transparent as a choice.
        /// </summary>
        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter)), Editor(typeof(Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo MinimumColor
        {
            get
            {
                return _minimumColor;
            }

            set
            {
                _minimumColor = value;
            }
        }

        [TypeConverter(typeof(IntegerExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Middle
        {
            get
            {
                return _middle;
            }

            set
            {
                _middle = value;
            }
        }

        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter)), Editor(typeof(Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo MiddleColor
        {
            get
            {
                return _middleColor;
            }

            set
            {
                _middleColor = value;
            }
        }

        [TypeConverter(typeof(IntegerExpressionInfoConverter)), Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Maximum
        {
            get
            {
                return _maximum;
            }

            // A Maximum set below Middle or Minimum is stored unchanged; nothing here reorders or
            // rejects it.
            set
            {
                _maximum = value;
            }
        }

        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter)), Editor(typeof(Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo MaximumColor
        {
            get
            {
                return _maximumColor;
            }

            set
            {
                _maximumColor = value;
            }
        }
    }
}
