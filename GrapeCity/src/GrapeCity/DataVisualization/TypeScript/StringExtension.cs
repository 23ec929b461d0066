/*
 * Gives .NET strings lowercase counterparts of common text operations: indexing, searching,
 * slicing, splitting, regex matching and callback-based replacement. Numeric arguments arrive as
 * double and are cut to int before use, and many members clamp out-of-range or negative positions
 * instead of throwing. The RegExp-based members branch on the expression's global flag: the
 * non-global path works on the first match only, and the global path walks every match. The
 * shorter overloads forward to a fuller one with a default: 0 for indexOf, int.MaxValue for
 * lastIndexOf, slice, split, substr and substring, and a RegExp built from the pattern for search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.RegularExpressions;

namespace GrapeCity.DataVisualization.TypeScript
{
    /// <summary>
    /// Stateless extension methods; each one reads only its arguments and returns a new value.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Unlike charAt, the index is not range-checked, so an index past either end throws. At a
        /// high surrogate followed by a low surrogate it returns the combined code point; a lone or
        /// low surrogate at that position makes ConvertToUtf32 throw.
        /// </summary>
        public static int charCodeAt(this string text, double index)
        {
            return char.ConvertToUtf32(text, (int)index);
        }

        /// <summary>
        /// The range test uses the double value, so -0.5 and Length both give "". Inside the range
        /// the fraction is dropped: on "abcde", 2.7 reads index 2 and returns "c".
        /// </summary>
        public static string charAt(this string text, double index)
        {
            switch (index < 0 || index >= text.Length)
            {
                case true:
                    return "";
            }

            return text[(int)index].ToString();
        }

        /// <summary>
        /// Appends each string in argument order; a null entry adds nothing.
        /// </summary>
        public static string concat(this string text, params string[] strs)
        {
            var ss = new StringBuilder(text);
            foreach (var s in strs)
            {
                ss.Append(s);
            }
            return ss.ToString();
        }

        public static int indexOf(this string text, string subStr)
        {
            return indexOf(text, subStr, 0);
        }

        /// <summary>
        /// A null or empty subStr returns -1 here, where string.IndexOf would report a match at the
        /// start. The start is clamped into [0, Length] so the search never throws. For example, on
        /// "abcabc" with "bc" and fromIndex 2, the search starts at 2, finds 4, and 4 &gt;= 2
        /// returns 4. A fromIndex of 10 clamps to 6 and finds nothing. The search uses the current
        /// culture's comparison.
        /// </summary>
        public static int indexOf(this string text, string subStr, double fromIndex)
        {
            switch (string.IsNullOrEmpty(subStr))
            {
                case true:
                    return -1;
            }

            int index = text.IndexOf(subStr, (int)System.Math.Max(0, System.Math.Min(fromIndex, text.Length)));
            switch (index >= fromIndex)
            {
                case true:
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// int.MaxValue is clamped to Length - 1 below, so the whole string is searched.
        /// </summary>
        public static int lastIndexOf(this string text, string subStr)
        {
            return lastIndexOf(text, subStr, int.MaxValue); ;
        }

        /// <summary>
        /// Only null is rejected; an empty subStr still goes to LastIndexOf.
        /// </summary>
        public static int lastIndexOf(this string text, string subStr, double fromIndex)
        {
            switch (subStr == null)
            {
                case true:
                    return -1;
            }

            // The backward search starts where a match beginning at fromIndex would end.
            int i = text.Length == 0 ? text.LastIndexOf(subStr) : text.LastIndexOf(subStr, (int)System.Math.Max(0, System.Math.Min(text.Length - 1, System.Math.Max(0, fromIndex) + subStr.Length - 1)));
            // Negative fromIndex is raised to 0 only after the search, so the check below then
            // accepts only a match starting at position 0.
            fromIndex = (fromIndex < 0) ? 0 : fromIndex;

            switch (i < 0)
            {
                case true:
                    return -1;
            }

            // The search may start up to subStr.Length - 1 characters past fromIndex, so a match
            // starting after fromIndex is rejected here. For example, on "abcabc" with "bc":
            // fromIndex 4 searches from 5, finds 4 and returns 4. fromIndex 3 searches from 4,
            // finds 1 and returns 1.
            switch (fromIndex >= i)
            {
                case true:
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Runs the pattern twice, once to test and once to match, using default options. Every
        /// group, group 0 included, is pushed in number order. A group that did not take part
        /// contributes its Value, which is "", not null. Returns null when there is no match.
        /// </summary>
        public static RegExpArray match(this string text, string regex)
        {
            switch (Regex.IsMatch(text, regex))
            {
                case true:
                    RegExpArray strs = new RegExpArray();
                    var result = Regex.Match(text, regex);
                    var enumerator = result.Groups.GetEnumerator();
                    // The group enumerator is non-generic, so it is disposed only if it turns out
                    // to implement IDisposable.
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var item = (Group)enumerator.Current;
                            strs.push(item.Value);
                        }
                    }
                    finally
                    {
                        var disp = enumerator as IDisposable;
                        if (disp != null) disp.Dispose();
                    }
                    // input and index describe the first match: the searched text and where the
                    // whole match begins.
                    strs.input = text;
                    strs.index = result.Index;
                    return strs;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null when the expression does not match at all.
        /// </summary>
        public static RegExpArray match(this string text, RegExp regex)
        {
            switch (regex.IsMatch(text))
            {
                case true:
                    switch (regex.global)
                    {
                        // Non-global: group 0 followed by each numbered group. Unmatched groups
                        // are stored as null so callers can tell them apart from empty captures.
                        // For example, "(a)|(b)" on "b" gives ["b", null, "b"].
                        case false:
                            RegExpArray strs = new RegExpArray();
                            var result = regex.Match(text);
                            var enumerator = result.Groups.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    var item = (Group)enumerator.Current;
                                    switch (item.Success)
                                    {
                                        case true:
                                            strs.Add(item.Value);
                                            break;
                                        default:
                                            strs.Add(null);
                                            break;
                                    }
                                }
                            }
                            finally
                            {
                                var disp = enumerator as IDisposable;
                                if (disp != null) disp.Dispose();
                            }
                            strs.input = text;
                            strs.index = result.Index;
                            return strs;
                        // Global: the list holds only the whole text of each match, with no
                        // groups. input and index are left unset on this path. For example, "a|b"
                        // on "ab" gives ["a", "b"].
                        default:
                            RegExpArray _strs = new RegExpArray();
                            var allmatches = regex.Matches(text);
                            var enumerator1 = allmatches.GetEnumerator();
                            try
                            {
                                while (enumerator1.MoveNext())
                                {
                                    var item = (Match)enumerator1.Current;
                                    switch (item.Success)
                                    {
                                        case true:
                                            _strs.Add(item.Value);
                                            break;
                                    }
                                }
                            }
                            finally
                            {
                                var disp = enumerator1 as IDisposable;
                                if (disp != null) disp.Dispose();
                            }
                            return _strs;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// A null subStr returns text unchanged. Otherwise every occurrence is replaced, not just
        /// the first. An empty subStr makes string.Replace throw, and a null newSubStr removes the
        /// occurrences.
        /// </summary>
        public static string replace(this string text, string subStr, string newSubStr)
        {
            switch (subStr == null)
            {
                case true:
                    return text;
            }
            return text.Replace(subStr, newSubStr);
        }

        /// <summary>
        /// Non-global expressions pass a count of 1, so at most the first match is replaced.
        /// Substitution tokens in replacement are interpreted by the regex engine.
        /// </summary>
        public static string replace(this string text, RegExp regex, string replacement)
        {
            switch (regex.global)
            {
                case true:
                    return regex.Replace(text, replacement);
            }
            return regex.Replace(text, replacement, 1);
        }

        /// <summary>
        /// The callback receives the whole match and group 1. A pattern with no group 1 yields an
        /// empty group, so the callback gets "". With no match, text is returned unchanged.
        /// </summary>
        public static string replace(this string text, RegExp regex, Func<string, string, string> func)
        {
            switch (regex.IsMatch(text))
            {
                case true:
                    switch (regex.global)
                    {
                        case false:

                            var result = regex.Match(text);
                            var ss = result.Groups;
                            string _s = func(ss[0].Value, ss[1].Value);
                            // The callback's result goes through Match.Result, so "$" substitution
                            // tokens in it are expanded. It is then spliced between the text
                            // before and after the match.
                            return text.Substring(0, result.Index) + result.Result(_s) + text.Substring(result.Index + result.Length);

                        default:

                            // s accumulates the output; startPos marks the end of the previous
                            // match so the unmatched text between matches is copied through. For
                            // example, "(\d+)" on "a1b22" with a callback returning "<" + group +
                            // ">": the first match adds "a<1>" and sets startPos to 2, the second
                            // adds "b<22>" and sets it to 5, and the tail is "", giving
                            // "a<1>b<22>".
                            string s = "";
                            var startPos = 0;
                            var allmatches = regex.Matches(text);
                            var enumerator = allmatches.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    var _result = (Match)enumerator.Current;
                                    var _ss = _result.Groups;
                                    string __s = func(_ss[0].Value, _ss[1].Value);
                                    s = s + text.Substring(startPos, _result.Index - startPos) + _result.Result(__s);
                                    startPos = _result.Index + _result.Length;

                                }
                            }
                            finally
                            {
                                var disp = enumerator as IDisposable;
                                if (disp != null) disp.Dispose();
                            }
                            // Copies the text after the last match; without this, trailing text
                            // would be lost.
                            s += text.Substring(startPos);
                            return s;
                    }
                default:
                    return text;
            }

        }

        /// <summary>
        /// Same flow as the two-argument callback overload, but the callback also gets group 2;
        /// missing groups arrive as "".
        /// </summary>
        public static string replace(this string text, RegExp regex, Func<string, string, string, string> func)
        {
            switch (regex.IsMatch(text))
            {
                case true:
                    switch (regex.global)
                    {
                        case false:

                            var result = regex.Match(text);
                            var ss = result.Groups;
                            string _s = func(ss[0].Value, ss[1].Value, ss[2].Value);
                            return text.Substring(0, result.Index) + result.Result(_s) + text.Substring(result.Index + result.Length);

                        default:

                            string s = "";
                            var startPos = 0;
                            var allmatches = regex.Matches(text);
                            var enumerator = allmatches.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    var _result = (Match)enumerator.Current;
                                    var _ss = _result.Groups;
                                    string __s = func(_ss[0].Value, _ss[1].Value, _ss[2].Value);
                                    s = s + text.Substring(startPos, _result.Index - startPos) + _result.Result(__s);
                                    startPos = _result.Index + _result.Length;

                                }
                            }
                            finally
                            {
                                var disp = enumerator as IDisposable;
                                if (disp != null) disp.Dispose();
                            }
                            s += text.Substring(startPos);
                            return s;
                    }
                default:
                    return text;
            }

        }

        /// <summary>
        /// Same flow again with groups 1 to 3 passed to the callback.
        /// </summary>
        public static string replace(this string text, RegExp regex, Func<string, string, string, string, string> func)
        {
            switch (regex.IsMatch(text))
            {
                case true:
                    switch (regex.global)
                    {
                        case false:

                            var result = regex.Match(text);
                            var ss = result.Groups;
                            string _s = func(ss[0].Value, ss[1].Value, ss[2].Value, ss[3].Value);
                            return text.Substring(0, result.Index) + result.Result(_s) + text.Substring(result.Index + result.Length);

                        default:

                            string s = "";
                            var startPos = 0;
                            var allmatches = regex.Matches(text);
                            var enumerator = allmatches.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    var _result = (Match)enumerator.Current;
                                    var _ss = _result.Groups;
                                    string __s = func(_ss[0].Value, _ss[1].Value, _ss[2].Value, _ss[3].Value);
                                    s = s + text.Substring(startPos, _result.Index - startPos) + _result.Result(__s);
                                    startPos = _result.Index + _result.Length;

                                }
                            }
                            finally
                            {
                                var disp = enumerator as IDisposable;
                                if (disp != null) disp.Dispose();
                            }
                            s += text.Substring(startPos);
                            return s;
                    }
                default:
                    return text;
            }


        }

        /// <summary>
        /// Wraps the pattern in a RegExp with an empty second argument, then reports the first
        /// match position.
        /// </summary>
        public static int search(this string text, string pattern)
        {
            return search(text, new RegExp(pattern, ""));
        }

        /// <summary>
        /// The global flag is not consulted; the result is the first match position, or -1 if there
        /// is none.
        /// </summary>
        public static int search(this string text, RegExp regex)
        {
            var result = regex.Match(text);
            return result.Success ? result.Index : -1;
        }

        public static string slice(this string text, double startIndex)
        {
            return slice(text, startIndex, int.MaxValue);
        }

        /// <summary>
        /// Negative positions count back from the end, then start is raised to 0 and end is capped
        /// at Length. Reversed or equal bounds give "". For example, on "abcdef", slice(-3, -1)
        /// gives s = 3 and e = 5, so it returns "de". slice(-10) starts at 0.
        /// </summary>
        public static string slice(this string text, double start, double end)
        {
            var len = text.Length;
            var s = (int)start;
            var e = (int)end;
            s = (s < 0) ? text.Length + s : s;
            e = (e < 0) ? text.Length + e : e;
            s = System.Math.Max(0, s);
            e = System.Math.Min(len, e);
            if (e <= s) return "";
            return text.Substring(s, e - s);
        }

        public static System.Collections.Generic.List<string> split
            (this string text, string separator)
        {
            return split(text, separator, int.MaxValue);
        }

        /// <summary>
        /// A limit of 0 or less, after cutting to int, means no limit. A positive limit keeps the
        /// first limit pieces: "a,b,c" with "," and 2.9 gives ["a", "b"].
        /// </summary>
        public static System.Collections.Generic.List<string> split
            (this string text, string separator, double limit)
        {
            switch (separator)
            {
                // With a null separator, the result is the whole text as a single element,
                // whatever the limit.
                case null:
                    switch ((int)limit > 0)
                    {
                        case true:
                            string[] s = new string[] { text };
                            var sl = new System.Collections.Generic.List<string>();
                            var li = (int)limit;
                            li = System.Math.Min(li, s.Length);
                            for (int i = 0; i < li; i++)
                            {
                                sl.Add(s[i]);
                            }
                            return sl;
                        default:
                            string[] _s = new string[] { text };
                            return _s.ToList();
                    }
                default:
                    switch ((int)limit > 0)
                    {
                        case true:
                            // Splits fully and then truncates. StringSplitOptions.None keeps empty
                            // pieces, so "a,,b" gives ["a", "", "b"].
                            string[] s = text.Split(new string[] { separator }, int.MaxValue, StringSplitOptions.None);
                            switch ((int)limit < s.Length)
                            {
                                case false:
                                    return s.ToList();
                                default:
                                    var sl = new System.Collections.Generic.List<string>();
                                    var li = (int)limit;
                                    li = System.Math.Min(li, s.Length);
                                    for (int i = 0; i < li; i++)
                                    {
                                        sl.Add(s[i]);
                                    }
                                    return sl;
                            }
                        default:
                            string[] _s = text.Split(new string[] { separator }, int.MaxValue, StringSplitOptions.None);
                            return _s.ToList();
                    }
            }

        }

        /// <summary>
        /// Copies regex.Split's pieces into a list; there is no limit overload.
        /// </summary>
        public static System.Collections.Generic.List<string> split(this string text, RegExp regex)
        {
            var sl = new System.Collections.Generic.List<string>();
            var s = regex.Split(text);
            foreach (var item in s)
            {
                sl.Add(item);
            }
            return sl;
        }
        public static string substr(this string text, double start)
        {
            return substr(text, start, int.MaxValue);
        }

        /// <summary>
        /// A negative start counts from the end and stops at 0. A start at or past Length, or a
        /// count of 0 or less, gives "". The count is clipped to the characters left. For example,
        /// on "abcdef", substr(-4, 2) gives s = 2, so it returns "cd".
        /// </summary>
        public static string substr(this string text, double start, double count)
        {
            var l = text.Length;
            var s = (int)start;
            var c = (int)count;

            switch (s < 0)
            {
                case true:
                    s = System.Math.Max(0, s + l);
                    break;
            }

            switch (s >= l)
            {
                case true:
                    return "";
            }

            switch (c > 0)
            {
                case true:
                    c = System.Math.Min(c, l - s);
                    return text.Substring(s, c);
            }
            return "";
        }

        public static string substring(this string text, double start)
        {
            return substring(text, start, int.MaxValue);
        }

        /// <summary>
        /// Both bounds are capped at Length and swapped if reversed, so substring(5, 2) on "abcdef"
        /// returns "cde". Negative values are not raised to 0 here and reach Substring, which
        /// throws.
        /// </summary>
        public static string substring(this string text, double start, double end)
        {
            var l = text.Length;
            var s = (int)start;
            var e = (int)end;
            s = System.Math.Min(s, l);
            e = System.Math.Min(e, l);
            switch (s > e)
            {
                case true:
                    var t = s;
                    s = e;
                    e = t;
                    break;
            }

            // A start equal to Length after capping returns "".
            switch (s < l)
            {
                case true:
                    return text.Substring(s, e - s);
            }
            return "";
        }

        /// <summary>
        /// ToLower and ToUpper use the current culture.
        /// </summary>
        public static string toLowerCase(this string text)
        {
            return text.ToLower();
        }

        public static string toUpperCase(this string text)
        {
            return text.ToUpper();
        }

        /// <summary>
        /// Both locale variants forward to the plain versions, so all four behave the same.
        /// </summary>
        public static string toLocaleLowerCase(this string text)
        {
            return toLowerCase(text);
        }

        public static string toLocaleUpperCase(this string text)
        {
            return toUpperCase(text);
        }

        /// <summary>
        /// Culture-sensitive comparison that returns a negative, zero or positive value; null sorts
        /// before any string.
        /// </summary>
        public static int localeCompare(this string text, string compareString)
        {
            return string.Compare(text, compareString);
        }

        /// <summary>
        /// The switch has only a default branch, so this always trims white space from both ends.
        /// </summary>
        public static string trim(this string text)
        {
            switch (text)
            {
                default:
                    return text.Trim();
            }
        }

        public static string trimStart(this string text)
        {
            return text.TrimStart();
        }

        public static string trimEnd(this string text)
        {
            return text.TrimEnd();
        }

        /// <summary>
        /// toString and valueOf return the same string instance.
        /// </summary>
        public static string toString(this string text)
        {
            return text;
        }

        public static string valueOf(this string text)
        {
            return text;
        }
    }
}
