namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using System;
  using System.Linq;

  /// <summary>
  /// GS1 special characters and modulo 10 check digit calculation.
  /// </summary>
  internal struct Gs1CheckDigit
  {
    /// <summary>
    /// FNC1.
    /// </summary>
    public const char FUNC1 = '\u2000';

    /// <summary>
    /// CDC.
    /// </summary>
    public const char CDC = '\u2001';

    /// <summary>
    /// Linkage Flag.
    /// </summary>
    public const char LINKAGE = '\u2004';

    /// <summary>
    /// Plane.
    /// </summary>
    public const char PLANE = '\u2005';

    /// <summary>
    /// Returns check digit from the given string.
    /// </summary>
    /// <param name="data">Digit string.</param>
    /// <returns>Check digit.</returns>
    public static char GetCheckDigit(string data)
    {
      // Weights 3 and 1 alternate, starting with 3 on the rightmost digit of the data.
      bool tripled = true;
      int sum = 0;
      foreach (char digit in Enumerable.Reverse(data.ToCharArray()))
      {
        // Assumes only ASCII digits, since other characters give values outside 0 to 9.
        sum += (tripled ? 3 : 1) * (digit - '0');
        tripled = !tripled;
      }
      // For sum 57 the remainder is 7 and the check digit is 3. A remainder of 0 gives check digit
      // 0, not 10.
      int check = sum % 10;
      if (check != 0)
      {
        check = 10 - check;
      }
      return (char)('0' + check);
    }
  }
}
