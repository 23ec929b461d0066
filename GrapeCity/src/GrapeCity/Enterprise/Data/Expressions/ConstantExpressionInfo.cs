/*
 * Recognizes literal text as a typed constant and wraps it in an expression node whose IsConstant
 * is always true. Recognize passes non-empty text to GetConstantResult, which tries the integer,
 * floating-point, Boolean and #date/time# parsers in that order. If none accepts, the raw text is
 * kept as a String, and the first parser that accepts wins, so "12" becomes an Int32 rather than a
 * Double. The scanners walk the text with a moving index and share ValidateDigit for digits. They
 * return false on malformed text, but sized-integer or Decimal literals that overflow throw
 * instead. Equality and hashing look only at the parsed value.
 */
namespace GrapeCity.Enterprise.Data.Expressions
{
  using System;
  using System.Diagnostics.CodeAnalysis;

  /// <summary>
  /// Represents an expression that is a constant.
  /// </summary>
  [Serializable]
  public sealed class ConstantExpressionInfo : ExpressionInfo
  {
    /// <summary>
    /// Shared instance that Recognize returns for null or empty text, so those callers get the same
    /// object each time. Its value is an empty String and its expression text is a pair of quotes.
    /// </summary>
    internal static readonly ConstantExpressionInfo EmptyString
      = new ConstantExpressionInfo("\"\"", "", ExpressionResultType.String, true);
    /// <summary>
    /// Mixed into GetHashCode so that a constant's hash differs from the hash of its bare value.
    /// </summary>
    private static readonly int HashSalt = typeof(ConstantExpressionInfo).GetHashCode();

    /// <summary>
    /// The parsed value: a boxed Int16, Int32, Int64, Single, Double, Decimal, Boolean or DateTime,
    /// or the text itself. It can be null when the constructor is called directly.
    /// </summary>
    private readonly Object _constantResult;
    /// <summary>
    /// Read by GenerateExpressionString: when true, a String value is written back wrapped in
    /// quotes.
    /// </summary>
    private readonly bool _isExpression; 

    /// <summary>
    /// Constructor for ConstantExpressionInfo
    /// </summary>
    /// <param name="expression">The string that represents the expression.</param>
    /// <param name="constantResult">The typed value that constitutes the result of the constant expression.</param>
    /// <param name="resultType">The .NET Framework type of the result.</param>
    /// <param name="isExpression">is the expression an expression or a constant</param>
    public ConstantExpressionInfo(string expression, Object constantResult, ExpressionResultType resultType, bool isExpression)
      : base ( expression, resultType )
    {
      this._constantResult = constantResult;
      this._isExpression = isExpression;
    }

    /// <summary>
    /// Returns the typed value of the constant.
    /// </summary>
    /// <value>The typed value of the constant.</value>
    public Object Value
    {
      get
      {
        return _constantResult;
      }
    }

    /// <summary>
    /// Indicates if the expression refers to a constant expression.
    /// </summary>
    /// <value>A Boolean value indicating if the expression refers to a constant expression.</value>
    public override bool IsConstant
    {
      get
      {
        // True even for an instance whose IsExpression is true.
        return true;
      }
    }

    /// <summary>
    /// indicates if the expressoin is an actual expression or a constant
    /// </summary>
    public override bool IsExpression
    {
      get { return this._isExpression; }
    }

    /// <summary>
    /// Generates the expression string for the constant value.
    /// </summary>
    /// <returns>A String that represents the constant value.</returns>
    public override string GenerateExpressionString()
    {
      // A String value marked as an expression is re-quoted, so value ab gives "ab". Every other
      // value, including a String not marked as an expression, is formatted with the invariant
      // culture, so 1.5 prints as 1.5 under any locale. A null value gives an empty string. The
      // result also replaces the base Expression text.
      if (ResultType == ExpressionResultType.String && IsExpression)
        Expression = "\""+ _constantResult + "\"";
      else
        Expression = _constantResult == null ? String.Empty : String.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}", _constantResult );

      return Expression;
    }

