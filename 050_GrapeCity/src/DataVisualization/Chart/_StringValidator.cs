using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This will validate strings
    /// </summary>
    public class _StringValidator : _BaseValidator<String>
    {
        private Boolean _acceptNull;
        private Boolean _acceptsEmpty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strictMode">If true and validation fails, throw exception</param>
        /// <param name="acceptNull">null will be treated as valid</param>
        public _StringValidator(Boolean strictMode, Boolean acceptNull = true, Boolean acceptsEmpty = true)
            : base(strictMode)
        {
            this._acceptNull = acceptNull;
            this._acceptsEmpty = acceptsEmpty;
        }

        /// <summary>
        /// Validate the value
        /// </summary>
        /// <param name="value">value to validate</param>
        /// <param name="propName">the property name to validate, just for warning information. Can be null</param>
        /// <param name="instance">validation target, just for warning information. Can be null</param>
        /// <returns></returns>
        public override String validate(String value, String propName, object instance)
        {
            if (value == null)
            {
                // Null is always returned, even after a reported error when null is not accepted.
                if (this._acceptNull == false)
                {
                    this._processError(value, ErrorCode.UnexpectedNullValue);
                }

                return null;
            }
            else if (value == "")
            {
                // A rejected empty string is still returned as is once it has been reported, so
                // outside strict mode it reaches the caller.
                if (this._acceptsEmpty == false)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                }
            }


            return value;
        }
}
}
