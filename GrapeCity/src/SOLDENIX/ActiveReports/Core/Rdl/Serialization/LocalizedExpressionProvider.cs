/*
 * Reads and writes localized expression values for one report item through RomUtils, with
 * ExpressionInfo.FromString converting the stored strings.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class LocalizedExpressionProvider : ILocalizable
    {
        private readonly ReportItem _reportItem;

        internal LocalizedExpressionProvider(ReportItem reportItem)
        {
            _reportItem = reportItem;
        }

        public ExpressionInfo GetLocalizedValue(string propertyName, ExpressionInfo defaultValue)
        {
            ExpressionInfo value = RomUtils.GetLocalizedValue<ExpressionInfo>(_reportItem, propertyName, defaultValue, ExpressionInfo.FromString);
            // A null or empty result becomes ExpressionInfo.EmptyString, so this method does not
            // return null.
            if (value.IsNullOrEmpty())
                value = ExpressionInfo.EmptyString;
            return value;
        }

        public bool SetLocalizedValue(string propertyName, ExpressionInfo value)
        {
            return RomUtils.SetLocalizedValue(_reportItem, propertyName, value);
        }
    }
}
