namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.PageReportModel.Validation;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;

    /// <summary>
    /// Defines the style of the borders of a <see cref="ReportItem"/>, by side or all around.
    /// </summary>
    [Serializable]
    public sealed class BorderStyle : IValidateable, ICloneable
    {
        /// <summary>
        /// Every side starts as "Inherit", so a new instance overrides nothing until a value is
        /// assigned.
        /// </summary>
        private ExpressionInfo _default = (ExpressionInfo)"Inherit";
        private ExpressionInfo _left = (ExpressionInfo)"Inherit";
        private ExpressionInfo _right = (ExpressionInfo)"Inherit";
        private ExpressionInfo _top = (ExpressionInfo)"Inherit";
        private ExpressionInfo _bottom = (ExpressionInfo)"Inherit";
        /// <summary>
        /// Names accepted beside the BorderDrawingStyle members when a side's style is checked.
        /// </summary>
        private static readonly string[] AdditionalStyles = new string[] { "Transparent" };

        /// <summary>
        /// Initializes a new instance of the BorderStyle class.
        /// </summary>
        public BorderStyle()
        {
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        object ICloneable.Clone()
        {
            // Copies the field references rather than going through the setters, so the clone
            // skips CheckValue and keeps even values the setters would refuse.
            return new BorderStyle
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        /// <summary>
        /// Gets or sets the default style of the borders of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Default
        {
            get { return _default; }
            set
            {
                // Checked before storing, so a rejected value leaves the previous style in place.
                CheckValue(value);
                _default = value;
            }
        }

        /// <summary>
        /// Gets or sets the Style of the left Border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Left
        {
            get { return _left; }
            set
            {
                CheckValue(value);
                _left = value;
            }
        }

        /// <summary>
        /// Gets or sets the Style of the Right Border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Right
        {
            get { return _right; }
            set
            {
                CheckValue(value);
                _right = value;
            }
        }

        /// <summary>
        /// Gets or sets the Style of the top border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Top
        {
            get { return _top; }
            set
            {
                CheckValue(value);
                _top = value;
            }
        }

        /// <summary>
        /// Gets or sets the Style of the bottom border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set
            {
                CheckValue(value);
                _bottom = value;
            }
        }

        /// <summary>
        /// "Inherit" is let through unchecked; any other value must name a BorderDrawingStyle
        /// member or one of AdditionalStyles.
        /// </summary>
        private static void CheckValue(ExpressionInfo value)
        {
            if (value.IsInheritedValue())
            {
                return;
            }
            // A value that fails this check makes the setter fail before the field changes.
            ValidationUtils.ValidateEnum(value, typeof(BorderDrawingStyle), AdditionalStyles);
        }

        /// <summary>
        /// Validates an instance of the item based on given rules.
        /// </summary>
        /// <param name="context">A context that holds validation rules.</param>
        /// <returns>An array of errors. If no errors have been found during validation, the array will be empty.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            // A null context throws at once rather than giving an empty error list.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            List<ValidationEntry> errors = new List<ValidationEntry>();

            // All five sides are checked and every error is collected, so one bad side does not
            // hide the others. The arguments fill the "InvalidUnnamedElementExpression" message as
            // owner, property and value.
            ExpressionValidator.ValidateExpression(Default, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Default", Default }, this);
            ExpressionValidator.ValidateExpression(Bottom, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Bottom", Bottom }, this);
            ExpressionValidator.ValidateExpression(Top, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Top", Top }, this);
            ExpressionValidator.ValidateExpression(Left, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Left", Left }, this);
            ExpressionValidator.ValidateExpression(Right, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Right", Right }, this);

            return errors.ToArray();
        }
    }
}
