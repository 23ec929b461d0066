/*
 * Adds JavaScript-style string methods to System.String as stateless extension methods. Each one
 * maps JavaScript index rules onto .NET String and Regex calls: doubles truncated to int,
 * out-of-range positions clamped, negative offsets counted from the end, and -1 or an empty string
 * instead of exceptions. The regular-expression overloads take a RegExp whose global flag chooses
 * between first-match and all-matches behaviour. Match results come back in a RegExpArray holding
 * group values, the input and the match index.
 */
namespace GrapeCity.DataVisualization.TypeScript;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public static class StringExtension {
  /// <summary>
  /// The index is truncated toward zero. ConvertToUtf32 throws when the index is outside the string
  /// or points at a lone surrogate. At a surrogate pair it returns the combined code point.
  /// </summary>
  public static int charCodeAt(this string text, double index) {
    return Char.ConvertToUtf32(text, (int)index);
  }
  public static string charAt(this string text, double index) {
    // Out-of-range positions return an empty string instead of throwing. The check runs on the
    // double, so an index such as 2.7 passes and reads position 2.
    if (index >= text.Length || index < 0) return "";
    char ch = text[(int)index];
    return ch.ToString();
  }
  public static string concat(this string text, params string[] strs) {
    StringBuilder sb = new StringBuilder(text);
    foreach (string str in strs) {
      sb.Append(str);
    }
    return sb.ToString();
  }
  public static int indexOf(this string text, string subStr) {
    return indexOf(text, subStr, 0);
  }
  public static int indexOf(this string text, string subStr, double fromIndex) {
    // A null or empty substring gives -1 before any search is made.
    if (string.IsNullOrEmpty(subStr)) return -1;
    // The start is clamped to 0..Length so String.IndexOf cannot throw. This .NET overload
    // compares using the current culture.
    int res = text.IndexOf(subStr, (int)Math.Max(0, Math.Min(fromIndex, text.Length)));
    // Comparing against the unclamped fromIndex matters for fractions: "abab".indexOf("b", 1.5)
    // searches from 1, finds 1, and returns -1 because 1 < 1.5.
    if (res < 0 || res < fromIndex) return -1;
    return res;
  }
  public static int lastIndexOf(this string text, string subStr) {
    return lastIndexOf(text, subStr, Int32.MaxValue);
  }
  public static int lastIndexOf(this string text, string subStr, double fromIndex) {
    if (subStr == null) return -1;
    // LastIndexOf with a start index only finds matches that end at or before that index, so
    // adding subStr.Length - 1 lets a match beginning exactly at fromIndex count. The sum is
    // capped at Length - 1. Example: "abcabc".lastIndexOf("bc", 1) searches back from 2 and finds
    // 1. Empty text skips the start index, which would be out of range.
    int res = text.Length == 0 ? text.LastIndexOf(subStr) : text.LastIndexOf(subStr, (int)Math.Max(0, Math.Min(text.Length - 1, Math.Max(0, fromIndex) + subStr.Length - 1)));
    if (fromIndex < 0) fromIndex = 0;
    // Matches beyond the clamped fromIndex are rejected, so a negative fromIndex only accepts a
    // match at 0.
    if (res < 0 || !(fromIndex >= res)) return -1;
    return res;
  }
  public static RegExpArray match(this string text, string regex) {
    // The pattern runs twice, once to test and once to capture. Every group, with group 0 as the
    // whole match, is pushed, and a group that did not take part contributes an empty Value.
    if (!Regex.IsMatch(text, regex)) return null;
    RegExpArray array = new RegExpArray();
    Match match = Regex.Match(text, regex);
    foreach (Group g in match.Groups) {
      array.push(g.Value);
    }
    array.input = text;
    array.index = match.Index;
    return array;
  }
  public static RegExpArray match(this string text, RegExp regex) {
    if (!regex.IsMatch(text)) return null;
    RegExpArray array = new RegExpArray();
    // Without the global flag, groups that did not take part are stored as null. This differs from
    // the string-pattern overload above.
    if (!regex.global) {
      Match match = regex.Match(text);
      foreach (Group group in match.Groups) {
        if (group.Success)
          array.Add(group.Value);
        else array.Add(null);
      }
      array.input = text;
      array.index = match.Index;
    }
    else {
      // With the global flag only whole-match values are collected, and input and index are left
      // unset.
      MatchCollection matches = regex.Matches(text);
      foreach (Match match in matches) {
        array.Add(match.Value);
      }
    }
    return array;
  }
  public static string replace(this string text, string subStr, string newSubStr) {
    // A null subStr returns the text unchanged. Otherwise every occurrence is replaced using
    // ordinal comparison, and an empty subStr makes String.Replace throw.
    if (subStr == null) return text;
    return text.Replace(subStr, newSubStr);
  }
  public static string replace(this string text, RegExp regex, string replacement) {
    // The count of 1 limits a non-global replace to the first match. The replacement string uses
    // .NET substitution syntax such as $1.
    if (regex.global) {
      return regex.Replace(text, replacement);
    }
    else {
      return regex.Replace(text, replacement, 1);
    }
  }
  public static string replace(this string text, RegExp regex, Func<string, string, string> func) {
    // The callback gets the whole match and the first capture. If the pattern has no such capture,
    // GroupCollection returns an unsuccessful group, so the callback receives an empty string. Its
    // result passes through Match.Result, which expands $ substitutions, so a literal dollar sign
    // must be returned as $$.
    if (!regex.IsMatch(text)) return text;
    if (regex.global) {
      string res = "";
      int prevIndex = 0;
      // Builds the output from the gap before each match plus its replacement, with prevIndex
      // marking where the previous match ended. Example: "a1b22" with \d+ appends "a" and the
      // replacement for "1", then "b" and the replacement for "22", ending with prevIndex 5 and an
      // empty tail.
      foreach (Match match in regex.Matches(text)) {
        GroupCollection group = match.Groups;
        string subStr = func(group[0].Value, group[1].Value);
        res += text.Substring(prevIndex, match.Index - prevIndex) + match.Result(subStr);
        prevIndex = match.Index + match.Length;
      }
      res += text.Substring(prevIndex);
      return res;
    }
    else {
      // The IsMatch check above guarantees this match succeeds, so Index and Length are valid.
      Match match = regex.Match(text);
      GroupCollection group = match.Groups;
      string subStr = func(group[0].Value, group[1].Value);
      return text.Substring(0, match.Index) + match.Result(subStr) + text.Substring(match.Index + match.Length);
    }
  }
  /// <summary>
  /// Same flow as the two-argument callback overload, passing the first two captures.
  /// </summary>
  public static string replace(this string text, RegExp regex, Func<string, string, string, string> func) {
    if (!regex.IsMatch(text)) return text;
    if (regex.global) {
      string res = "";
      int prevIndex = 0;
      foreach (Match match in regex.Matches(text)) {
        GroupCollection group = match.Groups;
        string subStr = func(group[0].Value, group[1].Value, group[2].Value);
        res += text.Substring(prevIndex, match.Index - prevIndex) + match.Result(subStr);
        prevIndex = match.Index + match.Length;
      }
      res += text.Substring(prevIndex);
      return res;
    }
    else {
      Match match = regex.Match(text);
      GroupCollection group = match.Groups;
      string subStr = func(group[0].Value, group[1].Value, group[2].Value);
      return text.Substring(0, match.Index) + match.Result(subStr) + text.Substring(match.Index + match.Length);
    }
  }
  /// <summary>
  /// Same flow again, passing the first three captures.
  /// </summary>
  public static string replace(this string text, RegExp regex, Func<string, string, string, string, string> func) {
    if (!regex.IsMatch(text)) return text;
    if (regex.global) {
      string res = "";
      int prevIndex = 0;
      foreach (Match match in regex.Matches(text)) {
        GroupCollection group = match.Groups;
        string subStr = func(group[0].Value, group[1].Value, group[2].Value, group[3].Value);
        res += text.Substring(prevIndex, match.Index - prevIndex) + match.Result(subStr);
        prevIndex = match.Index + match.Length;
      }
      res += text.Substring(prevIndex);
      return res;
    }
    else {
      Match match = regex.Match(text);
      GroupCollection group = match.Groups;
      string subStr = func(group[0].Value, group[1].Value, group[2].Value, group[3].Value);
      return text.Substring(0, match.Index) + match.Result(subStr) + text.Substring(match.Index + match.Length);
    }
  }
  public static int search(this string text, string pattern) {
    return search(text, new RegExp(pattern, ""));
  }
  public static int search(this string text, RegExp regex) {
    Match match;
    // Returns the position of the first match only, whatever the global flag is.
    if ((match = regex.Match(text)).Success) {
      return match.Index;
    }
    return -1;
  }
  public static string slice(this string text, double startIndex) {
    return slice(text, startIndex, Int32.MaxValue);
  }
  public static string slice(this string text, double start, double end) {
    while (true) {
      int length = text.Length;
      int startPos = (int)start;
      int endPos = (int)end;
      // Negative positions count back from the end: "hello".slice(-3, -1) gives positions 2 and 4,
      // so "ll". The start is then floored at 0 and the end capped at the length, and an empty or
      // reversed range gives "".
      startPos = startPos < 0 ? text.Length + startPos : startPos;
      endPos = endPos < 0 ? text.Length + endPos : endPos;
      startPos = Math.Max(0, startPos);
      endPos = Math.Min(length, endPos);
      if (endPos <= startPos) return "";
      return text.Substring(startPos, endPos - startPos);
    }
  }
  public static List<string> split(this string text, string separator) {
    return split(text, separator, Int32.MaxValue);
  }
  public static List<string> split(this string text, string separator, double limit) {
    int maxLength;
    // A limit that truncates to zero or below means no limit, the same as the Int32.MaxValue
    // default.
    if ((int)limit > 0)
    {
        maxLength = (int)limit;
    }
    else
    {
        maxLength = Int32.MaxValue;
    }

    // A null separator yields a one-element list holding the whole text. The text is always split
    // fully and the list cut afterwards, so "a,b,c" with limit 2 gives ["a","b"].
    string[] split = separator == null ? new string[] {text} : text.Split(new string[] {separator}, Int32.MaxValue, StringSplitOptions.None);
    List<string> res = new List<string>();
    maxLength = Math.Min(maxLength, split.Length);
    for (int i = 0; i < maxLength; i++)
      res.Add(split[i]);
    return res;
  }
  public static List<string> split(this string text, RegExp regex) {
    List<string> res = new List<string>();
    string[] split = regex.Split(text);
    foreach (var item in split) {
      res.Add(item);
    }
    return res;
  }
  public static string substr(this string text, double start) {
    return substr(text, start, Int32.MaxValue);
  }
  public static string substr(this string text, double start, double count) {
    int length = text.Length;
    int startPos = (int)start;
    int len = (int)count;
    // A negative start counts from the end and is floored at 0. A start at or past the end, or a
    // count of zero or less, returns "". Otherwise count is capped at the remaining length:
    // "hello".substr(-3, 2) starts at 2 and returns "ll".
    if (startPos < 0) startPos = Math.Max(0, startPos + length);
    if (startPos >= length) return "";
    if (len <= 0) return "";
    len = Math.Min(len, length - startPos);
    return text.Substring(startPos, len);
  }
  public static string substring(this string text, double start) {
    return substring(text, start, Int32.MaxValue);
  }
  public static string substring(this string text, double start, double end) {
    int length = text.Length;
    int startPos = (int)start;
    int endPos = (int)end;
    // Both bounds are clamped to 0..Length and swapped when reversed, so "hello".substring(4, 1)
    // returns "ell" and negative bounds act as 0.
    startPos = Math.Min(startPos, length);
    endPos = Math.Min(endPos, length);
    startPos = Math.Max(0, startPos);
    endPos = Math.Max(0, endPos);
    if (startPos > endPos) {
      var tmp = startPos;
      startPos = endPos;
      endPos = tmp;
    }
    return text.Substring(startPos, endPos - startPos);
  }
  public static string toLowerCase(this string text) {
    // ToLower and ToUpper use the current culture.
    return text.ToLower();
  }
  public static string toUpperCase(this string text) {
    return text.ToUpper();
  }
  /// <summary>
  /// The locale variants reuse the same conversions, so each pair behaves identically.
  /// </summary>
  public static string toLocaleLowerCase(this string text) {
    return toLowerCase(text);
  }
  public static string toLocaleUpperCase(this string text) {
    return toUpperCase(text);
  }
  public static int localeCompare(this string text, string compareString) {
    return JavaScriptHelper.compareString(text, compareString);
  }
  public static string trim(this string text) {
    // Trim, TrimStart and TrimEnd without arguments remove Unicode white space.
    return text.Trim();
  }
  public static string trimStart(this string text) {
    return text.TrimStart();
  }
  public static string trimEnd(this string text) {
    return text.TrimEnd();
  }
  /// <summary>
  /// The same string instance is returned, with no copy made.
  /// </summary>
  public static string toString(this string text) {
    return text;
  }
  public static string valueOf(this string text) {
    return text;
  }
}
