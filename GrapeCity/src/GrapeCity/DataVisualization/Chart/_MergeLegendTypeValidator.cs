/*
 * Reports UnexpectedValue when no legend merge type is given, then returns the value unchanged. No
 * default is substituted, so a null still reaches the caller after the report.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _MergeLegendTypeValidator : _BaseValidator<Options.LegendType?>
    {
        //验证合并类型的构造函数
        public _MergeLegendTypeValidator(bool strictMode) : base(strictMode)
        {
        }
        public override Options.LegendType? validate(Options.LegendType? value, string propName, object instance)
        {
            if (value == null)
            {
                this._processError(value, ErrorCode.UnexpectedValue);
            }
            return value;
        }
    }
}
