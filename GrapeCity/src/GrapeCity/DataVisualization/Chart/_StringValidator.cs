/*
 * Checks a string against two flags: null gives UnexpectedNullValue unless acceptNull, and ""
 * gives UnexpectedValue unless acceptsEmpty. The value itself is never altered, and the result of
 * _processError is discarded.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Validatate a string.
    /// </summary>
    public class _StringValidator : _BaseValidator<string> {
        public _StringValidator(bool strictMode, bool acceptNull = true, bool acceptsEmpty = true) : base(strictMode)
        {
            this.acceptNull = acceptNull;
            this.acceptsEmpty = acceptsEmpty;
        }

        public override string validate(string value, string propName, object instance)
        {
            if (value == null)
            {
                if (!acceptNull)
                {
					_processError(value, ErrorCode.UnexpectedNullValue);
                }
            }
            else
            {
				// Only the exact empty string counts here; whitespace such as " " passes.
				if (value == "")
				{
                    if (!acceptsEmpty)
                    {
						_processError(value, ErrorCode.UnexpectedValue);
                    }
				}
            }
            return value;
        }

        private bool acceptNull = true;

        private bool acceptsEmpty = true;

    }
}
