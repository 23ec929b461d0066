/*
 * Checks or repairs worksheet names against four rules: the name is not empty, it has at most 31
 * characters, it contains none of \ / * [ ] : ?, and it has no leading apostrophe. ValidateAndTrow
 * throws on the first rule broken, while Validate rewrites the name instead.
 */
using System.Linq;
using GrapeCity.ActiveReports.Export.Excel.Page;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class SheetNameValidator
  {
    /// <summary>
    /// Put into each exception message and stored on the exception as its property name.
    /// </summary>
    private string _sheetPropertyName;

    public SheetNameValidator(string sheetPropertyName)
    {
      _sheetPropertyName = sheetPropertyName;
    }

    public void ValidateAndTrow(string sheetName)
    {
      // The rules are checked in order, so only the first failing rule is reported.
      if (string.IsNullOrEmpty(sheetName))
      {
        throw new SheetNameValidationException("The " + _sheetPropertyName + " cannot be empty.", ErrorCodes.EmptySheetName, _sheetPropertyName);
      }
      if (sheetName.Length > 31)
      {
        throw new SheetNameValidationException("The " + _sheetPropertyName + " must be no longer than " + "31" + " characters.", ErrorCodes.LongSheetName, _sheetPropertyName);
      }
      // Intersect treats the name as a set of characters, so any single forbidden character
      // matches.
      if (sheetName.Intersect(new[] { '\\', '/', '*', '[', ']', ':', '?' }).Any())
      {
        throw new SheetNameValidationException("The " + _sheetPropertyName + " should not contain any of the following characters:  : \\ / ? * [ or ].", ErrorCodes.SheetNameWithForbiddenCharacters, _sheetPropertyName);
      }
      if (sheetName.StartsWith("'"))
      {
        throw new SheetNameValidationException("The " + _sheetPropertyName + " should not start with \" ' \" character.", ErrorCodes.SheetNameStartsWithQuote, _sheetPropertyName);
      }
    }

    public string Validate(string sheetName)
    {
      // Strips every leading apostrophe, then replaces forbidden characters with '_', then cuts
      // the name to 31 characters. For example, "''a/b" becomes "a_b". The result can be empty,
      // and sheetName must not be null.
      string retVal = sheetName.TrimStart('\'');
      foreach (var c in new[] { '\\', '/', '*', '[', ']', ':', '?' }) {
        retVal = retVal.Replace(c, '_');
      }
      if (retVal.Length > 31)
        retVal = retVal.Substring(0, 31);
      return retVal;
    }
  }
}
