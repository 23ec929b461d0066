/*
 * Substitutes report parameter values into query text, where each placeholder sits between <% and
 * %> and the parameter name is the text before the first '|'. Both Build overloads first check the
 * collection's ParseResult: they throw for a missing close marker or a missing name, and return
 * the query untouched for any code other than Success. The report overload may show the prompt UI
 * once, then substitutes through ProcessQueryString, which formats Boolean and Date values. The
 * chart overload inserts raw values and writes null for missing ones.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Utility class to parse and provide embedded parameters
    /// </summary>
    public class ParamQuery
    {
        /// <summary>
        /// Builds a new query string containing the initialized parameters
        /// </summary>
        /// <param name="report">The report object</param>
        /// <param name="sql">The query string to be combined with specified parameters</param>
        /// <param name="bDesignTime">True if in Designtime, else false.</param>
        /// <returns></returns>
        public static string Build(SectionReport report, string sql, bool bDesignTime)
        {
            if (sql == null)
                return sql;

            var parameters = report.Parameters;

            switch (parameters.ParseResult)
            {
                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.MissingCloseParam:
                    throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };

                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.MissingParamName:
                    throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };

                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.Success:
                    break;

                default:
                    return sql;
            }

            // Prompting comes before substitution, so values the user enters are the ones written
            // into the query.
            ShowParametersUI(report, bDesignTime);

            return ProcessQueryString(sql, parameters, report.Culture);
        }

        /// <summary>
        /// Scans left to right, copying the text before each &lt;% and replacing the token:
        /// "A&lt;%P%&gt;B" with P's Value "7" gives "A", then content "P", then "7", then the tail
        /// "B", producing "A7B".
        /// </summary>
        internal static string ProcessQueryString(string sql, ParameterCollection parameters, CultureInfo culture)
        {
            int posOpen = 0;
            StringBuilder sb = new StringBuilder();
            string sTmp = sql;
            while (posOpen != -1)
            {
                posOpen = sTmp.IndexOf("<%");
                if (posOpen == -1)
                    break;
                sb.Append(sTmp.Substring(0, posOpen));
                sTmp = sTmp.Substring(posOpen + 2);

                int posClose = sTmp.IndexOf("%>");
                // An opening marker with no later %> throws, even when the collection parsed as
                // Success.
                if (posClose == -1)
                    throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
                string content = sTmp.Substring(0, posClose);
                sTmp = sTmp.Substring(posClose + 2);

                string parameterName = null;
                int posDelim = content.IndexOf('|');
                // A '|' in the first position means an empty name and throws; with no '|', the
                // whole token content is the name.
                if (posDelim == 0)
                    throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
                else if (posDelim == -1)
                    posDelim = content.Length;
                parameterName = content.Substring(0, posDelim);

                // When the lookup gives null, the token is dropped and nothing is written in its
                // place.
                Parameter pm = parameters[parameterName];
                if (pm != null)
                {
                    // Falls back from Value to DefaultValue to an empty string; an empty Boolean
                    // then becomes "false".
                    string sParam = pm.Value ?? pm.DefaultValue ?? string.Empty;
                    if (pm.Type == Parameter.DataType.Boolean && string.IsNullOrEmpty(sParam))
                        sParam = "false";

                    if (pm.Type == Parameter.DataType.Date && !string.IsNullOrEmpty(sParam))
                    {
                        try
                        {
                            // Parses with the report culture, or the current culture when that is
                            // null, and rewrites the date in invariant yyyy-MM-dd HH:mm:ss form;
                            // text that fails to parse is inserted as it was.
                            sParam = DateTime.Parse(sParam, culture ?? CultureInfo.CurrentCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        catch { }
                    }

                    sb.Append(sParam);
                }
            }
            // Appends whatever follows the last token, or the whole query when there were no
            // tokens.
            sb.Append(sTmp);

            return sb.ToString();
        }

        /// <summary>
        /// Shows the parameter prompt at most once per collection, guarded by
        /// _userPromptingComplete.
        /// </summary>
        internal static void ShowParametersUI(SectionReport report, bool designTime)
        {
            if (report.Parameters.Count == 0)
                return;

            if (!report.Parameters.AtLeastOneNeedsPrompt())
                return;

            var site = report.Site;
            // The prompt is wanted only when the report has no site or its site is not in design
            // mode, and never when designTime is true.
            var needParameterUi = site == null || !site.DesignMode;
            if (designTime)
                needParameterUi = false;

            if (report.ShowParameterUI & needParameterUi)
            {
                ParameterCollection parameters = report.Parameters;
                if (parameters != null &&
                    !parameters._userPromptingComplete)
                {
                    // Only Grape compatibility mode actually prompts; in other modes the
                    // collection is still marked complete below, without any UI.
                    if (report.CompatibilityMode == ReportCompatibilityMode.Grape)
                    {
                        var cancelled = false;
                        if (SectionReport.UiService != null)
                        {
                            try
                            {
                                // A false return counts as cancelled. A thrown exception is
                                // swallowed and leaves cancelled false, and a missing UiService
                                // also reports not cancelled.
                                cancelled = !SectionReport.UiService.PromptParameters(report.Parameters, report.Culture);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        report.RaiseParameterUIClosed(cancelled);
                    }
                    // Setting these flags means later Build calls on the same collection skip the
                    // prompt.
                    parameters._userPromptingComplete = true;
                    parameters.NeedsPrompt = false;
                }
            }

        }
        /// <summary>
        /// Builds a new query string containing the initialized parameters: used for the chart bindings
        /// </summary>
        /// <param name="report">The report object</param>
        /// <param name="chartParameters">Parameters of chart bindings</param>
        /// <param name="sql">The query string to be combined with specified parameters</param>
        /// <param name="bDesignTime">True if in Designtime, else false.</param>
        /// <returns></returns>
        public static string Build(SectionReport report, ParameterCollection chartParameters, string sql, bool bDesignTime)
        {
            if (sql == null)
                return sql;

            // Uses the chart's own collection rather than report.Parameters, never shows the
            // prompt UI, and never reads report.
            var parameters = chartParameters;

            switch (parameters.ParseResult)
            {
                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.MissingCloseParam:
                    throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };

                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.MissingParamName:
                    throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };

                case GrapeCity.ActiveReports.SectionReportModel.ParameterCollection.ParseResultCode.Success:
                    break;

                default:
                    return sql;
            }

            int posOpen = 0;
            StringBuilder sb = new StringBuilder();
            string sTmp = sql;
            while (posOpen != -1)
            {
                posOpen = sTmp.IndexOf("<%");
                if (posOpen == -1)
                    break;
                sb.Append(sTmp.Substring(0, posOpen));
                sTmp = sTmp.Substring(posOpen + 2);

                int posClose = sTmp.IndexOf("%>");
                if (posClose == -1)
                    throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
                string content = sTmp.Substring(0, posClose);
                sTmp = sTmp.Substring(posClose + 2);

                string parameterName = null;
                int posDelim = content.IndexOf('|');
                if (posDelim == 0)
                    throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
                else if (posDelim == -1)
                    posDelim = content.Length;
                parameterName = content.Substring(0, posDelim);

                Parameter pm = parameters[parameterName];
                if (pm != null)
                {
                    // Inserts Value as is, with no DefaultValue fallback and no Boolean or Date
                    // formatting; a null Value writes the literal text null.
                    if (pm.Value == null)
                        sb.Append("null");
                    else
                        sb.Append(pm.Value);
                }
            }
            sb.Append(sTmp);

            return sb.ToString();
        }
    }
}
