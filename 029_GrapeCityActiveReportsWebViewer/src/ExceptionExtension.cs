namespace GrapeCity.ActiveReports.Web.Viewer
{
  using GrapeCity.ActiveReports.Rendering;
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Linq;

  /// <summary>
  /// A class that contains the extension methods for the exception that you can use in the custom middleware.
  /// This class is an extension for the <see cref="System.Exception"/> that provides the capabilities of <see cref="ErrorInfo"/>.
  /// </summary>
  /// <example>
  /// Example of using the extension methods in the <xref href="SOLDENIX.ActiveReports.Web.Viewer"/> class:
  /// <code source="Snippets\Viewer\ViewerMiddleware.cs" region="MiddlewareCatch" lang="csharp" title="ViewerMiddleware.cs" />
  /// </example>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class ExceptionExtension
  {
    /// <summary>
    /// Returns the contextual information about the exception object.
    /// </summary>
    /// <remarks>
    /// This method returns comprehensive information by checking the inner exception object of the <see cref="System.AggregateException"/> object and the <paramref name="ex"/> parameter value.
    /// </remarks>
    /// <param name="ex">The <see cref="System.Exception"/> object.</param>
    /// <returns>A <see cref="ErrorInfo"/> object that represents the error description.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static ErrorInfo GetErrorInfo(this Exception ex)
    {
      // Only a single inner exception is unwrapped, and only one level deep. An aggregate with
      // several inner exceptions keeps its own message and data.
      if (ex is AggregateException ag)
        if (ag.InnerExceptions.Count == 1)
          ex = ag.InnerExceptions[0];

      return new ErrorInfo
      {
        ErrorMessage = ex.Message,
        ErrorCode = GetErrorCode(ex),
        ErrorData = ex.Data.Cast<DictionaryEntry>()
                      .Where(v => !string.Equals(v.Key as string, "ErrorCode", StringComparison.OrdinalIgnoreCase))
                      .Select(e => e.Value.ToString()).ToList()
      };
    }

    /// <summary>
    /// Order matters: an explicit ErrorCode in Data overrides the type-based codes. Returns an
    /// empty string, never null, when nothing applies.
    /// </summary>
    private static string GetErrorCode(Exception ex)
    {
      if (ex.Data.Contains("ErrorCode"))
      {
        return ex.Data["ErrorCode"].ToString();
      }

      if (ex is DbException)
      {
        return "DataProviderError";
      }

      if (ex is ReportStoreException rs)
        return rs.Code.ToString();

      return string.Empty;
    }
  }
}
