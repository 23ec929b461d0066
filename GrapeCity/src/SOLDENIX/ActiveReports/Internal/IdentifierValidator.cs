/*
 * Checks by Unicode category whether a string is a valid identifier. Letters and letter numbers
 * may appear anywhere. Digits, combining marks and connector punctuation may not come first,
 * except an underscore. Null, empty, or any other category is rejected.
 */
using System.Globalization;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class IdentifierValidator
  {
    public static bool IsValidLanguageIndependentIdentifier(string identifier)
    {
      if (string.IsNullOrEmpty(identifier))
        return false;
      var start = true;
      for (var i = 0; i < identifier.Length; i++)
      {
        var ch = identifier[i];

        switch (char.GetUnicodeCategory(ch))
        {
          case UnicodeCategory.UppercaseLetter:
          case UnicodeCategory.LowercaseLetter:
          case UnicodeCategory.TitlecaseLetter:
          case UnicodeCategory.ModifierLetter:
          case UnicodeCategory.OtherLetter:
          case UnicodeCategory.LetterNumber:
            start = false;
            break;
          //Additionally allow leading underscore
          case UnicodeCategory.ConnectorPunctuation:
          case UnicodeCategory.DecimalDigitNumber:
          case UnicodeCategory.NonSpacingMark:
          case UnicodeCategory.SpacingCombiningMark:
            // For example, "_1a" passes and "1a" fails at its first character.
            if (start && ch != '_')
              return false;
            start = false;
            break;
          default:
            return false;
        }
      }

      return true;
    }
  }	
}