    /// <summary>
    /// Null or empty text short-circuits to the shared EmptyString instance, whose IsExpression is
    /// true whatever isExpression says. Any other text is parsed and wrapped in a new instance that
    /// keeps the original text as its expression.
    /// </summary>
    internal static ConstantExpressionInfo Recognize(string expression, bool isExpression)
    {
      if (String.IsNullOrEmpty(expression))
      {
        return EmptyString;
      }

      ExpressionResultType resultType;
      Object value = GetConstantResult(expression, out resultType); 
      
      return new ConstantExpressionInfo(expression, value, resultType, isExpression);

    }

    /// <summary>
    /// Integers are tried before floating point, so "7" yields Int32 while "7.0" fails IsInteger at
    /// the '.' and becomes a Double. Text no parser accepts, such as abc, is returned unchanged as
    /// a String. An overflowing sized literal such as "40000S" throws from IsInteger instead of
    /// falling through.
    /// </summary>
    private static Object GetConstantResult(string expression, out ExpressionResultType resultType)
    {
      Object value; 

      if (IsInteger(expression, out value))
      {
        resultType = ExpressionResultType.Integer;
        return value;
      }
      if (IsFloatingPointLiteral(expression, out value))
      {
        resultType = ExpressionResultType.Float;
        return value;
      }
      if (IsBoolean(expression, out value))
      {
        resultType = ExpressionResultType.Boolean;
        return value;
      }
      if (IsDateTime(expression, out value))
      {
        resultType = ExpressionResultType.DateTime;
        return value;
      }
      resultType = ExpressionResultType.String;
      return expression;
    }

    internal static bool IsBoolean(string s, out Object result)
    {
      // Matches True or False ignoring case under the invariant culture, so TRUE gives true. The
      // out value is also false on no match, so callers must check the return value.
      if (System.StringComparer.InvariantCultureIgnoreCase.Equals(Boolean.TrueString, s))
      {
        result = true;
        return true;
      }
      if (System.StringComparer.InvariantCultureIgnoreCase.Equals(Boolean.FalseString, s))
      {
        result = false;
        return true;
      }
      result = false;      
      return false;
    }

    internal static bool IsInteger(string s, out Object result)
    {
      result = null;
      int sign = 1;

      if (String.IsNullOrEmpty(s))
      {
        return false;
      }

      // IndexError gracefully handled at all array access in this method
      int index = 0;

      // check sign
      if (s[index] == '-')
      {
        index++;
        sign = -1;
        if (index >= s.Length)
        {
          return false;
        }
      }
      else if (s[index] == '+')
      {
        index++;
        if (index >= s.Length)
        {
          return false;
        }
      }

      // check for digits
      DigitType type = DigitType.IntLiteral;
      // &H or &O selects the digit base. An & followed by any other letter, or with nothing after
      // the base letter, is rejected.
      if (s[index] == '&')
      {
        index++;
        if (index >= s.Length)
        {
          return false;
        }

        if (s[index] == 'h' ||
            s[index] == 'H')
        {
          index++;
          type = DigitType.HexLiteral;
        }
        else if (s[index] == 'o' ||
                 s[index] == 'O')
        {
          index++;
          type = DigitType.OctalLiteral;
        }
        else
        {
          return false;
        }
        if (index >= s.Length)
        {
          return false;
        }
      }

      Int32 digitValue = 0;
      // At least one digit of the chosen base is required after the sign and prefix.
      if (!ValidateDigit(s[index], type, out digitValue))
      {
        return false;
      }

      Int64 endResult = digitValue;
      index++;

      // Scanning stops at the first character that is not a digit of the current base, leaving
      // index on a possible suffix. For "&HFF", endResult goes 15, then 15*16+15 = 255.
      while (index < s.Length && ValidateDigit(s[index], type, out digitValue))
      {
        switch (type)
        {
          case DigitType.HexLiteral:
            endResult *= 16;
            break;
          case DigitType.OctalLiteral:
            endResult *= 8;
            break;
          default:
            endResult *= 10;
            break;
        }

        endResult += digitValue;
        index++;
      }

      // convert to appropriate sign
      endResult *= sign;

      // With no suffix the value is boxed as Int32 when it fits, so 2147483647 stays Int32 while
      // 2147483648 is boxed as Int64.
      if (index >= s.Length)
      {
        if (endResult <= Int32.MaxValue && endResult >= Int32.MinValue)
        {
          result = Convert.ToInt32(endResult);
        }
        else
        {
          result = endResult;
        }

        return true;
      }

      // check to see if its a specific size
      if (s[index] == 's' ||
          s[index] == 'S')
      {
        if (endResult <= Int16.MaxValue && endResult >= Int16.MinValue)
        {
          result = Convert.ToInt16(endResult);
        }
        else
        {
          throw new OverflowException("value too large to be a short");
        }

        index++;

        if (index >= s.Length)
        {
          return true;
        }
      }

      if (s[index] == 'i' ||
          s[index] == 'I')
      {
        if (endResult <= Int32.MaxValue && endResult >= Int32.MinValue)
        {
          result = Convert.ToInt32(endResult);
        }
        else
        {
          throw new OverflowException("value too large to be an int");
        }

        index++;

        if (index >= s.Length)
        {
          return true;
        }
      }

      // The L suffix keeps the Int64 value whatever its size.
      if (s[index] == 'l' ||
          s[index] == 'L')
      {
        result = endResult;

        index++;

        if (index >= s.Length)
        {
          return true;
        }
      }

      // Reached when some other character remains, such as the '.' in "1.5", so the text can go on
      // to the other parsers.
      result = 0;

      return false;
    }

