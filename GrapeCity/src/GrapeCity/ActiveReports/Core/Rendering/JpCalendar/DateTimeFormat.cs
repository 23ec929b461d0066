/*
 * Formats DateTime values for Japanese-calendar cultures with its own custom-pattern interpreter
 * when a multi-character pattern contains the era specifier 'g', and otherwise hands the work to
 * DateTime.ToString. The interpreter walks the pattern one run of repeated characters at a time
 * and appends each field to a single StringBuilder through small helpers for digits, quoted
 * literals and time zones. Era names and years come from whichever Calendar is passed in, so a
 * JapaneseCalendarEx placed in CustomJpCalendar supplies them, and if that calendar was built
 * around an error, formatting throws that error instead.
 */
using System;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.JpCalendar
{
  public static class DateTimeFormat
  {
    /// <summary>
    /// Sentinel for "no explicit offset"; the time zone helpers compare against it and then take
    /// the offset from the local time zone.
    /// </summary>
    private static readonly TimeSpan NullOffset = TimeSpan.MinValue;

    /// <summary>
    /// Index n-1 gives a pattern that pads to n digits, covering 1 to 7 fractional-second digits.
    /// </summary>
    private static string[] FixedNumberFormats = new string[7]
    { "0", "00", "000", "0000", "00000", "000000", "0000000" };

    /// <summary>
    /// Process-wide calendar used instead of the culture's own Japanese calendar whenever it is
    /// set; when it carries an Error, every call that takes the era path throws that error.
    /// </summary>
    public static JapaneseCalendarEx CustomJpCalendar;

    public static string Format(string format, DateTime arg, CultureInfo culture)
    {
      // The custom path runs only for patterns longer than one character that contain 'g', with a
      // culture whose LCID is 1041 and whose calendar is a JapaneseCalendar; single-character
      // standard patterns such as "g" always go to DateTime.ToString.
      if (!string.IsNullOrEmpty(format) && format.Length > 1 && (format.Contains("g") && culture != null) &&
          culture.LCID == 1041 && culture.DateTimeFormat.Calendar is JapaneseCalendar)
      {
        if (CustomJpCalendar != null && CustomJpCalendar.Error != null)
          throw CustomJpCalendar.Error;
        return FormatCustomized(arg, format, culture.DateTimeFormat, CustomJpCalendar ?? culture.DateTimeFormat.Calendar);
      }
      return arg.ToString(format, culture);
    }

    /// <summary>
    /// Writes digits right to left into a 16-char buffer, then left-pads with '0' up to len, which
    /// is capped at 2: value 7 with len 2 gives "07", value 5 with len 4 gives "05", and value 2024
    /// with len 4 gives "2024".
    /// </summary>
    private static void FormatDigits(StringBuilder outputBuilder, int value, int len)
    {
      if (len > 2)
        len = 2;
      char[] chArray = new char[16];
      int length = chArray.Length;
      int num1 = value;
      do
      {
        --length;
        chArray[length] = (char) (num1 % 10 + 48);
        num1 /= 10;
      } while (num1 != 0 && length > 0);
      int num2 = chArray.Length - length;
      while (num2 < len && length > 0)
      {
        --length;
        chArray[length] = '0';
        ++num2;
      }
      outputBuilder.Append(chArray, length, num2);
    }

    /// <summary>
    /// Counts how many times patternChar repeats from pos, the first one included, so it is never
    /// less than 1: "MMMM" at 0 gives 4.
    /// </summary>
    private static int ParseRepeatPattern(string format, int pos, char patternChar)
    {
      int length = format.Length;
      int index1 = pos + 1;
      for (; index1 < length && (int) format[index1] == (int) patternChar; ++index1){}
      return index1 - pos;
    }

    /// <summary>
    /// Exactly three letters select the abbreviated name; four or more select the full name, here
    /// and in FormatMonth.
    /// </summary>
    private static string FormatDayOfWeek(int dayOfWeek, int repeat, DateTimeFormatInfo format) => repeat == 3 ? format.GetAbbreviatedDayName((DayOfWeek) dayOfWeek) : format.GetDayName((DayOfWeek) dayOfWeek);

    private static string FormatMonth(int month, int repeat, DateTimeFormatInfo format) => repeat == 3 ? format.GetAbbreviatedMonthName(month) : format.GetMonthName(month);

    /// <summary>
    /// Copies the text between the opening quote at pos and the next matching quote into result,
    /// taking the character after a backslash literally, and returns the characters consumed
    /// including both quotes, so 'ab' gives 4; an unclosed quote or a trailing backslash throws
    /// FormatException.
    /// </summary>
    private static int ParseQuoteString(string format, int pos, StringBuilder result)
    {
      int length = format.Length;
      int num1 = pos;
      char ch1 = format[pos++];
      bool flag = false;
      while (pos < length)
      {
        char ch2 = format[pos++];
        if ((int) ch2 == (int) ch1)
        {
          flag = true;
          break;
        }
        if ((int) ch2 == 92)
        {
          if (pos >= length)
            throw new FormatException("Invalid string");
          result.Append(format[pos++]);
        }
        else
          result.Append(ch2);
      }
      return !flag ? throw new FormatException("Bad quote") : pos - num1;
    }

    /// <summary>
    /// Returns the code of the character after pos, or -1 when pos is the last position, so callers
    /// can reject a dangling escape.
    /// </summary>
    private static int ParseNextChar(string format, int pos) => pos >= format.Length - 1 ? -1 : (int) format[pos + 1];

    public static string FormatCustomized(DateTime dateTime, string format, DateTimeFormatInfo dtfi, Calendar calendar)
    {
      StringBuilder outputBuilder = new StringBuilder(16);
      // Never reassigned in this method, so the zone specifiers always fall back to the local time
      // zone.
      TimeSpan offset = NullOffset;
      // flag1 records that an era ('g') has been written; it turns 'Y' into an era-year specifier
      // and enables the first-year character.
      bool flag1 = false;
      // flag2 stays true until a month, day or year field is written, and tells the 'z' handler
      // that the pattern has no date part.
      bool flag2 = true;
      int pos;
      for (pos = 0; pos < format.Length;)
      {
        char patternChar = format[pos];
        switch (patternChar)
        {
          case 'H':
            int num21 = ParseRepeatPattern(format, pos, patternChar);
            FormatDigits(outputBuilder, dateTime.Hour, num21);
            pos += num21;
            continue;
          case 'K':
            // K consumes one character and writes Z, a +hh:mm local offset or nothing, depending
            // on the value's Kind.
            int num1 = 1;
            FormatCustomizedRoundripTimeZone(dateTime, offset, outputBuilder);
            pos += num1;
            continue;
          case 'M':
            int num2 = ParseRepeatPattern(format, pos, patternChar);
            int month = calendar.GetMonth(dateTime);
            // One or two Ms give the month number from the calendar, three the abbreviated name,
            // four or more the full name.
            if (num2 <= 2)
              FormatDigits(outputBuilder, month, num2);
            else
              outputBuilder.Append(FormatMonth(month, num2, dtfi));
            flag2 = false;
            pos += num2;
            continue;
          case '\\':
            // A backslash emits the next character literally and both are skipped; a trailing
            // backslash throws.
            int num3 = ParseNextChar(format, pos);
            if (num3 < 0)
              throw new FormatException("Invalid string");
            outputBuilder.Append((char) num3);
            int num4 = 2;
            pos += num4;
            continue;
          case 'd':
            int num5 = ParseRepeatPattern(format, pos, patternChar);
            // d and dd give the day of month; three or more d's switch to the weekday name.
            if (num5 <= 2)
            {
              int dayOfMonth = calendar.GetDayOfMonth(dateTime);
              FormatDigits(outputBuilder, dayOfMonth, num5);
            }
            else
            {
              int dayOfWeek = (int) calendar.GetDayOfWeek(dateTime);
              outputBuilder.Append(FormatDayOfWeek(dayOfWeek, num5, dtfi));
            }
            flag2 = false;
            pos += num5;
            continue;
          case 'f':
          case 'F':
            int repeat1 = ParseRepeatPattern(format, pos, patternChar);
            if (repeat1 > 7)
              throw new FormatException("Invalid string");
            // Ticks % 10^7 is the sub-second part in 100-ns units; dividing by 10^(7-n) keeps the
            // first n digits, so a fraction of 1234567 ticks with "ff" gives 12.
            long num6 = dateTime.Ticks % 10000000L / (long) Math.Pow(10.0, 7 - repeat1);
            // Lowercase f always prints exactly n digits, zeros included.
            if ((int) patternChar == 102)
            {
              outputBuilder.Append(num6.ToString(FixedNumberFormats[repeat1 - 1], CultureInfo.InvariantCulture));
              pos += repeat1;
              continue;
            }
            int num7 = repeat1;
            // Uppercase F drops trailing zeros: "FFF" with 1200000 ticks gives 120, trimmed to 12
            // with two digits left.
            for (; num7 > 0 && num6 % 10L == 0L; num6 /= 10L)
              --num7;
            if (num7 > 0)
            {
              outputBuilder.Append(num6.ToString(FixedNumberFormats[num7 - 1], CultureInfo.InvariantCulture));
              pos += repeat1;
              continue;
            }
            // When every digit was zero nothing is written, and a '.' just before it is removed,
            // so "ss.FFF" on a whole second leaves no dangling point.
            if (outputBuilder.Length > 0 && (int) outputBuilder[outputBuilder.Length - 1] == 46)
              outputBuilder.Remove(outputBuilder.Length - 1, 1);
            pos += repeat1;
            continue;
          case 'g':
            int num8 = ParseRepeatPattern(format, pos, patternChar);
            int era = calendar.GetEra(dateTime);
            // The era name comes from the EraInfo when the calendar is a JapaneseCalendarEx that
            // knows this era; otherwise from the DateTimeFormatInfo.
            EraInfo eraInfo = (calendar as JapaneseCalendarEx)?.GetEraInfo(era);
            outputBuilder.Append(eraInfo != null ? eraInfo.EraName : dtfi.GetEraName(calendar.GetEra(dateTime)));
            pos += num8;
            flag1 = true;
            continue;
          case 'h':
            int num9 = ParseRepeatPattern(format, pos, patternChar);
            // Hours 0 and 12 both print as 12 on the 12-hour clock.
            int num10 = dateTime.Hour % 12;
            if (num10 == 0)
              num10 = 12;
            FormatDigits(outputBuilder, num10, num9);
            pos += num9;
            continue;
          case 'm':
            int num11 = ParseRepeatPattern(format, pos, patternChar);
            FormatDigits(outputBuilder, dateTime.Minute, num11);
            pos += num11;
            continue;
          case 's':
            int num12 = ParseRepeatPattern(format, pos, patternChar);
            FormatDigits(outputBuilder, dateTime.Second, num12);
            pos += num12;
            continue;
          case 't':
            int num13 = ParseRepeatPattern(format, pos, patternChar);
            // A single t writes only the first character of the designator, or nothing if the
            // designator is empty; tt or more writes the whole designator.
            if (num13 == 1)
            {
              if (dateTime.Hour < 12)
              {
                if (dtfi.AMDesignator.Length >= 1)
                  outputBuilder.Append(dtfi.AMDesignator[0]);
              }
              else if (dtfi.PMDesignator.Length >= 1)
                outputBuilder.Append(dtfi.PMDesignator[0]);
            }
            else
              outputBuilder.Append(dateTime.Hour < 12 ? dtfi.AMDesignator : dtfi.PMDesignator);
            pos += num13;
            continue;
          case 'y':
          case 'Y':
            // Uppercase Y is copied as a literal unless an era was written earlier in the pattern,
            // so its position relative to g matters.
            if ((int) patternChar == 89 && !flag1)
            {
              outputBuilder.Append(patternChar);
              ++pos;
              continue;
            }
            // The year comes from the calendar, so with a Japanese calendar it is the era year,
            // not the Gregorian year.
            int year1 = calendar.GetYear(dateTime);
            int num14 = ParseRepeatPattern(format, pos, patternChar);
            // Year 1 of an era, after g and with Y, prints a fixed character instead of a number;
            // every other year is at least two digits whatever the count of y's.
            if (year1 == 1 && flag1 && (int) patternChar == 89)
              outputBuilder.Append("元");
            else
              FormatDigits(outputBuilder, year1, num14 <= 2 ? num14 : 2);

            flag2 = false;
            pos += num14;
            continue;
          case 'z':
            int num15 = ParseRepeatPattern(format, pos, patternChar);
            FormatCustomizedTimeZone(dateTime, offset, format, num15, flag2, outputBuilder);
            pos += num15;
            continue;
          case ':':
            // ':' and '/' are replaced by the culture's time and date separators rather than
            // copied.
            outputBuilder.Append(dtfi.TimeSeparator);
            int num16 = 1;
            pos += num16;
            continue;
          case '/':
            outputBuilder.Append(dtfi.DateSeparator);
            int num17 = 1;
            pos += num17;
            continue;
          default:
            switch (patternChar)
            {
              // Quoted text is copied without its quotes.
              case '"':
              case '\'':
                StringBuilder result = new StringBuilder();
                int num18 = ParseQuoteString(format, pos, result);
                outputBuilder.Append(result);
                pos += num18;
                continue;
              case '%':
                int num19 = ParseNextChar(format, pos);
                // % formats the next character on its own through a recursive call, so "%d" gives
                // the day without padding; "%%" or a trailing % throws.
                if (num19 < 0 || num19 == 37)
                  throw new FormatException("Invalid string");
                StringBuilder stringBuilder = outputBuilder;
                DateTime dateTime1 = dateTime;
                char ch = (char) num19;
                string format1 = ch.ToString();
                DateTimeFormatInfo dtfi1 = dtfi;
                Calendar calendar1 = calendar;
                string str = FormatCustomized(dateTime1, format1, dtfi1, calendar1);
                stringBuilder.Append(str);
                int num20 = 2;
                pos += num20;
                continue;
              default:
                // Any other character is copied unchanged.
                outputBuilder.Append(patternChar);
                ++pos;
                continue;
            }
        }
      }
      return outputBuilder.ToString();
    }

    private static void FormatCustomizedTimeZone(DateTime dateTime, TimeSpan offset, string format, int repeat,
      bool isDateOmitted, StringBuilder outputBuilder)
    {
      // Without an explicit offset, a pure time value (under one day of ticks) in a pattern with
      // no date field uses the current local offset; otherwise the offset is the local zone's
      // offset for the value itself, with a UTC value read as local wall-clock time.
      if (offset == NullOffset)
      {
        if (isDateOmitted && dateTime.Ticks < TimeSpan.TicksPerDay)
        {
          offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }
        else
        {
          if (dateTime.Kind == DateTimeKind.Utc)
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
          offset = TimeZoneInfo.Local.GetUtcOffset(dateTime);
        }
      }
      if (offset >= TimeSpan.Zero)
      {
        outputBuilder.Append('+');
      }
      else
      {
        outputBuilder.Append('-');
        offset = offset.Negate();
      }
      // z gives unpadded hours, zz two-digit hours and zzz adds :mm, so an offset of +9 hours
      // gives +9, +09 and +09:00.
      if (repeat <= 1)
        outputBuilder.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, "{0:0}", offset.Hours);
      else
      {
        outputBuilder.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, "{0:00}", offset.Hours);
        if (repeat >= 3)
          outputBuilder.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, ":{0:00}", offset.Minutes);
      }
    }

    private static void FormatCustomizedRoundripTimeZone(DateTime dateTime, TimeSpan offset, StringBuilder sb)
    {
      // Unspecified values get no zone text, UTC values get Z, and local values get the local
      // offset as +hh:mm.
      if (offset == NullOffset)
      {
        switch (dateTime.Kind)
        {
          case DateTimeKind.Utc:
            sb.Append("Z");
            return;
          case DateTimeKind.Local:
            offset = TimeZoneInfo.Local.GetUtcOffset(dateTime);
            break;
          default:
            return;
        }
      }
      if (offset >= TimeSpan.Zero)
      {
        sb.Append('+');
      }
      else
      {
        sb.Append('-');
        offset = offset.Negate();
      }

      sb.AppendFormat((IFormatProvider) CultureInfo.InvariantCulture, "{0:00}:{1:00}", offset.Hours,
        offset.Minutes);
    }
  }
}
