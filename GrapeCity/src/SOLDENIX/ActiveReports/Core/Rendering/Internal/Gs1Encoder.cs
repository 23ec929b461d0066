/*
 * Turns the barcode value into GS1 element strings. Carriage returns are dropped, each line break
 * becomes the FNC1 separator, and the text is consumed field by field against a fixed, ordered
 * list of application identifier patterns. Each matched field is emitted as identifier plus data
 * without the optional parentheses, and text that no pattern accepts raises a BarCodeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.BarCodes;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Gs1Encoder : BarCodeEncoderBase
    {
        private const char FNC1 = (char)29;
        private const byte MODE_FNC1_FIRST = 5;
        /// <summary>
        /// Built once for the type: the FieldSplitter patterns come first, then for each definition
        /// a pattern needing a trailing FNC1, followed by one that must reach the end of text, such
        /// as ^\(?(8200{1})\)?(.{1,70})$.
        /// </summary>
        private static readonly Regex[] _aiRegexps = FieldSplitter.aosm(FNC1).Concat(BuildPatterns(
            new string[][] {
				new string[] {"8200", "1,70"}
			})
            ).Select(pattern => new Regex(pattern, RegexOptions.CultureInvariant | RegexOptions.Compiled)).ToArray();

        protected override string ConvertInput(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            // Null or empty input is returned as is, and otherwise the Value property, not input,
            // is what gets parsed.
            return ParseFields(Value);
        }
        private static string ParseFields(string text)
        {
            StringBuilder result = new StringBuilder();
            string rest = text.Replace("\r", "").Replace('\n', FNC1);
            while (rest != string.Empty)
            {
                string field;
                rest = ParseNextField(rest, out field);
                result.Append(field);
            }
            return result.ToString();
        }
        /// <summary>
        /// Group 2 keeps a trailing FNC1 when present, so separators survive in the output. Group 3
        /// does not exist in end-of-text patterns and reads as empty, which ends the loop in
        /// ParseFields. Example with the 8200 pattern: "(8200)ABC" gives field "8200ABC" and an
        /// empty rest.
        /// </summary>
        private static string ParseNextField(string text, out string field)
        {
            field = null;
            foreach (Regex regex in _aiRegexps)
            {
                Match match = regex.Match(text);
                if (match.Success)
                {
                    string ai = match.Groups[1].Value;
                    string data = match.Groups[2].Value;
                    // Trimming FNC1 from both ends drops the empty fields that consecutive line
                    // breaks would leave.
                    text = match.Groups[3].Value.Trim(new char[1] { FNC1 });
                    field = ai + data;
                    return text;
                }
            }
            throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
        }
        private static IEnumerable<string> BuildPatterns(string[][] definitions)
        {
            foreach (string[] definition in definitions)
            {
                yield return string.Format("^\\(?({0}{{1}})\\)?(.{{{1}}}{2})(.{{0,}})$", definition[0], definition[1], FNC1);
                yield return string.Format("^\\(?({0}{{1}})\\)?(.{{{1}}})$", definition[0], definition[1]);
            }
        }
        protected override void SetUpEncoder()
        {
            aool(MODE_FNC1_FIRST, 4);
            base.SetUpEncoder();
        }
        public override bool HasFnc1Support { get { return true; } }
    }
}
