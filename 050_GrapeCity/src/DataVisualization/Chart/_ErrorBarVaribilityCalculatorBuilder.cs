/*
 * Turns an error bar overlay definition into a variability calculator. build reads the
 * definition's option, picks a calculator kind from its error type, and copies the option's single
 * value into the field that kind uses. The definition is fixed at construction, and its option is
 * read again on each build call.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarVaribilityCalculatorBuilder
    {
        private readonly IErrorBarOverlayDefinition _errorBarDefinition;
        protected IErrorBarOverlayDefinition _definition()
        {
            return _errorBarDefinition;
        }

        public _ErrorBarVaribilityCalculatorBuilder(IErrorBarOverlayDefinition definition)
        {
            _errorBarDefinition = definition;
        }

        public IVariabilityCalculator build()
        {
            var option = _errorBarDefinition._option;
            switch (option.errorType)
            {
                case ErrorBarErrorType.StandardDeviation:
                    return _StandardDeviation(option);
                case ErrorBarErrorType.StandardError:
                    return _StandardError(option);
                case ErrorBarErrorType.Percentage:
                    return _Percentage(option);
                case ErrorBarErrorType.Fixed:
                    return _Fixed(option);
                case ErrorBarErrorType.Custom:
                    return _Custom(option);
            }

            // Reached when errorType matches none of the five listed cases, so callers receive
            // null instead of a calculator.
            return null;
        }

        /// <summary>
        /// Unlike the other kinds, nothing from the option is passed on, so option.value is ignored
        /// for standard error.
        /// </summary>
        StandardError _StandardError(IErrorBarOption option)
        {
            return new StandardError();
        }

        StandardDeviation _StandardDeviation(IErrorBarOption option)
        {
            return new StandardDeviation { scale = option.value };
        }

        PercentageVariability _Percentage(IErrorBarOption option)
        {
            return new PercentageVariability { percent = option.value };
        }

        FixedVariability _Fixed(IErrorBarOption option)
        {
            return new FixedVariability { offset = option.value };
        }

        /// <summary>
        /// The custom calculator gets the whole option object rather than one copied value.
        /// </summary>
        _CustomErrorBarVariabilityCalculator _Custom(IErrorBarOption option)
        {
            return new _CustomErrorBarVariabilityCalculator(option);
        }
    }
}
