namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;

    /// <summary>
    /// Defines the color of the borders of a <see cref="ReportItem"/>, by side or all around.
    /// </summary>
    [Serializable]
    public sealed class BorderColor : IValidateable, ICloneable
    {
        /// <summary>
        /// Every side starts as "Inherit"; unlike the style and width classes, the setters here run
        /// no check.
        /// </summary>
        private ExpressionInfo _default = (ExpressionInfo)"Inherit";
        private ExpressionInfo _left = (ExpressionInfo)"Inherit";
        private ExpressionInfo _right = (ExpressionInfo)"Inherit";
        private ExpressionInfo _top = (ExpressionInfo)"Inherit";
        private ExpressionInfo _bottom = (ExpressionInfo)"Inherit";

        /// <summary>
        /// Initializes a new instance of the BorderColor class.
        /// </summary>
        public BorderColor()
        {
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        object ICloneable.Clone()
        {
            // The clone shares the same ExpressionInfo references as this instance.
            return new BorderColor
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        /// <summary>
        /// Gets or sets the default color of the borders of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Default
        {
            get { return _default; }
            // Any value is stored as given; a bad color only shows up later as an error from
            // Validate.
            set { _default = value; }
        }

        /// <summary>
        /// Gets or sets the color of the left border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Left
        {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// Gets or sets the color of the right border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Right
        {
            get { return _right; }
            set { _right = value; }
        }

        /// <summary>
        /// Gets or sets the color of the top border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Top
        {
            get { return _top; }
            set { _top = value; }
        }

        /// <summary>
        /// Gets or sets the color of the bottom border of a <see cref="ReportItem"/>.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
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
            // ExpressionValidator fills this list; it is turned into a typed array when validation
            // ends.
            ArrayList errors = new ArrayList();

            // Each side is checked on its own so that every bad expression is reported, not only
            // the first.
            ExpressionValidator.ValidateExpression(Default, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Default", Default }, this);
            ExpressionValidator.ValidateExpression(Bottom, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Bottom", Bottom }, this);
            ExpressionValidator.ValidateExpression(Top, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Top", Top }, this);
            ExpressionValidator.ValidateExpression(Left, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Left", Left }, this);
            ExpressionValidator.ValidateExpression(Right, errors, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Right", Right }, this);

            return (ValidationEntry[])errors.ToArray(typeof(ValidationEntry));
        }
    }
}
