namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.ActiveReports.PageReportModel.Validation;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;

    /// <summary>
    /// Defines the Width of the borders of a <see cref="ReportItem"/>, by side or all around.
    /// </summary>
    [Serializable]
    public sealed class BorderWidth : IValidateable, ICloneable
    {
        /// <summary>
        /// Every side starts as "Inherit", which the setters accept without a length check.
        /// </summary>
        private ExpressionInfo _default = (ExpressionInfo)"Inherit";
        private ExpressionInfo _left = (ExpressionInfo)"Inherit";
        private ExpressionInfo _right = (ExpressionInfo)"Inherit";
        private ExpressionInfo _top = (ExpressionInfo)"Inherit";
        private ExpressionInfo _bottom = (ExpressionInfo)"Inherit";

        /// <summary>
        /// A width that is not inherited must lie between these bounds, 0.25pt and 20pt; for
        /// example 0.1pt or 25pt is refused.
        /// </summary>
        private static readonly Length Min = new Length(0.25, Length.Unit.Points);
        private static readonly Length Max = new Length(20, Length.Unit.Points);

        /// <summary>
        /// Initializes a new instance of the BorderWidth class.
        /// </summary>
        public BorderWidth()
        {
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        object ICloneable.Clone()
        {
            // Fields are copied directly, so the clone does not check the range again.
            return new BorderWidth
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        /// <summary>
        /// Gets or sets the default Width of the borders of a <see cref="ReportItem"/>.
        /// </summary>
        public ExpressionInfo Default
        {
            get { return _default; }
            set
            {
                // "Inherit" is not a length, so it is let through before the range check.
                if (!value.IsInheritedValue())
                {
                    // A failed check stops the setter before the field is assigned, so the old
                    // width stays.
                    ValidationUtils.ValidateLength(value, Min, Max);
                }
                _default = value;
            }
        }

        /// <summary>
        /// Gets or sets the Width of the left border of a <see cref="ReportItem"/>.
        /// </summary>
        public ExpressionInfo Left
        {
            get { return _left; }
            set
            {
                if (!value.IsInheritedValue())
                {
                    ValidationUtils.ValidateLength(value, Min, Max);
                }
                _left = value;
            }
        }

        /// <summary>
        /// Gets or sets the Width of the right border of a <see cref="ReportItem"/>.
        /// </summary>
        public ExpressionInfo Right
        {
            get { return _right; }
            set
            {
                if (!value.IsInheritedValue())
                {
                    ValidationUtils.ValidateLength(value, Min, Max);
                }
                _right = value;
            }
        }

        /// <summary>
        /// Gets or sets the Width of the top border of a <see cref="ReportItem"/>.
        /// </summary>
        public ExpressionInfo Top
        {
            get { return _top; }
            set
            {
                if (!value.IsInheritedValue())
                {
                    ValidationUtils.ValidateLength(value, Min, Max);
                }
                _top = value;
            }
        }

        /// <summary>
        /// Gets or sets the Width of the bottom border of a <see cref="ReportItem"/>.
        /// </summary>
        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set
            {
                if (!value.IsInheritedValue())
                {
                    ValidationUtils.ValidateLength(value, Min, Max);
                }
                _bottom = value;
            }
        }

        /// <summary>
        /// Validates an instance of the item based on given rules.
        /// </summary>
        /// <param name="context">A context that holds validation rules.</param>
        /// <returns>An array of errors. If no errors have been found during validation, the array will be empty.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            // A null context throws rather than returning an empty array.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            ArrayList errors = new ArrayList();

            // The range check happens only in the setters; this pass validates each side's
            // expression and gathers every error.
            ExpressionValidator.ValidateExpression(Default, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Default", Default }, this);
            ExpressionValidator.ValidateExpression(Bottom, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Bottom", Bottom }, this);
            ExpressionValidator.ValidateExpression(Top, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Top", Top }, this);
            ExpressionValidator.ValidateExpression(Left, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Left", Left }, this);
            ExpressionValidator.ValidateExpression(Right, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Right", Right }, this);

            return (ValidationEntry[])errors.ToArray(typeof(ValidationEntry));
        }
    }
}
