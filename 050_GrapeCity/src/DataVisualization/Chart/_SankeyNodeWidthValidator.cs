namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System;

    /// <valid xmlns="">
    /// The validator for checking whether the node width can be <see langword="not" /> <see cref="double"/> type.
    /// </valid>
    /// <default xmlns="" />
    /// <static xmlns="" />
    public class _SankeyNodeWidthValidator : _BaseValidator<double?>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:GrapeCity.DataVisualization.Chart._SankeyNodeWidthValidator"/> class by using the given strictMode.
        /// </summary>
        /// <param name="strictMode">A given strictMode which validates whether the node width can be <see langword="not" /> <see cref="double"/> type.</param>
        public _SankeyNodeWidthValidator(bool strictMode)
            : base(strictMode)
        {
        }

        /// <param name="value">
        /// A given node width value.
        /// </param>
        /// <param name="propName">
        /// A given property name which validates whether the node width can be <see langword="not" /> <see cref="double"/> type.
        /// </param>
        /// <param name="instance">
        /// A given instance which validates whether the node width can be <see langword="not" /> <see cref="double"/> type.
        /// </param>
        /// <returns>
        /// The value of node width validator.
        /// </returns>
        public override double? validate(double? value, string propName, object instance)
        {
            // A missing width is not an error. It quietly becomes the default width of 20.
            if (!value.HasValue)
            {
                return new Nullable<double>(20);
            }
            // NaN is reported through the validator's error handling, which depends on strict
            // mode. If that handling returns, the width still falls back to 20.
            if (Functions.isNaN(value))
            {
                this._processError<Nullable<double>>(value, ErrorCode.LegalNumberValueRequired, new object[] { value });
                return new Nullable<double>(20);
            }
            double v = value.Value;
            // Negative widths are mirrored rather than rejected, so -8 becomes 8. Zero passes
            // through unchanged, and so do positive infinity and very large values.
            if (v < 0)
            {
                v = GrapeCity.DataVisualization.TypeScript.Math.abs(new Nullable<double>(v));
            }
            return new Nullable<double>(v);
        }
    }
}
