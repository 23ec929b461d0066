using System;
using System.Text;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// ActiveReports specific utility class to perform query parameter substitution.
	/// </summary>
	public class ParamQuery
	{
		/// <summary>
		/// Returns the data command text after falling query parameters in it and prompts UI if needed.
		/// </summary>
		/// <param name="report">SectionReport for which parameters will be autofilled </param>
		/// <param name="sql">Query with parameters which needs to autofilled</param>
		/// <param name="bDesignTime">true if its called from designer</param>
		/// <returns>returns query which is autofilled </returns>
		public static string Build(SectionReport report, string sql, bool bDesignTime)
		{
			if (sql == null)
				return sql;

			ParameterCollection parms = report.Parameters;

			// handle bad command text
			switch (parms.ParseResult)
			{
				case ParameterCollection.ParseResultCode.Success:
					// continue below
					break;
				case ParameterCollection.ParseResultCode.MissingCloseParam:
					throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				case ParameterCollection.ParseResultCode.MissingParamName:
					throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				default:
					return sql;
			}

			ShowParametersUI(report, bDesignTime);

			return ProcessQueryString(sql, parms);
		}

		internal static string ProcessQueryString(string query, ParameterCollection parameters)
		{
			int i = 0;
			StringBuilder buffer = new StringBuilder();
			string sql = query;
			while (i != -1)
			{
				i = sql.IndexOf("<%");
				if (i == -1)
					break;
				buffer.Append(sql.Substring(0, i));
				sql = sql.Substring(i + 2);
				int end = sql.IndexOf("%>");
				if (end == -1)
					throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				string s = sql.Substring(0, end);
				sql = sql.Substring(end + 2);

				string paramName = null;
				int bar = s.IndexOf('|');
				if (bar == 0)
					throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				else if (bar == -1)
					bar = s.Length;
				paramName = s.Substring(0, bar);

				Parameter p = parameters[paramName];
				if (p != null)
				{
					string val = p.Value ?? p.DefaultValue ?? string.Empty;

					if (p.Type == Parameter.DataType.Date)
					{
						// the string value could be anything, parse to know that it is a valid date
						if (!string.IsNullOrEmpty(val))
						{
							try
							{
								//Format as per ms format for consistency
								val = DateTime.Parse(val).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
							}
							catch
							{
							}
						}
					}

					buffer.Append(val);
				}
			}
			buffer.Append(sql);
			return buffer.ToString();
		}

		internal static void ShowParametersUI(SectionReport report, bool bDesignTime)
		{
			if (report.Parameters.Count == 0)
				return;
			if (!report.Parameters.AtLeastOneNeedsPrompt())
				return;
			bool designMode = report.Site != null && report.Site.DesignMode;
			if (bDesignTime) // Hosted in RDE
				designMode = true;
			// If report is open in RDE or if ShowParameterUI == false then don't attempt to show prompting UI
			if ((report.ShowParameterUI) && designMode == false)
			{
				ParameterCollection coll = report.Parameters;
				if (coll != null && coll._userPromptingComplete == false)
				{
					if (report.CompatibilityMode == Document.CompatibilityModes.GDI)
					{
						bool bCancelled = false;
						if (SectionReport.UiService != null)
						{
							try
							{
								// then display the UI if available
								bCancelled = !SectionReport.UiService.PromptParameters(report.Parameters);
							}
							catch (Exception)
							{
							}
						}
						report.RaiseParameterUIClosed(bCancelled);
					}
					coll._userPromptingComplete = true;
					coll.NeedsPrompt = false;
				}
			}

		}

		/// <summary>
		/// Returns the data command text collated after appending chart parameter values with sql.
		/// </summary>
		/// <param name="report">SectionReport for which parameters will be appended</param>
		/// <param name="chartParameters"></param>
		/// <param name="sql">Query with parameters which needs to appended</param>
		/// <param name="bDesignTime"></param>
		/// <returns>returns query which is collated with chart parameters</returns>
		public static string Build(SectionReport report, ParameterCollection chartParameters,
								   string sql, bool bDesignTime)
		{
			if (sql == null)
				return sql;

			ParameterCollection parms = chartParameters;

			// handle bad command text
			switch (parms.ParseResult)
			{
				case ParameterCollection.ParseResultCode.Success:
					// continue below
					break;
				case ParameterCollection.ParseResultCode.MissingCloseParam:
					throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				case ParameterCollection.ParseResultCode.MissingParamName:
					throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				default:
					return sql;
			}

			int i = 0;
			StringBuilder buffer = new StringBuilder();
			string strsql = sql;
			while (i != -1)
			{
				i = strsql.IndexOf("<%");
				if (i == -1)
					break;
				buffer.Append(strsql.Substring(0, i));
				strsql = strsql.Substring(i + 2);
				int end = strsql.IndexOf("%>");
				if (end == -1)
					throw new ReportDataException(Resources.ARException8) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				string s = strsql.Substring(0, end);
				strsql = strsql.Substring(end + 2);

				string paramName = null;
				int bar = s.IndexOf('|');
				if (bar == 0)
					throw new ReportDataException(Resources.ARException9) { ErrorCode = ReportProcessingError.InvalidQueryParameters };
				else if (bar == -1)
					bar = s.Length;
				paramName = s.Substring(0, bar);
              
				Parameter p = parms[paramName];
				if (p != null)
				{
                    if (p.Value == null)
                        buffer.Append("null");
                    else
						buffer.Append(p.Value);
				}
			}
			buffer.Append(strsql);
			return buffer.ToString();
		}
	}
}
