namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using GrapeCity.ActiveReports.PageReportModel.Validation;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;

    /// <summary>
    /// BackgroundImage conveys the image information for Background.
    /// </summary>
    [Serializable]
    public sealed class BackgroundImage : IValidateable, ICloneable
    {
        /// <summary>
        /// The source starts as Inherited and the three expressions as "Inherit", so a new instance
        /// takes everything from its parent style.
        /// </summary>
        private ImageSource _source = ImageSource.Inherited;
        private ExpressionInfo _value = (ExpressionInfo)"Inherit";
        private ExpressionInfo _mimeType = (ExpressionInfo)"Inherit";
        private ExpressionInfo _backgroundRepeat = (ExpressionInfo)"Inherit";

        /// <summary>
        /// Initializes a new instance of the BackgroundImage class.
        /// </summary>
        public BackgroundImage()
        {
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        object ICloneable.Clone()
        {
            // The clone shares the expression references and copies the enum value.
            return new BackgroundImage
            {
                _source = _source,
                _value = _value,
                _mimeType = _mimeType,
                _backgroundRepeat = _backgroundRepeat
            };
        }

        /// <summary>
        /// Gets or sets the source for the image.
        /// </summary>
        public ImageSource Source
        {
            get { return _source; }
            set
            {
                // A Source outside the ImageSource members makes the setter fail, and the field is
                // left unchanged.
                ValidationUtils.ValidateEnum(value, typeof(ImageSource));
                _source = value;
            }
        }

        /// <summary>
        /// Gets or sets the image source specific reference to the image to display.
        /// </summary>
        public ExpressionInfo Value
        {
            get { return _value; }
            // Value and MIMEType are stored without any check; they are only examined in Validate.
            set { _value = value; }
        }

        /// <summary>
        /// Gets or sets the MIME type of the image stored in the <see cref="Value" /> property.
        /// </summary>
        public ExpressionInfo MIMEType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }

        /// <summary>
        /// Gets or sets whether the image is repeated to fill its container item.
        /// </summary>
        [ExpressionBaseType(typeof(BackgroundRepeat))]
        public ExpressionInfo BackgroundRepeat
        {
            get { return _backgroundRepeat; }
            set
            {
                // Only a value that is not inherited must name a BackgroundRepeat member.
                if (!value.IsInheritedValue())
                {
                    ValidationUtils.ValidateEnum(value, typeof(BackgroundRepeat));
                }
                _backgroundRepeat = value;
            }
        }

        /// <summary>
        /// Validates an instance of the item based on given rules.
        /// </summary>
        /// <param name="context">A context that holds validation rules.</param>
        /// <returns>An array of errors. If no errors have been found during validation, the array will be empty.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            ArrayList errors = new ArrayList();
            // A null Value counts as a missing required element, reported as an error rather than
            // thrown.
            if (Value == null)
            {
                var vrEx = ValidationReportException.MissingRequiredElement("BackgroundImage", "Value");
                errors.Add(new ValidationEntry(Severity.Error, vrEx.Message, vrEx, this));
            }

            // Still run when Value is null, so every expression problem is reported in the same
            // pass.
            ExpressionValidator.ValidateExpression(Value, errors, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "Value", Value }, this);
            ExpressionValidator.ValidateExpression(MIMEType, errors, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "MIMEType", MIMEType }, this);
            ExpressionValidator.ValidateExpression(this.BackgroundRepeat, errors, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "BackgroundRepeat", this.BackgroundRepeat }, this);

            return (ValidationEntry[])errors.ToArray(typeof(ValidationEntry));
        }
    }
}
