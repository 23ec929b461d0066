/*
 * Holds the gradient type and two color expressions that the gradient panel's editors bind to by
 * property name. The attributes pick the converter and drop-down editor each property uses in
 * those editors.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    class GradientWrapper
    {
        private GradientType _gradientType;

        private ExpressionInfo _color1;

        private ExpressionInfo _color2;

        /// <summary>
        /// Defaults to a vertical gradient from White to Black, which is what a fresh panel shows
        /// and writes until SetExpression replaces it.
        /// </summary>
        internal GradientWrapper()
        {
            this._gradientType = GradientType.Vertical;
            this._color1 = ExpressionInfo.FromString("White");
            this._color2 = ExpressionInfo.FromString("Black");
        }

        /// <summary>
        /// EnumNumericConverter makes the editor reject typed numbers that are not GradientType
        /// members.
        /// </summary>
        [TypeConverter(typeof(EnumNumericConverter))]
        [Editor(typeof(GradientEditor), typeof(UITypeEditor))]
        public GradientType GradientType
        {
            get { return this._gradientType; }
            set { this._gradientType = value; }
        }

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