    /// <summary>
    /// Selects which characters ValidateDigit accepts and which base IsInteger multiplies by.
    /// </summary>
    private enum DigitType
    {
      IntLiteral,
      HexLiteral,
      OctalLiteral
    };

    /// <summary>
    /// Converts one character to its digit value in the given base, giving false and 0 when it is
    /// not a digit. Hex accepts 0-9, a-f and A-F ('c' gives 10+2 = 12), octal accepts 0-7, and the
    /// default accepts 0-9. The date, time and floating-point scanners reuse it with IntLiteral.
    /// </summary>
    [SuppressMessage("Microsoft.Quality",
                                           "CA1502:AvoidExcessiveComplexity",
                                           Justification = "Complexity is due to duplicated code being merged in purposefully"
                                           )]
    static bool ValidateDigit(char c, DigitType type, out int result)
    {
      result = 0;
      switch (type)
      {
        case DigitType.HexLiteral:
          {
            if (c >= '0' && c <= '9')
            {
              result = c - '0';
              return true;
            }
            if (c >= 'a' && c <= 'f')
            {
              result = 10 + c - 'a';
              return true;
            }
            if (c >= 'A' && c <= 'F')
            {
              result = 10 + c - 'A';
              return true;
            }
            return false;
          }
        case DigitType.OctalLiteral:
          {
            if (c >= '0' && c <= '7')
            {
              result = c - '0';
              return true;
            }
            return false;
          }
        default:
          {
            if (c >= '0' && c <= '9')
            {
              result = c - '0';
              return true;
            }
            return false;
          }
      }
    }

