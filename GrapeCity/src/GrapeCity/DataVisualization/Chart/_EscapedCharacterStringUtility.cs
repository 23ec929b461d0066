/*
 * Splits, unescapes and trims strings in which a backslash escapes the next character, and builds
 * chart template sections with special characters escaped. _split hides backslash-escaped
 * separators behind a character absent from the input, splits, then puts the separators back.
 * slicePathArray uses the same idea for property paths: it splits on unescaped dots, then on
 * bracket indexers, with escaped brackets hidden by a pair of unused characters. _normalize then
 * strips the remaining backslashes before the brackets are restored.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EscapedCharacterStringUtility
    {
        /// <summary>
        /// Index 0 yields name and value, index 1 only the value; each lacks its closing brace,
        /// which getTemplateValueSection appends after any format.
        /// </summary>
        public static readonly List<string> templateItemStrings = new List<string>()
        {
            "{@.name}: {@.value", "{@.value"
        };

        public static List<string> _split(string value, string separatorStr)
        {
            // The separator must be exactly one non-backslash character; longer separators and a
            // backslash are rejected.
            if (value == null || separatorStr == null || separatorStr.Length > 1 || (separatorStr.Length == 1 && separatorStr.charAt(0) == "\\"))
            {
                throw new AssertError(ErrorCode.InvalidArgument, separatorStr);
            }

            if (value.indexOf(separatorStr) < 0)
            {
                return new List<string>()
                {
                    value
                };
            }

            // A value ending in an odd run of backslashes has a dangling escape, so nothing is
            // returned.
            var trailingBackslashes = value.match(new RegExp("(\\\\+)$", ""));
            if (trailingBackslashes != null)
            {
                if (trailingBackslashes[0].Length % 2 == 1)
                {
                    return new List<string>();
                }
            }

            // The placeholder stands in for escaped separators so split only cuts at unescaped
            // ones.
            var placeholder = FindUnusedChar(value);
            var placeholderRegExp = new RegExp(placeholder, "g");
            var escapedSeparatorRegExp = new RegExp("(\\\\+)" + EscapeRegExp(separatorStr), "g");
            // An odd backslash run escapes the separator, so one backslash is dropped and the
            // separator becomes the placeholder. Splitting "a\.b.c" on "." gives "a.b" and "c". An
            // even run is left alone, so "a\\.b" splits after the backslashes.
            return value.replace(escapedSeparatorRegExp, (string match, string backslashes) => backslashes.Length % 2 != 0 ? backslashes.substr(0, backslashes.Length - 1) + placeholder : match)
                .split(separatorStr)
                .map((string part) => part.replace(placeholderRegExp, separatorStr));
        }

        public static string _normalize(string value)
        {
            if (value == "")
            {
                return value;
            }

            // Drops each backslash and keeps the character after it, so "a\.b" becomes "a.b".
            return value.replace(new RegExp("\\\\(.)", "g"), "$1");
        }

        public static string _trim(string value)
        {
            if (value == "")
            {
                return value;
            }

            value = value.replace(new RegExp("^(\\s+)", ""), "");
            // Trailing whitespace is removed one character at a time, stopping at whitespace
            // escaped by a backslash. "a\  " becomes "a\ ".
            while (new RegExp("\\s$", "").exec(value) != null)
            {
                if (new RegExp("\\\\\\s{1}$", "").test(value))
                {
                    return value;
                }

                value = value.slice(0, -1);
            }

            return value;
        }

        private static string EscapeRegExp(string text)
        {
            // Prefixes every regular-expression metacharacter with a backslash so the text matches
            // literally.
            return text.replace(new RegExp("[\\.\\*\\+\\?\\^\\$\\{\\}\\(\\)\\|\\[\\]\\\\]", "g"), "\\$&");
        }

        private static RegExp CreateCharClassRegExp(List<string> chars)
        {
            // Only "]" and "\" need escaping inside a character class.
            var escapedChars = chars.join("").replace(new RegExp("[\\]\\\\]", "g"), "\\$&");
            return new RegExp("([" + escapedChars + "])", "g");
        }

        private static string FindUnusedChar(string text)
        {
            // Tries code 0, then 55296 through 57343, the UTF-16 surrogate range, and throws if
            // the text already holds all of them.
            for (var code = 0; code < 57344; code = code == 0 ? 55296 : code + 1)
            {
                var candidate = String.fromCharCode(code);
                if (text.indexOf(candidate) == -1)
                {
                    return candidate;
                }
            }

            throw new RuntimeError(ErrorCode.InvalidArgument, text);
        }

        private static string FindUnusedCharPair(string text)
        {
            // Returns two adjacent surrogate codes, neither of which appears in the text.
            for (var code = 55296; code < 57344; code += 2)
            {
                var first = String.fromCharCode(code);
                var second = String.fromCharCode(code + 1);
                if (text.indexOf(first) == -1 && text.indexOf(second) == -1)
                {
                    return first + second;
                }
            }

            throw new RuntimeError(ErrorCode.InvalidArgument, text);
        }

        private static string ReplaceChars(string text, string originals, string replacements, bool restore)
        {
            if (originals == null || replacements == null || originals.Length != replacements.Length)
            {
                throw new AssertError(ErrorCode.NoMatchedPlace, originals, replacements);
            }

            // Replaces each backslash-escaped original with the replacement at the same index.
            // Escapes of other characters keep their backslash.
            if (restore == false)
            {
                return text.replace(new RegExp("\\\\(.)", "g"), (string match, string escaped) =>
                {
                    var mapped = replacements.charAt(originals.indexOf(escaped));
                    return mapped == null || mapped == "" ? match : mapped;
                });
            }

            // Restore mode maps every replacement character back to its original.
            for (var i = 0; i < replacements.Length; i++)
            {
                text = text.replace(new RegExp(replacements.charAt(i), "g"), originals.charAt(i));
            }

            return text;
        }

        private static string EscapeChars(string text, List<string> chars)
        {
            return text.replace(CreateCharClassRegExp(chars), "\\$1");
        }

        public static string getTemplateValueSection(string token, string format, bool withName)
        {
            // These characters are backslash-escaped in the token and format so they read as
            // literals inside a template.
            var specialChars = " .,:|>\\{}=".split("");
            var escapedToken = EscapeChars(token, specialChars);

            if (format == null || format == "")
            {
                format = "";
            }
            else
            {
                format = ":" + EscapeChars(format, specialChars);
            }

            // For token "x", format "0.00" and withName true, this yields "{x.name}:
            // {x.value:0\.00}".
            return templateItemStrings[withName == false ? 1 : 0].replace(new RegExp("@", "g"), escapedToken) + format + "}";
        }

        public static List<string> slicePathArray(string path)
        {
            var segments = _split(path, ".");
            var result = new List<string>();
            var count = segments.Count;
            if (count <= 0)
            {
                return result;
            }

            var brackets = "[]";
            // Escaped brackets are hidden behind this pair so the bracket split below ignores
            // them.
            var placeholders = FindUnusedCharPair(path);
            for (var i = 0; i < count; i++)
            {
                var segment = segments[i];
                segment = ReplaceChars(segment, brackets, placeholders, false);
                // The capture group adds the name before the first "[", while the other
                // alternatives add undefined entries, which the filter drops with empty ones.
                // "items[0][1]" gives "items", "0", "1".
                var parts = segment.split(new RegExp("^(.*?)\\s*\\[\\s*|\\s*\\]\\s*\\[\\s*|\\s*\\]\\s*$", ""))
                    .filter((string part) => part != null && part != "");
                if (parts.Count > 0)
                {
                    result = result.concat(parts);
                }
                else
                {
                    // A segment yielding no parts, such as an empty one, is kept as it is.
                    result.push(segment);
                }
            }

            // Unescaping runs while escaped brackets are still placeholders, and only then are
            // they restored. So "a\[b\]" yields "a[b]".
            return result.map((string part) => ReplaceChars(_normalize(part), brackets, placeholders, true));
        }
    }
}
