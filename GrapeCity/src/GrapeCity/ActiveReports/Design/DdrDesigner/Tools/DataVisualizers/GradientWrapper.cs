/*
 * Property bag that typed editors bind to when editing a gradient visualizer. It holds a gradient
 * type and two color expressions. Its attributes choose the converter and drop-down editor for
 * each property, so the property grid machinery validates and edits the values.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class GradientWrapper
    {
        private GradientType _gradientType;
        private ExpressionInfo _color1;
        private ExpressionInfo _color2;

        /// <summary>
        /// Defaults are a vertical gradient from White to Black, held as expressions.
        /// </summary>
        internal GradientWrapper()
        {
            _gradientType = GradientType.Vertical;
            _color1 = ExpressionInfo.FromString("White");
            _color2 = ExpressionInfo.FromString("Black");
        }

        /// <summary>
        /// The numeric enum converter makes text that maps to no GradientType member fail
        /// conversion instead of being stored.
        /// </summary>
        [TypeConverter(typeof(EnumNumericConverter))]
        [Editor(typeof(GradientEditor), typeof(UITypeEditor))]
        public GradientType GradientType
        {
            get { return _gradientType; }
            set { _gradientType = value; }
        }

        /// <summary>
        /// Both colors use the transparent-capable color converter and editor, and they are kept as
        /// expressions rather than resolved colors.
        /// </summary>
        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo Color1
        {
            get { return _color1; }
            set { _color1 = value; }
        }

        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
        public ExpressionInfo Color2
        {
            get { return _color2; }
            set { _color2 = value; }
        }
    }
}
