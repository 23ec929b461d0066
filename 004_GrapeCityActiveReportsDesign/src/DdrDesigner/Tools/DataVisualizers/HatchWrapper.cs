/*
 * Holds the hatch visualizer's style and two colors, starting at Cross with White lines on Black.
 * Attributes on each property choose the converter and UI editor used to edit it.
 */
using GrapeCity.ActiveReports.Chart.Win.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class HatchWrapper
    {
        private HatchStyle _hatchStyle;
        private ExpressionInfo _color1;
        private ExpressionInfo _color2;

        internal HatchWrapper()
        {
            _hatchStyle = HatchStyle.Cross;
            _color1 = ExpressionInfo.FromString("White");
            _color2 = ExpressionInfo.FromString("Black");
        }

        /// <summary>
        /// EnumNumericConverter rejects numeric text that names no HatchStyle, and PatternEditor
        /// supplies the picker.
        /// </summary>
        [TypeConverter(typeof(EnumNumericConverter))]
        [Editor(typeof(PatternEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HatchStyle HatchStyle
        {
            get => _hatchStyle;
            set => _hatchStyle = value;
        }

        /// <summary>
        /// Colors are stored as expressions rather than Color values, so they can hold expression
        /// text. The panel resolves them to a Color only when drawing.
        /// </summary>
        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo Color1
        {
            get => _color1;
            set => _color1 = value;
        }

        [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
        [Editor(typeof(ColorTypeEditorWithTransparent), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo Color2
        {
            get => _color2;
            set => _color2 = value;
        }
    }
}
