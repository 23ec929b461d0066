/*
 * Turns an expression string into an ExpressionInfo; unless told otherwise, the encoding is
 * EncodingParameters.Quotes.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    internal interface IExpressionBuilder
    {
        ExpressionInfo BuildExpressionValue(string expression, EncodingParameters encodingParameters = EncodingParameters.Quotes);
    }
}
