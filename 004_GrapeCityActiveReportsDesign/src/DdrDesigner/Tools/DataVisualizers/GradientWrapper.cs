/*
 * Holds the gradient visualizer's settings as properties whose attributes choose the type
 * converter and UI editor used to edit each one. The file also supplies EnumNumericConverter,
 * which both wrappers use for their enum property. A new wrapper starts as TopBottom, going from
 * White to Black.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public class EnumNumericConverter : EnumConverter
    {
        /// <summary>
        /// Applied through TypeConverter attributes, which construct it with the property's enum
        /// type.
        /// </summary>
        public EnumNumericConverter(Type type) : base(type)
        {
        }

        /// <summary>
        /// The base conversion accepts numeric text, so a string like "99" yields an enum value
        /// that has no name. That value, or a null result, is rejected with an exception built from
        /// the resource message and the enum's name.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object result = base.ConvertFrom(context, culture, value);
            if (result == null || !Enum.IsDefined(EnumType, result))
            {
                throw new Exception(string.Format(Resources.CommonResources.EnumConverterException, result, EnumType.Name));
            }
            return result;
        }
    }

    internal class GradientWrapper
    {
        private GradientType _gradientType;
        private ExpressionInfo _color1;
        private ExpressionInfo _color2;

        internal GradientWrapper()
        {
            // This default differs from the LeftRight value that GradientPanel.SetExpression falls
            // back to for an unreadable type.
            _gradientType = GradientType.TopBottom;
            _color1 = ExpressionInfo.FromString("White");
            _color2 = ExpressionInfo.FromString("Black");
        }

        /// <summary>
        /// Values are edited with GradientEditor and checked by EnumNumericConverter, so only named
        /// gradient types get through that converter.
        /// </summary>
        [TypeConverter(typeof(EnumNumericConverter))]
        [Editor(typeof(GradientEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public GradientType GradientType
        {
            get => _gradientType;
            set => _gradientType = value;
        }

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
