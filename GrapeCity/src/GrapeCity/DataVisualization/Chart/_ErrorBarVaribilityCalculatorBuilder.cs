/*
 * Builds a variability calculator from an error bar overlay definition. The constructor stores the
 * definition, and each build call reads its current option, switches on errorType and hands the
 * option to a matching factory method. Most factories copy option.value into one field, while
 * Custom gets the whole option.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarVaribilityCalculatorBuilder
    {
        private readonly IErrorBarOverlayDefinition _overlayDefinition;

        /// <summary>
        /// Gives subclasses the stored definition; nothing in this class calls it.
        /// </summary>
        protected IErrorBarOverlayDefinition _definition()
        {
            return _overlayDefinition;
        }

        public _ErrorBarVaribilityCalculatorBuilder(IErrorBarOverlayDefinition definition)
        {
            this._overlayDefinition = definition;
        }

        public IVariabilityCalculator build()
        {
            IErrorBarOption option = _overlayDefinition._option;
            switch (option.errorType)
            {
                case ErrorBarErrorType.Fixed:
                    return this.CreateFixed(option);
                case ErrorBarErrorType.StandardDeviation:
                    return this.CreateStandardDeviation(option);
                case ErrorBarErrorType.Percentage:
                    return this.CreatePercentage(option);
                case ErrorBarErrorType.StandardError:
                    return this.CreateStandardError(option);
                case ErrorBarErrorType.Custom:
                    return this.CreateCustom(option);
                default:
                    // Any errorType outside the five handled cases yields null, so callers must
                    // check the result.
                    return null;
            }
        }

        private StandardError CreateStandardError(IErrorBarOption option)
        {
            // Unlike the other factories, this one reads nothing from the option, so option.value
            // has no effect here.
            return new StandardError();
        }

        private StandardDeviation CreateStandardDeviation(IErrorBarOption option)
        {
            // The one option.value is the scale here, the percent and the offset in the next two
            // factories.
            return new StandardDeviation
            {
                scale = option.value
            };
        }

        private PercentageVariability CreatePercentage(IErrorBarOption option)
        {
            return new PercentageVariability
            {
                percent = option.value
            };
        }

        private FixedVariability CreateFixed(IErrorBarOption option)
        {
            return new FixedVariability
            {
                offset = option.value
            };
        }

        private _CustomErrorBarVariabilityCalculator CreateCustom(IErrorBarOption option)
        {
            // The custom calculator gets the whole option, not just value.
            return new _CustomErrorBarVariabilityCalculator(option);
        }
    }
}
