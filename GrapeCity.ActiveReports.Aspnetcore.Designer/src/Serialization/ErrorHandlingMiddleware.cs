/*
 * Turns any exception thrown further down the ASP.NET Core pipeline into a JSON error response.
 * Invoke awaits the next delegate and, on failure, hands the exception to HandleExceptionAsync.
 * That method picks an HTTP status code and an ErrorCode from the exception's type, then writes
 * the message and the code's name as the body. Data provider exceptions carry their own codes,
 * which the two provider helpers translate. Exceptions of other types are sorted by keyword
 * matching on their Source or type name in HandleByExceptionClass.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	using System;
	using System.Threading.Tasks;

	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.BI.Data.DataProviders.Json;
	using GrapeCity.BI.Data.DataProviders.Xml;

	using Microsoft.AspNetCore.Http;

	using GrapeCity.ActiveReports.Web.Designer;

	internal class ErrorHandlingMiddleware
	{
		/// <summary>
		/// The rest of the pipeline, supplied when the middleware is constructed.
		/// </summary>
		private readonly RequestDelegate _next;
		public ErrorHandlingMiddleware(RequestDelegate next)
		{
			_next = next;
		}

		public async Task Invoke(HttpContext context)
		{
			try
			{
				// Every later middleware and endpoint runs inside this try, so their exceptions
				// become JSON error responses instead of propagating further.
				await _next(context);
			}
			catch (Exception ex)
			{
				await HandleExceptionAsync(context, ex);
			}
		}

		private static Task HandleExceptionAsync(HttpContext context, Exception exception)
		{
			// These are the defaults, 500 and UnknownError, and the cases below override only what
			// differs. For example, a CodedException keeps 500 but passes on its own code.
			int statusCode = 500;
			var errorCode = ErrorCode.UnknownError;

			switch (exception)
			{
				case CodedException _exception:
					{
						errorCode = _exception.ErrorCode;
						break;
					}
				case ReportNotFoundException _:
					{
						statusCode = 404;
						errorCode = ErrorCode.ReportNotFound;
						break;
					}
				case InvalidReportContentException _:
					{
						errorCode = ErrorCode.InvalidReportContent;
						break;
					}
				case ThemeNotFoundException _:
					{
						statusCode = 404;
						errorCode = ErrorCode.ThemeNotFound;
						break;
					}
				case InvalidThemeContentException _:
					{
						errorCode = ErrorCode.InvalidThemeContent;
						break;
					}
				case ImageNotFoundException _:
					{
						statusCode = 404;
						errorCode = ErrorCode.ImageNotFound;
						break;
					}
				case XmlDataProviderException _exception:
					{
						HandleXmlDataProviderException(_exception.ErrorCode, out statusCode, out errorCode);
						break;
					}
				case JsonDataProviderException _exception:
					{
						HandleJsonDataProviderException(_exception.ErrorCode, out statusCode, out errorCode);
						break;
					}
				case InvalidOperationException invalidOperationException:
					{
						// SQL client commands are recognised by the declaring type of the method
						// that threw, before any Source-based check runs.
						if (invalidOperationException.TargetSite.DeclaringType.FullName.Contains(".Data.SqlClient.SqlCommand"))
						{
							errorCode = ErrorCode.SqlError;
							break;
						}

						HandleByExceptionClass(invalidOperationException.Source.ToLower(), out errorCode);

						// An InvalidOperationException that matches no keyword is still reported
						// as a data-source problem rather than UnknownError.
						if (errorCode == ErrorCode.UnknownError)
							errorCode = ErrorCode.InvalidDataSource;

						break;

					}
				default:
					{
						// Source is tried first, then the full type name. If Source holds no
						// keyword, a type named like "Some.Json.ParseException" still yields
						// JsonError through "json".
						HandleByExceptionClass(exception.Source.ToLower(), out errorCode);

						if (errorCode == ErrorCode.UnknownError)
						{
							HandleByExceptionClass(exception.GetType().FullName.ToLower(), out errorCode);
						}

						break;
					}
			}

			// ErrorCode.ToString() sends the enum member's name, not its numeric value.
			var result = System.Text.Json.JsonSerializer.Serialize(new ErrorPayload<string, string>(exception.Message, errorCode.ToString()));

			context.Response.ContentType = "application/json";
			context.Response.StatusCode = statusCode;

			return context.Response.WriteAsync(result);
		}

		/// <summary>
		/// The checks run in a fixed order and the first hit wins, so a string holding both "sql"
		/// and "xml" yields SqlError, and "system.data.odbc" yields OdbcError. Contains is
		/// case-sensitive here, so callers pass lower-cased text.
		/// </summary>
		private static void HandleByExceptionClass(string exceptionClass, out ErrorCode errorCode)
		{
			if (exceptionClass.Contains("sql"))
			{
				errorCode = ErrorCode.SqlError;
				return;
			}
			if (exceptionClass.Contains("oledb"))
			{
				errorCode = ErrorCode.OledbError;
				return;
			}
			if (exceptionClass.Contains("odbc"))
			{
				errorCode = ErrorCode.OdbcError;
				return;
			}
			if (exceptionClass.Contains("xml") || exceptionClass.Contains("xpath"))
			{
				errorCode = ErrorCode.XmlError;
				return;
			}
			if (exceptionClass.Contains("json"))
			{
				errorCode = ErrorCode.JsonError;
				return;
			}

			errorCode = ErrorCode.UnknownError;
		}

		/// <summary>
		/// Only a missing resource becomes 404 with DataSourceNotFound. An empty command text and
		/// every other provider code stay at 500.
		/// </summary>
		private static void HandleXmlDataProviderException(XmlDataProviderException.ErrorCodes errorCode, out int statusCode, out ErrorCode resultErrorCode)
		{
			statusCode = 500;

			switch (errorCode)
			{
				case XmlDataProviderException.ErrorCodes.ResourceNotFound:
					{
						statusCode = 404;
						resultErrorCode = ErrorCode.DataSourceNotFound;
						break;
					}
				case XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
					{
						resultErrorCode = ErrorCode.CommandTextIsEmpty;
						break;
					}
				default:
					{
						resultErrorCode = ErrorCode.XmlError;
						break;
					}
			}
		}

		/// <summary>
		/// Mirrors the XML mapping: a missing JSON source gives 404 and DataSourceNotFound, and
		/// anything other than an empty command text falls back to JsonError.
		/// </summary>
		private static void HandleJsonDataProviderException(JsonDataProviderException.ErrorCodes errorCode, out int statusCode, out ErrorCode resultErrorCode)
		{
			statusCode = 500;

			switch (errorCode)
			{
				case JsonDataProviderException.ErrorCodes.JsonDataSourceNotFound:
					{
						statusCode = 404;
						resultErrorCode = ErrorCode.DataSourceNotFound;
						break;
					}
				case JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
					{
						resultErrorCode = ErrorCode.CommandTextIsEmpty;
						break;
					}
				default:
					{
						resultErrorCode = ErrorCode.JsonError;
						break;
					}
			}
		}
	}
}