    /// <summary>
    /// Accepts text between # marks that holds a date, a time, or a date then whitespace then a
    /// time. Whitespace is allowed just inside each #, and anything after the closing # rejects the
    /// text. Parts not given keep their defaults, so "#3:00 PM#" yields 1/1/0001 15:00:00 and a
    /// date alone keeps hour 12.
    /// </summary>
    internal static bool IsDateTime(string s, out Object result)
    {
      result = default(DateTime);

      if (String.IsNullOrEmpty(s))
      {
        return false;
      }

      // IndexError gracefully handled at all array access in this method
      int index = 0;
      // The leading # is mandatory. IsDate and IsTime then scan from the first non-blank character
      // after it.
      if (s[index] != '#')
      {
        return false;
      }
      index++;
      while (index < s.Length && Char.IsWhiteSpace(s, index)) index++; // skip whitespace

      if (index >= s.Length)
      {
        return false;
      }

      int month = 1, day = 1, year = 1, hour = 12, minute = 0, second = 0;

      // IsDate moves index forward only on Success. NonExistant rewinds index to where IsDate
      // started, so IsTime can try the same characters.
      DateTimeResult dateType = IsDate(s, ref index, ref month, ref day, ref year);
      if (dateType == DateTimeResult.Fail)
      {
        return false;
      }

      // A closing # must still follow, so running out of text here is a failure.
      if (index >= s.Length)
      {
        return false;
      }

      // Whitespace between date and time is skipped only after a date was read.
      if (dateType == DateTimeResult.Success)
      {
        while (index < s.Length && Char.IsWhiteSpace(s, index)) index++; // skip whitespace
      }

      if (index >= s.Length)
      {
        return false;
      }

      DateTimeResult timeType = IsTime(s, ref index, ref hour, ref minute, ref second);
      if (timeType == DateTimeResult.Fail)
      {
        return false;
      }

      if (index >= s.Length)
      {
        return false;
      }

      // At least one of date or time must be present, so "# #" is rejected.
      if (dateType == DateTimeResult.NonExistant && timeType == DateTimeResult.NonExistant)
      {
        return false;
      }
      while (index < s.Length && Char.IsWhiteSpace(s, index)) index++; // skip whitespace

      if (index >= s.Length)
      {
        return false;
      }

      if (s[index] != '#')
      {
        return false;
      }

      index++;

      // The closing # must be the last character. The DateTime constructor here receives values
      // that IsDate and IsTime have already range-checked.
      if (index >= s.Length)
      {
        result = new DateTime(year, month, day, hour, minute, second);
        return true;
      }

      return false;

    }

    /// <summary>
    /// Success means the part was parsed and index moved past it. NonExistant means the part is
    /// absent and index is back at its start. Fail rejects the whole literal.
    /// </summary>
    private enum DateTimeResult { Success, NonExistant, Fail };

