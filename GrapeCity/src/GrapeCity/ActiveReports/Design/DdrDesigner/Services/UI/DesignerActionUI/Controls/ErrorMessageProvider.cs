/*
 * Turns an exception into a message for display. Known report-model and enum exceptions map to
 * localized resource text, with range bounds or allowed values taken from the exception's Data
 * dictionary. Anything else falls back to the exception's own Message.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Default provider for producing error messages based on exceptions.
    /// </summary>
    internal class ErrorMessageProvider : IErrorMessageProvider
    {
        public string GetErrorMessage(Exception ex)
        {
            switch (ex)
            {
                case ReportDefinitionException rde:
                    // Only the two range error codes are formatted, using Data["Min"] and
                    // Data["Max"]. Any other code breaks out and uses ex.Message.
                    switch (rde.ErrorCode)
                    {
                        case ReportDefinitionException.ErrorCodes.InvalidLengthUnitRange:
                            return string.Format(Resources.CommonResources.InvalidLengthUnitRange, rde.Data["Min"], rde.Data["Max"]);
                        case ReportDefinitionException.ErrorCodes.InvalidIntegerRange:
                            return string.Format(Resources.CommonResources.InvalidIntegerRange, rde.Data["Min"], rde.Data["Max"]);
                    }
                    break;
                case PageReportModel.InvalidLengthException _:
                    return Resources.CommonResources.InvalidLengthUnit;
                case PageReportModel.InvalidBooleanExpressionException _:
                    return Resources.CommonResources.InvalidExpressionBoolean;
                case InvalidEnumArgumentException iee:
                    // Builds the separator from the current culture's list separator plus a space,
                    // e.g. ", " for many cultures.
                    var seperator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
                    var values = iee.Data["Values"];
                    // A non-string sequence in Data["Values"] is joined item by item, e.g. {A, B}
                    // gives "A, B". A string or other single value goes through the params
                    // overload instead.
                    return Resources.CommonResources.InvalidExpressionEnumerator + (values is IEnumerable items && !(values is string)
                        ? string.Join(seperator, items.Cast<object>())
                        : string.Join(seperator, values));
            }
            return ex.Message;
        }
    }
}
