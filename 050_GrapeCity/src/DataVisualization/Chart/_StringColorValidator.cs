using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This will validate a string that can be converted to a color
    /// </summary>
    public class _StringColorValidator : _BaseValidator<String>
    {
        private Boolean _emptyAsNull;
        private Boolean _nullAsError;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strictMode">If true and validation fails, throw exception</param>
        /// <param name="emptyAsNull">if this is set to true, empty color will be treated as null. Otherwise, empty color will be treated as error.</param>
        /// <param name="nullAsError">It null/undefined will be treated as error. Otherwise, null/undefined will be ignored.</param>
        public _StringColorValidator(Boolean strictMode, Boolean emptyAsNull = true, Boolean nullAsError = false)
            : base(strictMode)
        {
            this._emptyAsNull = emptyAsNull;
            this._nullAsError = nullAsError;
        }

        /// <summary>
        /// Validate the value
        /// </summary>
        /// <param name="colorText">value to validate</param>
        /// <param name="propName">the property name to validate, just for warning information. Can be null</param>
        /// <param name="instance">validation target, just for warning information. Can be null</param>
        /// <returns></returns>
        public override String validate(String colorText, String propName, object instance)
        {
            String value;
            // Null is only reported when null is treated as an error. Otherwise it passes through
            // as null.
            if (colorText == null)
            {
                if (this._nullAsError)
                {
                    return this._processError(colorText, ErrorCode.UnexpectedValue);
                }

                return null;
            }
            else if (colorText == "")
            {
                // An empty string that is read as null is then judged by the null rule, so with
                // both flags set it is reported as an error.
                if (this._emptyAsNull)
                {
                    colorText = null;
                    if (this._nullAsError)
                    {
                        return this._processError(colorText, ErrorCode.UnexpectedValue);
                    }

                    return null;
                }

                // Empty text is reported only when it is not treated as null.
                return this._processError(colorText, ErrorCode.UnexpectedValue);

            }
            else
            {
                // The returned colour is the converted text, so callers get back the result of the
                // conversion and may not get the input string. A null result means the text could
                // not be read as a colour.
                value = _OptionUtility._toStringColorFromString(colorText);
                if (value == null)
                {
                    return this._processError(colorText, ErrorCode.UnexpectedValue);
                }
            }

            return value;
        }
}
}
