/*
 * Checks a color given as text. Non-empty text is converted by
 * _OptionUtility._toStringColorFromString, and the converted string is returned in place of the
 * input. Empty text becomes null under emptyAsNull and is an error otherwise. Null is then either
 * an error under nullAsError or returned as null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Validatate a string as color.
    /// </summary>
    public class _StringColorValidator : _BaseValidator<string> {
        public _StringColorValidator(bool strictMode, bool emptyAsNull = true, bool nullAsError = false) : base(strictMode)
        {
            this.emptyAsNull = emptyAsNull;
            this.nullAsError = nullAsError;
        }

        public override string validate(string colorText, string propName, object instance)
        {
            if (colorText != null)
            {
                if (colorText.Length == 0)
                {
                    if (emptyAsNull)
                    {
                        // Falls through to the null handling below, so with nullAsError also set,
                        // an empty string is still reported.
                        colorText = null;
                    }
                    else
                    {
						return _processError(colorText, ErrorCode.UnexpectedValue);
                    }
                }
                else
                {
                    var color = _OptionUtility._toStringColorFromString(colorText);
                    // A null from the conversion is treated as an invalid color.
                    if (color == null)
                    {
                        return _processError(colorText, ErrorCode.UnexpectedValue);
                    }
                    return color;
                }
            }

            if (nullAsError)
            {
                return _processError(colorText, ErrorCode.UnexpectedValue);
            }
            else
            {
                return null;
            }
        }

        private bool emptyAsNull = true;

        private bool nullAsError = false;
    }
}
