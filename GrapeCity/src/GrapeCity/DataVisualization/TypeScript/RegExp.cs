/*
 * Emulates a JavaScript RegExp on top of .NET Regex. The constructor turns the flags string into
 * RegexOptions and records each flag. test and exec both search from lastIndex. When the global
 * flag is set, they move lastIndex past each match or reset it to 0 on a miss, so repeated calls
 * on the same instance step through successive matches and depend on call order. exec also packs
 * the groups into a RegExpArray.
 */
using System;
using System.Text.RegularExpressions;

namespace GrapeCity.DataVisualization.TypeScript
{
    /// <summary>
    /// Regex subclass that keeps JavaScript-style state; the flag properties are set from the
    /// flags string given to the constructor ("g" global, "i" ignore case, "m" multiline).
    /// </summary>
    public class RegExp : Regex
    {
        private string flagsValue;
        private bool ignoreCaseValue;
        private bool multilineValue;
        private bool globalValue;
        /// <summary>
        /// Start position for the next search. It starts at 0 and changes only when global is set,
        /// or when it exceeds the input length, so a non-global instance always searches from 0.
        /// </summary>
        private int lastIndexValue;
        public RegExp(string pattern, string flags = null)
            : base(pattern, _toOptions(flags))
        {
            // Null flags become an empty string, so the Contains checks below cannot throw.
            this.flags = flags ?? "";
            // The g flag has no RegexOptions counterpart, so it is only recorded here and steers
            // lastIndex handling in test and exec.
            this.global = this.flags.Contains("g");
            this.ignoreCase = this.flags.Contains("i");
            this.multiline = this.flags.Contains("m");
        }

        /// <summary>
        /// Maps i and m to IgnoreCase and Multiline and ignores every other letter; for example
        /// "gim" gives IgnoreCase | Multiline.
        /// </summary>
        private static RegexOptions _toOptions(string flags)
        {
            var options = RegexOptions.None;
            if (flags != null && flags.Contains("i"))
            {
                options |= RegexOptions.IgnoreCase;
            }
            if (flags != null && flags.Contains("m"))
            {
                options |= RegexOptions.Multiline;
            }
            return options;
        }

        public string flags
        {
            get
            {
                return flagsValue;
            }
            private set
            {
                flagsValue = value;
            }
        }

        public bool ignoreCase
        {
            get
            {
                return ignoreCaseValue;
            }
            private set
            {
                ignoreCaseValue = value;
            }
        }

        public bool multiline
        {
            get
            {
                return multilineValue;
            }
            private set
            {
                multilineValue = value;
            }
        }

        public bool global
        {
            get
            {
                return globalValue;
            }
            private set
            {
                globalValue = value;
            }
        }

        public string source
        {
            get
            {
                // Returns the pattern string passed to the Regex base constructor.
                return this.pattern;
            }
        }
        public int lastIndex
        {
            get
            {
                return lastIndexValue;
            }
            private set
            {
                lastIndexValue = value;
            }
        }

        /// <summary>
        /// Returns whether input matches from lastIndex. Null or empty input returns false and
        /// leaves lastIndex unchanged. The loop body runs once, because every path returns.
        /// </summary>
        public bool test(string input)
        {
            for (; ; )
            {
                if (!string.IsNullOrEmpty(input))
                {
                    var index = lastIndex;
                    // A lastIndex past the end of the input gives no match and starts over, as in
                    // JavaScript.
                    if (index > input.Length)
                    {
                        lastIndex = 0;
                        return false;
                    }
                    // Matching starts at lastIndex within the whole input, so match.Index is
                    // absolute and anchors such as ^ still refer to the start of the input.
                    var match = Match(input, index);
                    // Only a global instance moves lastIndex, so repeated calls walk successive
                    // matches until a miss resets it to 0.
                    if (this.global == true)
                    {
                        if (!match.Success)
                        {
                            lastIndex = 0;
                        }
                        else
                        {
                            // Example: lastIndex 3, match at 5 with length 4 gives lastIndex 9.
                            lastIndex = match.Index + match.Length;
                        }
                    }
                    return match.Success;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same search and lastIndex handling as test. Returns null when input is null or
        /// empty, when lastIndex is past the end, or when nothing matches.
        /// </summary>
        public RegExpArray exec(string input)
        {
            for (; ; )
            {
                if (!string.IsNullOrEmpty(input))
                {
                    var index = lastIndex;
                    if (index > input.Length)
                    {
                        lastIndex = 0;
                        return null;
                    }
                    var match = Match(input, index);
                    if (this.global == true)
                    {
                        lastIndex = match.Success ? match.Index + match.Length : 0;
                    }
                    RegExpArray gr;
                    if (match.Success)
                    {
                        gr = new RegExpArray();
                        // Group 0 is the whole match, followed by the capture groups in order. An
                        // unmatched group adds null, so list positions stay aligned with group
                        // numbers.
                        foreach (Group self in match.Groups)
                        {
                            if (self.Success == true)
                                gr.Add(self.Value);
                            else
                                gr.Add((string)null);
                        }
                        gr.input = input;
                    }
                    else
                    {
                        return null;
                    }
                    // The search runs on the full input, so match.Index is already absolute.
                    gr.index = match.Index;
                    return gr;
                }
                return null;
            }
        }
    }
}
