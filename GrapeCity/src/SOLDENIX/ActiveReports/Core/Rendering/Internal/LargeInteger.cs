/*
 * Arbitrary-precision signed integers are kept as a sign flag plus a list of base-10000 limbs,
 * least significant first, and are built from decimal strings or longs. Each operator overload
 * taking a string or long converts it to a LargeInteger and delegates to the LargeInteger
 * overload. Addition and subtraction pick a path by operand signs, use Compare to order
 * magnitudes, and call AddMagnitudes or SubtractMagnitudes, the latter needing the larger
 * magnitude first. Multiplication is schoolbook over limbs, and division and remainder share one
 * long-division routine. Operators return new instances and leave their operands unchanged.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Globalization;

  /// <summary>
  /// Big int class for arbitrary precision integer arithmetic for converting to base 900
  /// </summary>
  internal class LargeInteger
  {
    /// <summary>
    /// The sign is kept apart from the magnitude in Digits; the magnitude helpers ignore it and the
    /// operators set it on each result afterwards.
    /// </summary>
    protected bool IsNegative;
    /// <summary>
    /// Despite the name, this is the radix of each limb: every entry of Digits lies in 0..9999 and
    /// holds four decimal digits.
    /// </summary>
    protected const int MaxDigits = 10000;

    /// <summary>
    /// Limbs run least significant first, so 123456789 is stored as [6789, 2345, 1]. Compare counts
    /// limbs before reading them, so results are trimmed of leading zero limbs.
    /// </summary>
    protected List<int> Digits = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Leaves Digits empty, which ToString prints as "0"; the arithmetic helpers that use this
    /// constructor fill Digits themselves.
    /// </summary>
    public LargeInteger()
    {
    }

    /// <summary>
    /// IsNegative starts false and ParseString only ever sets it to true, so a fresh instance takes
    /// its sign from the text alone.
    /// </summary>
    public LargeInteger(string value)
    {
      this.ParseString(value);
    }

    /// <summary>
    /// A negative value is negated first, then limbs are taken by repeated % and / 10000; the
    /// do-while always emits at least one limb, so zero becomes [0], and -20005 becomes IsNegative
    /// true with [5, 2].
    /// </summary>
    public LargeInteger(long value)
    {
      this.Digits.Clear();
      IsNegative = value < 0;
      if (IsNegative)
      {
        value = -value;
      }
      do
      {
        Digits.Add((int)(value % (long)MaxDigits));
        value /= (long)MaxDigits;
      }
      while (value != 0);
    }

    /// <summary>
    /// The limb list is copied into a new list, so SubtractMagnitudes and DivideWithRemainder can
    /// change the copy without touching the operand it came from.
    /// </summary>
    public virtual object Clone()
    {
      LargeInteger copy = new LargeInteger();
      copy.IsNegative = this.IsNegative;
      copy.Digits = new System.Collections.Generic.List<int>(this.Digits);
      return copy;
    }

    public enum NumericError
    {
      Overflow = 1
    }

    public class Defines
    {
      public class NumericErrMessage
      {
        internal LargeInteger.NumericError ErrorCode;

        internal string Message;

        internal NumericErrMessage(LargeInteger.NumericError errorCode, string message)
        {
          this.ErrorCode = errorCode;
          this.Message = message;
        }
      }

      /// <summary>
      /// Maps each NumericError code to its message text; the NumericException(NumericError)
      /// constructor searches this table.
      /// </summary>
      public static LargeInteger.Defines.NumericErrMessage[] MessageList = new LargeInteger.Defines.NumericErrMessage[]
      {
        new LargeInteger.Defines.NumericErrMessage(LargeInteger.NumericError.Overflow, "Overflow")
      };
    }

    [Serializable]
    public class NumericException : System.ApplicationException
    {
      internal string m_Message;

      public NumericException()
      {
      }

      public NumericException(string message) : base(message)
      {
      }

      public NumericException(string message, Exception innerException)
      {
      }

      protected NumericException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      {
      }

      /// <summary>
      /// Searches MessageList linearly for the code; a code with no entry falls back to "Error = "
      /// plus the enum name. This constructor sets m_Message, which the Message override returns.
      /// </summary>
      public NumericException(LargeInteger.NumericError error)
      {
        int index = 0;
        while (index < LargeInteger.Defines.MessageList.Length)
        {
          if (LargeInteger.Defines.MessageList[index].ErrorCode == error)
          {
            break;
          }
          index++;
        }
        if (index < LargeInteger.Defines.MessageList.Length)
        {
          this.m_Message = LargeInteger.Defines.MessageList[index].Message;
        }
        else
        {
          this.m_Message = "Error = " + error.ToString();
        }
      }

      public override string Message
      {
        get
        {
          return this.m_Message;
        }
      }
    }

    /// <summary>
    /// Text is built from the least significant limb up by prepending; every limb except the top
    /// one is padded to four digits with "d4" so inner zeros survive, e.g. [5, 12] gives "12" +
    /// "0005" = "120005". An empty list prints "0".
    /// </summary>
    public override string ToString()
    {
      string text = "";
      if (this.Digits.Count == 0)
      {
        text = "0";
      }
      else
      {
        int index=0;
        for (; index < this.Digits.Count - 1; ++index)
        {
          text = this.Digits[index].ToString("d4", CultureInfo.CurrentCulture) + text;
        }
        text = this.Digits[index].ToString(CultureInfo.CurrentCulture) + text;
      }
      if (this.IsNegative)
      {
        text = "-" + text;
      }
      return text;
    }

    public static LargeInteger operator +(LargeInteger left, string right)
    {
      return left + new LargeInteger(right);
    }

    public static LargeInteger operator +(LargeInteger left, long right)
    {
      return left + new LargeInteger(right);
    }

    /// <summary>
    /// Mixed signs become a subtraction of magnitudes with the larger first; SubtractMagnitudes
    /// keeps the sign of its first argument, so only the branches where the negative operand is
    /// larger set the flag, e.g. 3 + (-5): Compare gives -1, 5 - 3 = 2, marked negative. Equal
    /// signs add magnitudes and take the left sign.
    /// </summary>
    public static LargeInteger operator +(LargeInteger left, LargeInteger right)
    {
      if (!left.IsNegative && right.IsNegative)
      {
        if (LargeInteger.Compare(left, right, false) >= 0)
        {
          return LargeInteger.SubtractMagnitudes(left, right);
        }
        LargeInteger difference = LargeInteger.SubtractMagnitudes(right, left);
        difference.IsNegative = true;
        return difference;
      }
      else
        if (left.IsNegative && !right.IsNegative)
      {
        if (LargeInteger.Compare(left, right, false) <= 0)
        {
          return LargeInteger.SubtractMagnitudes(right, left);
        }
        LargeInteger negativeDifference = LargeInteger.SubtractMagnitudes(left, right);
        negativeDifference.IsNegative = true;
        return negativeDifference;
      }
      LargeInteger sum = LargeInteger.AddMagnitudes(left, right);
      sum.IsNegative = left.IsNegative;
      return sum;
    }

    /// <summary>
    /// Returns a new object rather than changing the operand, so value++ rebinds the variable to
    /// the sum.
    /// </summary>
    public static LargeInteger operator ++(LargeInteger value)
    {
      return value + new LargeInteger(1L);
    }

    public static LargeInteger operator -(LargeInteger left, string right)
    {
      return left - new LargeInteger(right);
    }

    public static LargeInteger operator -(LargeInteger left, long right)
    {
      return left - new LargeInteger(right);
    }

    /// <summary>
    /// Opposite signs add magnitudes: a negative left gives a negative result, a negative right a
    /// non-negative one. Equal signs subtract the smaller magnitude from the larger and flip the
    /// sign when the right one is larger, so 3 - 5 gives 2 negated and -3 - (-5) gives 2. Equal
    /// magnitudes give a fresh zero.
    /// </summary>
    public static LargeInteger operator -(LargeInteger left, LargeInteger right)
    {
      if (left.IsNegative && !right.IsNegative)
      {
        LargeInteger sum = LargeInteger.AddMagnitudes(left, right);
        sum.IsNegative = true;
        return sum;
      }
      else
      {
        if (!left.IsNegative && right.IsNegative)
        {
          return LargeInteger.AddMagnitudes(left, right);
        }
        else
        {
          int comparison = LargeInteger.Compare(left, right, false);
          if (comparison == 0)
          {
            return new LargeInteger(0L);
          }
          else if (comparison < 0)
          {
            LargeInteger reversed = LargeInteger.SubtractMagnitudes(right, left);
            reversed.IsNegative = !left.IsNegative;
            return reversed;
          }
          else
          {
            LargeInteger difference = LargeInteger.SubtractMagnitudes(left, right);
            difference.IsNegative = left.IsNegative;
            return difference;
          }
        }
      }
    }

    public static LargeInteger operator --(LargeInteger value)
    {
      return value - new LargeInteger(1L);
    }

    public static LargeInteger operator *(LargeInteger left, string right)
    {
      return left * new LargeInteger(right);
    }

    public static LargeInteger operator *(LargeInteger left, long right)
    {
      return left * new LargeInteger(right);
    }

    /// <summary>
    /// Schoolbook multiplication into leftCount + rightCount limbs, which holds any product of
    /// those sizes. Each limb product is at most 9999 * 9999, within int range; its high part goes
    /// straight to the next limb and the low part accumulates, then one pass carries every limb
    /// above 9999 upward. The sign is the exclusive or of the operand signs.
    /// </summary>
    public static LargeInteger operator *(LargeInteger left, LargeInteger right)
    {
      int leftCount = left.Digits.Count;
      int rightCount = right.Digits.Count;
      int length = leftCount + rightCount;
      LargeInteger result = new LargeInteger();
      result.Digits = new List<int>(length);
      result.Digits.AddRange(Enumerable.Repeat(0, length));
      int i;
      for (i = 0; i < rightCount; i++)
      {
        for (int j = 0; j < leftCount; j++)
        {
          int product = right.Digits[i] * left.Digits[j];
          if (product < MaxDigits)
          {
            result.Digits[i + j] += product;
          }
          else
          {
            result.Digits[i + j + 1] += product / MaxDigits;
            result.Digits[i + j] += product % MaxDigits;
          }
        }
      }
      // The pass runs upward so a carry added to limb i + 1 is itself normalized on the next
      // iteration.
      for (i = 0; i < length; i++)
      {
        if (result.Digits[i] >= MaxDigits)
        {
          result.Digits[i + 1] += (result.Digits[i] / MaxDigits);
          result.Digits[i] %= MaxDigits;
        }
      }
      i = length - 1;
      // Leading zero limbs are trimmed. A zero result keeps a single [0] limb, which
      // ToString prints as "0".
      while (i > 0 && result.Digits[i] == 0)
      {
        i--;
        length--;
      }
      if (result.Digits.Count != length)
      {
        result.Digits.RemoveRange(length, result.Digits.Count - length);
      }
      result.IsNegative = left.IsNegative != right.IsNegative;
      return result;
    }

    public static LargeInteger operator /(LargeInteger left, string right)
    {
      return left / new LargeInteger(right);
    }

    public static LargeInteger operator /(LargeInteger left, long right)
    {
      return left / new LargeInteger(right);
    }

    /// <summary>
    /// Both / and % work on magnitudes and set the sign at the end, so the quotient truncates
    /// toward zero.
    /// </summary>
    public static LargeInteger operator /(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.DivideWithRemainder(left, right, true);
    }

    public static LargeInteger operator %(LargeInteger left, string right)
    {
      return left % new LargeInteger(right);
    }

    public static LargeInteger operator %(LargeInteger left, long right)
    {
      return left % new LargeInteger(right);
    }

    public static LargeInteger operator %(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.DivideWithRemainder(left, right, false);
    }

    public static bool operator !=(LargeInteger left, string right)
    {
      return left != new LargeInteger(right);
    }

    public static bool operator !=(LargeInteger left, long right)
    {
      return left != new LargeInteger(right);
    }

    public static bool operator !=(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) != 0;
    }

    public static bool operator ==(LargeInteger left, string right)
    {
      return left == new LargeInteger(right);
    }

    public static bool operator ==(LargeInteger left, long right)
    {
      return left == new LargeInteger(right);
    }

    /// <summary>
    /// The equality and ordering operators compare signed values through Compare, unlike Equals
    /// below.
    /// </summary>
    public static bool operator ==(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) == 0;
    }

    public static bool operator >=(LargeInteger left, string right)
    {
      return left >= new LargeInteger(right);
    }

    public static bool operator >=(LargeInteger left, long right)
    {
      return left >= new LargeInteger(right);
    }

    public static bool operator >=(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) >= 0;
    }

    public static bool operator <=(LargeInteger left, string right)
    {
      return left <= new LargeInteger(right);
    }

    public static bool operator <=(LargeInteger left, long right)
    {
      return left <= new LargeInteger(right);
    }

    public static bool operator <=(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) <= 0;
    }

    public static bool operator >(LargeInteger left, string right)
    {
      return left > new LargeInteger(right);
    }

    public static bool operator >(LargeInteger left, long right)
    {
      return left > new LargeInteger(right);
    }

    public static bool operator >(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) > 0;
    }

    public static bool operator <(LargeInteger left, string right)
    {
      return left < new LargeInteger(right);
    }

    public static bool operator <(LargeInteger left, long right)
    {
      return left < new LargeInteger(right);
    }

    public static bool operator <(LargeInteger left, LargeInteger right)
    {
      return LargeInteger.Compare(left, right, true) < 0;
    }

    /// <summary>
    /// These implicit conversions let longs and decimal strings stand wherever a LargeInteger is
    /// expected, and a LargeInteger wherever a string is expected.
    /// </summary>
    public static implicit operator LargeInteger(long val)
    {
      return new LargeInteger(val);
    }

    public static implicit operator LargeInteger(string val)
    {
      return new LargeInteger(val);
    }

    public static implicit operator string(LargeInteger val)
    {
      return val.ToString();
    }

    /// <summary>
    /// Horner evaluation from the most significant limb; overflow of the multiplication is caught
    /// by dividing back by 10000, overflow of the addition by the sum turning negative, and either
    /// throws NumericException with Overflow. The sign is applied last, e.g. [5, 2] gives 2 * 10000
    /// + 5 = 20005.
    /// </summary>
    public static explicit operator long(LargeInteger val)
    {
      long result = 0;
      for (int index = val.Digits.Count - 1; index >= 0; index--)
      {
        long previous = result;
        result *= MaxDigits;
        if (previous != result / MaxDigits)
        {
          throw new LargeInteger.NumericException(LargeInteger.NumericError.Overflow);
        }

        result += val.Digits[index];
        if (result < 0)
        {
          throw new LargeInteger.NumericException(LargeInteger.NumericError.Overflow);
        }
      }
      if (val.IsNegative)
      {
        result = -result;
      }
      return result;
    }

    /// <summary>
    /// Equals and GetHashCode keep object identity, so two instances holding the same value are ==
    /// but not Equals, and hash-based collections treat them as distinct keys.
    /// </summary>
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// A leading '-' marks the value negative and leading zeros are skipped. Characters are read
    /// right to left, four per limb with place values 1, 10, 100, 1000, so "123456789" gives [6789,
    /// 2345, 1]. A non-digit drops everything collected so far, leaving only digits left of the
    /// leftmost non-digit: "12a34" gives [12]. "000" yields [0]; an empty string leaves Digits
    /// empty.
    /// </summary>
    protected void ParseString(string text)
    {
      this.Digits.Clear();
      int length = text.Length;
      const int MaxPlace = 1000;
      if (length > 0)
      {
        int start = (text[0] == '-') ? 1 : 0;
        if (start == 1)
        {
          IsNegative = true;
        }
        while (start < length && text[start] == '0')
        {
          start++;
        }
        int position = text.Length - 1;
        int chunk = 0;
        int place = 1;
        for (; position >= start; position--)
        {
          char c = text[position];
          if (c >= '0' && c <= '9')
          {
            // A place above 1000 means four digits already fill the chunk, so the fifth digit
            // starts a new limb.
            if (place > MaxPlace)
            {
              this.Digits.Add(chunk);
              place = 1;
              chunk = 0;
            }
            chunk += (c - '0') * place;
            place *= 10;
          }
          else
          {
            this.Digits.Clear();
            place = 1;
            chunk = 0;
          }
        }
        this.Digits.Add(chunk);
      }
    }

    /// <summary>
    /// Returns -1, 0 or 1. With signed false only magnitudes count; with signed true differing
    /// signs decide at once, and when both are negative invert flips every magnitude result, since
    /// the larger magnitude is then the smaller value. Limb counts are compared first, then limbs
    /// from the most significant down.
    /// </summary>
    protected static int Compare(LargeInteger left, LargeInteger right, bool signed)
    {
      bool invert = false;
      if (signed)
      {
        invert = left.IsNegative;
        if (left.IsNegative && !right.IsNegative)
        {
          return -1;
        }
        else
          if (!left.IsNegative && right.IsNegative)
        {
          return 1;
        }
      }
      int leftCount = left.Digits.Count;
      int rightCount = right.Digits.Count;
      if (leftCount > rightCount)
      {
        if (!invert)
        {
          return 1;
        }
        return -1;
      }
      if (leftCount < rightCount)
      {
        if (!invert)
        {
          return -1;
        }
        return 1;
      }
      for (int i = leftCount - 1; i >= 0; i--)
      {
        if (left.Digits[i] > right.Digits[i])
        {
          if (!invert)
          {
            return 1;
          }
          return -1;
        }
        if (left.Digits[i] < right.Digits[i])
        {
          if (!invert)
          {
            return -1;
          }
          return 1;
        }
      }
      return 0;
    }

    /// <summary>
    /// Adds limb by limb while either operand has limbs or a carry remains; the carry is at most 1,
    /// since two limbs plus a carry stay below 20000. The result is a new non-negative instance, so
    /// callers set its sign.
    /// </summary>
    protected static LargeInteger AddMagnitudes(LargeInteger left, LargeInteger right)
    {
      int i, sum;
      int carry = 0;
      int leftCount = left.Digits.Count;
      int rightCount = right.Digits.Count;
      LargeInteger result = new LargeInteger();
      for (i = 0; (i < leftCount) || (i < rightCount || (carry != 0)); i++)
      {
        sum = carry;
        carry = 0;
        if (i < leftCount)
        {
          sum += left.Digits[i];
        }
        if (i < rightCount)
        {
          sum += right.Digits[i];
        }
        if (sum >= MaxDigits)
        {
          carry = sum / MaxDigits;
          sum %= MaxDigits;
        }
        result.Digits.Add(sum);
      }
      return result;
    }

    /// <summary>
    /// Requires the magnitude of left to be at least that of right; the result is a clone of left
    /// and keeps its sign. A limb smaller than the right limb borrows 1 from the next; a limb
    /// driven to -1 by an earlier borrow becomes 9999 and borrows again, so [0, 0, 1] - [1] passes
    /// through [9999, -1, 1] to [9999, 9999, 0]. Leading zero limbs are then trimmed, keeping at
    /// least one.
    /// </summary>
    private static LargeInteger SubtractMagnitudes(LargeInteger left, LargeInteger right)
    {
      LargeInteger result = (LargeInteger)left.Clone();
      int i;
      int leftCount = left.Digits.Count, rightCount = right.Digits.Count;
      for (i = 0; i < leftCount || i < rightCount; i++)
      {
        if (result.Digits[i] < 0)
        {
          result.Digits[i] = 9999;
          result.Digits[i + 1] -= 1;
        }
        if (i < rightCount)
        {
          if (result.Digits[i] < right.Digits[i])
          {
            result.Digits[i + 1] -= 1;
            result.Digits[i] += MaxDigits;
          }
          result.Digits[i] -= right.Digits[i];
        }
      }
      i = leftCount - 1;
      while (i > 0 && result.Digits[i] == 0)
      {
        i--;
        leftCount--;
      }
      if (result.Digits.Count != leftCount)
      {
        result.Digits.RemoveRange(leftCount, result.Digits.Count - leftCount);
      }
      return result;
    }

    /// <summary>
    /// Works on magnitudes: leadingDivisor holds the top one or two divisor limbs and divisorShift
    /// counts the limbs below them. Each pass takes top remainder limbs until they reach
    /// leadingDivisor, divides, and shifts the estimate by the limb difference. The estimate is
    /// then subtracted from the remainder and added to the quotient until the remainder is below
    /// the divisor. E.g. 123456789 / 12345: leadingDivisor 12345, leading 12345 with one limb
    /// below, estimate 10000, remainder 6789.
    /// </summary>
    private static LargeInteger DivideWithRemainder(LargeInteger dividend, LargeInteger divisor, bool returnQuotient)
    {
      LargeInteger quotient = new LargeInteger(0L);
      LargeInteger remainder = (LargeInteger)dividend.Clone();
      var divisorCount = divisor.Digits.Count;
      int index = divisorCount - 1;
      int taken = 0;
      long leadingDivisor = 0;
      for (; index >= 0 && taken < 2; taken++)
      {
        leadingDivisor = leadingDivisor * MaxDigits + divisor.Digits[index--];
      }
      int divisorShift = index + 1;
      // With a zero divisor leadingDivisor is 0, so once this loop is entered the long division
      // below throws DivideByZeroException.
      while (LargeInteger.Compare(divisor, remainder, false) <= 0)
      {
        int remainderCount = remainder.Digits.Count;
        taken = 0;
        index = (remainderCount - 1);
        long leading = 0;
        while (index >= 0 && leading < leadingDivisor)
        {
          leading = leading * MaxDigits + remainder.Digits[index--];
          taken++;
        }
        int remainderShift = index + 1;
        leading /= leadingDivisor;
        // Appending four zeros per limb of shift multiplies by 10000 per limb, placing the
        // estimate at the position of the remainder limbs it came from.
        LargeInteger estimate = (remainderShift > divisorShift) ? new LargeInteger(leading.ToString() + new string('0', (remainderShift - divisorShift) * 4)) : new LargeInteger(leading);
        LargeInteger product;
        // The lower divisor limbs were left out of leadingDivisor, so the estimate can be too
        // large; it is stepped down by one until its product with the divisor no longer exceeds
        // the remainder.
        while (LargeInteger.Compare(remainder, product = estimate * divisor, false) < 0)
        {
          estimate--;
        }
        remainder = LargeInteger.SubtractMagnitudes(remainder, product);
        quotient = LargeInteger.AddMagnitudes(quotient, estimate);
      }
      // The Any check keeps a zero result non-negative whatever the operand signs.
      LargeInteger result = returnQuotient ? quotient : remainder;
      // The quotient sign follows both operands and the remainder follows the dividend, so -7 % 3
      // gives -1 and 7 % -3 gives 1.
      result.IsNegative = (returnQuotient ? dividend.IsNegative != divisor.IsNegative : dividend.IsNegative) && result.Digits.Any(d => d != 0);
      return result;
    }
  }
}
