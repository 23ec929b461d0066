using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Exception thrown when sheet name validation failed
  /// </summary>
  [Serializable]
  public class SheetNameValidationException : ValidationException
  {
    /// <summary>
    /// Creates an instance of <see cref="SheetNameValidationException"/>.
    /// </summary>
    /// <param name="message">Message that describes the problem.</param>
    /// <param name="errorCode">Code of the error.</param>
    /// <param name="propertyName">Name of the property the validation is being performed on.</param>
    public SheetNameValidationException(string message, ErrorCodes errorCode, string propertyName) : base(message)
    {
      // The code is stored as text in Data so it survives serialization; the ErrorCode property
      // parses it back.
      Data["ErrorCode"] = errorCode.ToString();
      // Lets callers tell which setting failed, for example "SheetName".
      Data["PropertyName"] = propertyName;
    }

    /// <summary>
    /// Do not use
    /// </summary>
    protected SheetNameValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Returns an instance of <see cref="ErrorCodes"/> that represents the error code for the exception.
    /// </summary>
    public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());
  }
}
