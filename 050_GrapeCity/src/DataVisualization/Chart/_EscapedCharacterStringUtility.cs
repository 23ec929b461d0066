/*
 * Splits, trims and unescapes strings in which a backslash escapes the next character, and builds
 * escaped value-template text. _split hides escaped separators behind a placeholder character that
 * does not occur in the input, splits, and then restores them. slicePathArray builds on it to turn
 * a dotted path with bracket indexers into a flat list of keys, protecting escaped brackets with a
 * placeholder pair until the end. getTemplateValueSection works the other way, escaping a token
 * and a format before inserting them into a templateItemStrings pattern.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.TypeScript.Serialization;
    
    
    public class _EscapedCharacterStringUtility {
        
        /// <summary>
        /// In these patterns "@" is replaced by the escaped token. Index 0 gives a name-and-value
        /// pair and index 1 the value alone; the caller appends the closing brace.
        /// </summary>
        public static readonly List<string> templateItemStrings = new List<string>() { "{@.name}: {@.value", "{@.value" };
        
        /// <summary>
        /// Splits on unescaped occurrences of the separator and drops one backslash from each run
        /// that escapes it. For "a\.b.c" with ".", the run of one backslash is odd, so the result
        /// is ["a.b", "c"]. For "a\\.b" the even run only escapes itself, so the split still
        /// happens there.
        /// </summary>
        public static List<string> _split(string value, string separatorStr) {
            RegExpArray temp;
            if (value == null) {
                throw new AssertError(ErrorCode.InvalidArgument, separatorStr);
            }
            if (separatorStr == null) {
                throw new AssertError(ErrorCode.InvalidArgument, separatorStr);
            }
            if (separatorStr.Length > 1) {
                throw new AssertError(ErrorCode.InvalidArgument, separatorStr);
            }
            if (separatorStr.Length == 1 && separatorStr.charAt(0) == "\\") {
                throw new AssertError(ErrorCode.InvalidArgument, separatorStr);
            }
            if (value.indexOf(separatorStr) < 0) {
                return new List<string>() { value };
            }
            // An odd run of backslashes at the end leaves an escape with nothing to escape, so the
            // input is rejected by returning an empty list.
            if ((temp = value.match(new RegExp("(\\\\+)$", ""))) != null && ((List<string>)temp)[0].Length % 2 == 1) {
                return new List<string>();
            }
            string escapedSeparatorStr = escapeRegExpChars(separatorStr);
            // The placeholder must not occur in value, or restoring it in _unescFn would turn
            // ordinary characters into separators.
            string normalSeparatorStr = unEscapeChar(value);
            RegExp renormal = new RegExp(normalSeparatorStr, "g");
            RegExp resplit = new RegExp("(\\\\+)" + escapedSeparatorStr, "g");
            List<string> result = value
                .replace(resplit, _escFn)
                .split(separatorStr)
                .map(_unescFn);
            return result;

            // With an odd run, the last backslash escapes the separator: that backslash is dropped
            // and the separator becomes the placeholder, so split skips it. An even run escapes
            // only backslashes and is kept as it is.
            string _escFn(string _0, string _1)
            {
                int length = _1.Length;
                if (length % 2 == 0)
                {
                    return _0;
                }
                return _1.substr(0, length - 1) + normalSeparatorStr;
            }

            string _unescFn(string _0)
            {
                return _0.replace(renormal, separatorStr);
            }
        }
        
        /// <summary>
        /// Removes each backslash and keeps the character after it, so "a\.b" becomes "a.b" and
        /// "\\" becomes "\".
        /// </summary>
        public static string _normalize(string value) {
            if (value == "") {
                return value;
            }
            return value.replace(new RegExp("\\\\(.)", "g"), "$1");
        }
        
        /// <summary>
        /// Drops leading whitespace, then drops trailing whitespace one character at a time. It
        /// stops when the last whitespace follows a backslash, so "  a\  " becomes "a\ ".
        /// </summary>
        public static string _trim(string value) {
            if (value == "") {
                return value;
            }
            value = value.replace(new RegExp("^(\\s+)", ""), "");
            while (new RegExp("\\s$", "").exec(value) != null) {
                if (new RegExp("\\\\\\s{1}$", "").test(value)) {
                    return value;
                }
                value = value.slice(0, -1);
            }
            return value;
        }
        
        private static string escapeRegExpChars(string a) {
            return a.replace(new RegExp("[\\.\\*\\+\\?\\^\\$\\{\\}\\(\\)\\|\\[\\]\\\\]", "g"), "\\$&");
        }
        
        /// <summary>
        /// Builds a global character class that captures any of the given characters. "]" and "\"
        /// are escaped because they are special inside brackets.
        /// </summary>
        private static RegExp separatorsArrayFromStr(List<string> a) {
            string _strEscapedStartings = a.join("").replace(new RegExp("[\\]\\\\]", "g"), "\\$&");
            return new RegExp("([" + _strEscapedStartings + "])", "g");
        }
        
        /// <summary>
        /// Returns the first code unit absent from a, trying code 0 first and then each lone
        /// surrogate code unit in order. It throws a RuntimeError if all of them occur.
        /// </summary>
        private static string unEscapeChar(string a) {
            int _i = 0;
            while (_i < 57344) {
                string _cur = String.fromCharCode(_i);
                if (a.indexOf(_cur) == -1) {
                    return _cur;
                }
                if (_i == 0) {
                    _i = 55296;
                }
                else {
                    _i++;
                }
            }
            throw new RuntimeError(ErrorCode.InvalidArgument, a);
        }
        
        /// <summary>
        /// Returns two adjacent surrogate code units, neither of which occurs in a, starting from
        /// even offsets in the surrogate range. slicePathArray uses them to stand in for "[" and
        /// "]".
        /// </summary>
        private static string toSurrogatePair(string a) {
            int _i = 55296;
            while (_i < 57344) {
                string _current = String.fromCharCode(_i);
                string _next = String.fromCharCode((_i + 1));
                if (a.indexOf(_current) == -1 && a.indexOf(_next) == -1) {
                    return _current + _next;
                }
                _i += 2;
            }
            throw new RuntimeError(ErrorCode.InvalidArgument, a);
        }
        
        /// <summary>
        /// Maps each character of b to the character at the same position in c. When d is false,
        /// each backslash-escaped character found in b is replaced, backslash included, by its
        /// counterpart in c. When d is true, every character of c is turned back into its
        /// counterpart in b.
        /// </summary>
        private static string escapeStringPieces(
                    string a, 
                    string b, 
                    string c, 
                    bool d) {
            if (b == null || c == null) {
                throw new AssertError(ErrorCode.NoMatchedPlace, b, c);
            }
            if (b.Length != c.Length) {
                throw new AssertError(ErrorCode.NoMatchedPlace, b, c);
            }
            if (d) {
                for (int _i = 0; _i < c.Length; _i++) {
                    a = a.replace(new RegExp(c.charAt(_i), "g"), b.charAt(_i));
                }
                return a;
            }
            return a.replace(new RegExp("\\\\(.)", "g"), (string _0, string _1) => {
                string _found = c.charAt(b.indexOf(_1));
                // An escaped character not in b gives indexOf -1, so charAt yields no character
                // and the escape is left untouched.
                if (_found == null || _found == "") {
                    return _0;
                }
                return _found;
            });
        }
        
        private static string escapeByArray(string a, List<string> b) {
            return a.replace(separatorsArrayFromStr(b), "\\$1");
        }

        /// <summary>
        /// Escapes the characters that are special in template syntax, in both token and format.
        /// Token "a.b" with no format gives "{a\.b.value}", and with format "0.0" gives
        /// "{a\.b.value:0\.0}". When withName is true it gives "{a\.b.name}: {a\.b.value}".
        /// </summary>
        public static string getTemplateValueSection(string token, string format, bool withName) {
            List<string> _arr = " .,:|>\\{}=".split("");
            string _template = escapeByArray(token, _arr);
            if (format == null || format == "") {
                format = "";
            }
            else {
                format = ":" + escapeByArray(format, _arr);
            }
            int _ti = withName ? 0 : 1;
            format = (_EscapedCharacterStringUtility.templateItemStrings[_ti]
                                    .replace(new RegExp("@", "g"), _template))
                                    + format + "}";
            return format;
        }
        
        /// <summary>
        /// Turns a path into keys: "a\.b.c[2]" gives ["a.b", "c", "2"], while "x\[0\]" stays the
        /// single key "x[0]".
        /// </summary>
        public static List<string> slicePathArray(string path) {
            List<string> _template_path_arr_ll = _split(path, ".");
            List<string> _result = new List<string>();
            int _count = _template_path_arr_ll.Count;
            // _split returns an empty list when path ends in a dangling backslash, so no keys are
            // produced.
            if (_count <= 0) {
                return _result;
            }
            string _pair = toSurrogatePair(path);
            for (var _tpi = 0; _tpi < _count; _tpi++) {
                var _template_path_arr_ll_e = escapeStringPieces(_template_path_arr_ll[_tpi], "[]", _pair, false);
                // The pattern splits off the name before the first "[", each "][" boundary and the
                // final "]", together with spaces around them. The capture group keeps the name in
                // the output, and the filter removes empty or missing parts.
                List<string> _ref = _template_path_arr_ll_e
                    .split(new RegExp("^(.*?)\\s*\\[\\s*|\\s*\\]\\s*\\[\\s*|\\s*\\]\\s*$", ""))
                    .filter(_ => _ != null && _ != "");

                // A segment that filters down to nothing, such as an empty one between two dots,
                // is still added as an empty key.
                if (_ref.Count <= 0)
                {
                    _result.push(_template_path_arr_ll_e);
                }
                else
                {
                    _result = _result.concat(_ref);
                }
            }
            
            // Only at this step are the remaining escapes removed and the placeholders turned back
            // into brackets. Doing this before the bracket split would let escaped brackets act as
            // indexers.
            return _result.map(_template_path_arr_ll_e => escapeStringPieces(
                _normalize(_template_path_arr_ll_e),
                "[]",
                _pair,
                true
                ));
        }
    }
}