    /// <summary>
    /// Reads M/D/YYYY or M-D-YYYY with a one- or two-digit month and day and exactly four year
    /// digits. The separator is / if one appears in the next three characters, otherwise -, and
    /// both separators must be that character. With fewer than three characters left, that IndexOf
    /// call would throw, so the date is treated as absent. A time such as 12:30 has no separator
    /// and is likewise reported as no date.
    /// </summary>
    static DateTimeResult IsDate(string s, ref int index, ref int month, ref int day, ref int year)
    {
      int start = index;
      bool isNoDate = false;
      char dateSep = ' ';
      if (s.Length - index < 3)
      {
        isNoDate = true;
      }
      else if (s.IndexOf('/', index, 3) != -1)
      {
        dateSep = '/';
      }
      else if (s.IndexOf('-', index, 3) != -1)
      {
        dateSep = '-';
      }
      else
      {
        isNoDate = true;
      }

      if (!isNoDate)
      {
        int digitValue;
        if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          //either 1 or 12
          month = digitValue;
          index++;
          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
          if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
          {
            month *= 10;
            month += digitValue;
            index++;

            //complete month
            if (index >= s.Length)
            {
              return DateTimeResult.Fail;
            }
          }
        }
        else
        {
          //can potentially be IsTime, reset
          index = start;
          month = 1; day = 1; year = 1;
          return DateTimeResult.NonExistant;
        }

        // The month is range-checked only after the separator is confirmed, so "13/1/2000" fails
        // here.
        if (s[index] != dateSep ||
            month < 1 || month > 12) //invalid, month must be from 1-12
        {
          return DateTimeResult.Fail;
        }

        index++;

        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }
        if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          //either 1 or 31
          day = digitValue;
          index++;
          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
          if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
          {
            day *= 10;
            day += digitValue;
            index++;

            //complete day
            if (index >= s.Length)
            {
              return DateTimeResult.Fail;
            }
          }
        }
        else
        {
          return DateTimeResult.Fail;
        }

        if (s[index] != dateSep)
          return DateTimeResult.Fail;

        index++;

        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }

        // Year digits are read until four are taken. A non-digit earlier ends the loop, and the
        // count check then rejects short years such as 1/2/99.
        int count = 0;
        while (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          if (count == 0)
          {
            year = digitValue;
          }
          else
          {
            year *= 10;
            year += digitValue;
          }

          index++;
          count++;

          if (count == 4)
          {
            break;
          }

          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
        }
        // year < 1 catches 0000 before DaysInMonth, which would throw for it. The day check makes
        // "2/29/2001" fail (28 days) while "2/29/2000" succeeds.
        if (count < 4 || //only 2 or 3 consecutive numerals
            year < 1 ||
            day < 1 ||
            day > DateTime.DaysInMonth(year, month)) //Leap year
        {
          return DateTimeResult.Fail;
        }
        return DateTimeResult.Success;
      }

      // No separator in range: the date is reported absent and index is rewound so IsTime sees the
      // same text.
      index = start;
      month = 1; day = 1; year = 1;
      return DateTimeResult.NonExistant;

    }

    /// <summary>
    /// Parses H:MM[:SS] or an hour followed directly by AM/PM, with an optional AM/PM after
    /// whitespace. An hour over 12 combined with AM/PM fails. With AM/PM, 12 counts as 0 and PM
    /// adds 12, so "3PM" gives 15, "12PM" gives 12 and "12AM" gives 0.
    /// </summary>
    private static DateTimeResult IsTime(string s, ref int index, ref int hour, ref int minute, ref int second)
    {
      int start = index;
      int digitValue;
      if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
      {
        //either 1 or 12
        hour = digitValue;
        index++;
        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }
        if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          hour *= 10;
          hour += digitValue;
          index++;

          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
        }
      }
      else
      {
        //can potentially be IsDate, reset
        index = start;
        hour = 12; minute = 0; second = 0;
        return DateTimeResult.NonExistant;
      }

      // Two digits can give up to 99, so the 0-23 bound is checked before any AM/PM conversion.
      if (hour < 0 || hour > 23) //invalid, hour must be 0-23
      {
        return DateTimeResult.Fail;
      }

      bool isPM = false;
      // With no colon, the hour must be followed directly by an AM/PM mark, as in "3PM". Any other
      // character rewinds index and reports no time.
      if (s[index] != ':')
      {
        if (s[index] == 'p' || s[index] == 'P')
        {
          isPM = true;
        }
        else if (s[index] != 'a' && s[index] != 'A') //invalid
        {
          index = start;
          hour = 1; minute = 1; second = 1;
          return DateTimeResult.NonExistant;
        }
        index++;
        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }

        if (s[index] == 'm' || s[index] == 'M')
        {

          if (hour > 12)
          {
            return DateTimeResult.Fail;
          }
          hour %= 12;
          if (isPM)
          {
            hour += 12;
          }
          index++;

          // Something must still follow the designator, since the closing # comes later.
          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }

        }
        else
        {
          return DateTimeResult.Fail;
        }

        return DateTimeResult.Success;

      }

      // After the colon, one or two minute digits are required and must be below 60, so "5:7"
      // reads minute 7.
      index++;
      if (index >= s.Length)
      {
        return DateTimeResult.Fail;
      }

      if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
      {
        //either 1 or 59
        minute = digitValue;
        index++;

        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }
        if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          minute *= 10;
          minute += digitValue;
          index++;

          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
        }
        if (minute < 0 || minute >= 60)
        {
          return DateTimeResult.Fail;
        }
      }
      else
      {
        return DateTimeResult.Fail;
      }
      // Seconds are optional. They follow a second colon under the same one-or-two-digit, below-60
      // rule.
      if (s[index] == ':')
      {
        index++;

        if (index >= s.Length)
        {
          return DateTimeResult.Fail;
        }

        if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          //either 1 or 59
          second = digitValue;
          index++;

          if (index >= s.Length)
          {
            return DateTimeResult.Fail;
          }
          if (ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
          {
            second *= 10;
            second += digitValue;
            index++;

            if (index >= s.Length)
            {
              return DateTimeResult.Fail;
            }
          }

          if (second < 0 || second >= 60)
          {
            return DateTimeResult.Fail;
          }
        }
        else
        {
          return DateTimeResult.Fail;
        }
      }

      //walk through to see if it's AM, or PM
      while (index < s.Length && Char.IsWhiteSpace(s, index)) index++;

      if (index >= s.Length)
      {
        return DateTimeResult.Fail;
      }

      // Any character other than a or p after the time, including the closing #, ends the time
      // with no designator and leaves index on that character.
      if (s[index] == 'p' || s[index] == 'P') //PM
      {
        isPM = true;
      }
      else if (s[index] != 'a' && s[index] != 'A') //no AM/PM designator
      {
        return DateTimeResult.Success;
      }
      index++;

      if (index >= s.Length)
      {
        return DateTimeResult.Fail;
      }

      // A trailing a or p must be followed by m, so "3:00 P#" fails.
      if (s[index] == 'm' || s[index] == 'M')
      {

        if (hour > 12)
        {
          return DateTimeResult.Fail;
        }
        hour %= 12;
        if (isPM)
        {
          hour += 12;
        }
        index++;

        return DateTimeResult.Success;

      }

      return DateTimeResult.Fail;

    }

    /// <summary>
    /// Parses [digits][.digits][e±digits] with an optional F, D or R suffix. The result is a Double
    /// by default, a Single with F or a Decimal with D. The fraction is kept as an integer plus its
    /// digit count, so "1.05" gives 1 + 5/10^2 = 1.05. Plain digits with no point, exponent or
    /// suffix are rejected, leaving integers to IsInteger.
    /// </summary>
    internal static bool IsFloatingPointLiteral(string s, out Object result)
    {
      result = null;

      long whole = 0;
      long decimalPlace = 0;
      long exponent = 0;

      if (String.IsNullOrEmpty(s))
      {
        return false;
      }

      // IndexError gracefully handled at all array access in this method
      int index = 0;

      // check to see if its just a decimal
      bool isDecimal = false;
      // A leading point means the first digit run is already the fraction, so ".25" gives 25/10^2
      // = 0.25.
      if (s[index] == '.')
      {
        index++;
        isDecimal = true;
        if (index >= s.Length)
        {
          return false;
        }
      }

      int count = 0;

      int digitValue = 0;
      if (!ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
      {
        return false;
      }

      if (isDecimal)
      {
        decimalPlace = digitValue;
      }
      else
      {
        whole = digitValue;
      }

      index++;
      count++;

      while (index < s.Length && ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
      {
        if (isDecimal)
        {
          decimalPlace *= 10;
          decimalPlace += digitValue;
        }
        else
        {
          whole *= 10;
          whole += digitValue;
        }
        index++;
        count++;
      }

      // Digits alone, as in "42", end here with false. After a leading point, the digits form the
      // result.
      if (index >= s.Length)
      {
        if (isDecimal)
        {
          result = decimalPlace / Math.Pow(10, count);
          return true;
        }
        return false;
      }

      // check to see if there is a decimal point
      if (s[index] == '.') // got decimal
      {
        // count is reset so it counts only the fraction digits used for the divisor.
        count = 0;
        if (isDecimal) // can only be one decimal place
        {
          return false;
        }
        index++;
        if (index >= s.Length)
        {
          return false;
        }
        isDecimal = true;

        if (!ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          return false;
        }
        decimalPlace = digitValue;
        count++;

        index++;

        while (index < s.Length && ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          decimalPlace *= 10;
          decimalPlace += digitValue;
          index++;
          count++;
        }

        if (index >= s.Length)
        {
          result = whole + (decimalPlace / Math.Pow(10, count));
          return true;
        }

      }

      // check for exponent
      if (s[index] == 'e' || s[index] == 'E') // got exponent
      {
        index++;
        if (index >= s.Length)
        {
          return false;
        }

        int exponentSign = 1;
        // The exponent must carry an explicit sign: "2.5e+1" gives 25 and "2.5e-1" gives 0.25, but
        // "2.5e1" is rejected.
        if (s[index] == '-')
        {
          exponentSign = -1;
          index++;
          if (index >= s.Length)
          {
            return false;
          }
        }
        else if (s[index] == '+')
        {
          index++;
          if (index >= s.Length)
          {
            return false;
          }
        }
        else // neither found, invalid
        {
          return false;
        }

        if (!ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          return false;
        }
        exponent = digitValue;
        index++;

        while (index < s.Length && ValidateDigit(s[index], DigitType.IntLiteral, out digitValue))
        {
          exponent *= 10;
          exponent += digitValue;
          index++;
        }

        exponent *= exponentSign;

        if (index >= s.Length)
        {
          double endValue = whole;
          if (decimalPlace != 0)
          {
            endValue += decimalPlace / Math.Pow(10, count);
          }
          result = endValue * Math.Pow(10, exponent);

          return true;
        }
      }

      // type qualifier check
      if (s[index] == 'f' || s[index] == 'F') // its a single
      {
        // The F suffix converts the combined value to Single, so "1.5F" boxes 1.5f.
        double endValue = whole;
        if (decimalPlace != 0)
        {
          endValue += decimalPlace / Math.Pow(10, count);
        }
        result = Convert.ToSingle(endValue * Math.Pow(10, exponent));

        index++;
        if (index >= s.Length)
        {
          return true;
        }
      }

      if (s[index] == 'd' || s[index] == 'D') // its a decimal
      {
        double endValue = whole;
        if (decimalPlace != 0)
        {
          endValue += decimalPlace / Math.Pow(10, count);
        }
        // Convert.ToDecimal throws OverflowException for magnitudes beyond Decimal's range, such
        // as "1e+30D", instead of returning false.
        result = Convert.ToDecimal(endValue * Math.Pow(10, exponent));

        index++;
        if (index >= s.Length)
        {
          return true;
        }
      }

      if (s[index] == 'r' || s[index] == 'R') // its a double
      {
        index++;

        double endValue = whole;
        if (decimalPlace != 0)
          endValue += decimalPlace / Math.Pow(10, count);
        result = endValue * Math.Pow(10, exponent);

        if (index >= s.Length)
        {
          return true;
        }
      }
      // Reached when some other character remains, such as in "1.5x".
      return false;
    }

    /// <summary>
    /// Accepts text that starts and ends with a quote mark, where a doubled quote inside stands for
    /// one quote character, so "a""b" yields a"b. The outer quotes are not part of the result.
    /// </summary>
    internal static bool IsString(string s, out Object result)
    {
      result = null;

      String current = String.Empty;
      int index = 0;

      if (s.Length <= index)
      {
        return false;
      }
      if (!IsDoubleQuote(s[index]))
      {
        return false;
      }

      index++;

      // Set after a quote: the next character must be another quote, forming an escaped pair, or
      // the text must end there.
      bool couldBeEndString = false;

      while (index < s.Length)
      {
        if (couldBeEndString)
        {
          if (IsDoubleQuote(s[index]))
          {
            couldBeEndString = false;
            current += s[index];
            index++;
          }
          else
          {
            // invalid
            return false;
          }
        }
        else
        {
          if (!IsDoubleQuote(s[index]))
          {
            couldBeEndString = false;
            current += s[index];
            index++;
          }
          else
          {
            couldBeEndString = true;
            index++;
          }
        }
      }

      // Ending on an unpaired quote closes the string, so "" gives an empty result. A lone opening
      // quote fails because the loop never runs.
      if (couldBeEndString)
      {
        result = current;
        return true;
      }

      return false;
    }

    static private bool IsDoubleQuote(char c)
    {
      // Straight and curly (U+201C, U+201D) marks are treated alike, so an opening mark need not
      // match the closing one.
      return ( ( c == '\"' ) || ( c == '\u201c' ) || ( c == '\u201d' ) );
    }

    /// <summary>
    /// Indicates if this object is equal to another.
    /// </summary>
    /// <param name="expression">An expression that might be equal to this one.</param>
    /// <returns>A Boolean indicating if the result is equal to this object.</returns>
    public override bool Equals(ExpressionInfo expression)
    {
      // Only the parsed values are compared, not the expression text or result type. "&HA" and
      // "10" are equal because both box Int32 10, but "10" and "10L" are not, since a boxed Int32
      // never equals a boxed Int64.
      ConstantExpressionInfo constExpr = expression as ConstantExpressionInfo;
      if (constExpr == null)
      {
        return false;
      }
      return object.Equals(this._constantResult, constExpr._constantResult);
    }

    /// <summary>
    /// Returns the hash code of this object.
    /// </summary>
    /// <returns>The hash code of this object</returns>
    public override int GetHashCode()
    {
      // Hashes the same value that Equals compares, so equal constants hash alike. A null value
      // hashes to HashSalt alone.
      return HashSalt ^ (_constantResult != null ? _constantResult.GetHashCode() : 0);
    }

  }
}
