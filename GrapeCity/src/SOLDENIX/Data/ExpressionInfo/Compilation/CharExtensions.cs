/*
 * Adds an extension method that looks up a character's Unicode category through CharUnicodeInfo.
 */
using System.Globalization;

namespace GrapeCity.Data.ExpressionInfo.Compilation
{
  internal static class CharExtensions
  {
    public static UnicodeCategory GetUnicodeCategory(this char ch)
    {
      return CharUnicodeInfo.GetUnicodeCategory(ch);
    }
  }
}
