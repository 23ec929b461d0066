/*
 * Encodes GS1 element strings for a QR Model 2 symbol. Line breaks become the 0x1D separator, and
 * the text is then split into application identifier plus value pairs by a list of anchored
 * regexes, with parentheses around identifiers dropped. The encoder is switched to FNC1-first mode
 * before the base setup runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1Encoder : QrCodeModel2Engine
	{
		private const char FNC1 = (char)0x1d;
		private const byte MODE_FNC1_FIRST = 0b00000101;
		/// <summary>
		/// Patterns from Gs1CompositeEncoder5 are tried first, then the two built here for AI 8200
		/// with 1 to 70 characters; the first match wins.
		/// </summary>
		private static readonly Regex[] _aiRegexps = Gs1CompositeEncoder5.PrepareRegexpsSrc(FNC1)
			.Concat(PrepareRegexpsSrc(new string[][] { new string[] { "8200", "1,70" } }))
			.Select(fx => new Regex(fx, RegexOptions.Compiled | RegexOptions.CultureInvariant)).ToArray();

		protected override string EncodeData(string a)
		{
			if (string.IsNullOrEmpty(a))
				return a;
			return ShrinkPairs(Value);
		}

		private static string ShrinkPairs(string a)
		{
			var h = new System.Text.StringBuilder();
			// CR is removed and LF becomes FNC1, so a value typed one element per line gets
			// separators. Each AvailableAi call consumes at least the identifier, so the loop
			// either ends or throws.
			var j = a.Replace("\r", "").Replace("\n", FNC1.ToString());
			while (j != string.Empty)
			{
				string c;
				j = AvailableAi(j, out c);
				h.Append(c);
			}
			return h.ToString();
		}

		/// <summary>
		/// Returns the unparsed rest and sets l to the identifier plus value. Example: "(8200)abc"
		/// fails the FNC1-terminated pattern and matches the end-anchored one, giving l =
		/// "8200abc". That pattern has no third group, so Groups[3].Value is empty and the rest is
		/// empty.
		/// </summary>
		private static string AvailableAi(string k, out string l)
		{
			l = null;
			foreach (var regexp in _aiRegexps)
			{
				var match = regexp.Match(k);
				if (match.Success)
				{
					string aiMask = match.Groups[1].Value;
					string aiValue = match.Groups[2].Value;
					k = match.Groups[3].Value.Trim(new char[] { FNC1 });
					l = aiMask + aiValue;
					return k;
				}
			}
			// No pattern matched the remaining text, so the whole value is rejected.
			throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
		}

		private static IEnumerable<string> PrepareRegexpsSrc(string[][] mask)
		{
			string[] sp;
			foreach (var item in mask)
			{
				sp = item;
				yield return string.Format("^\\(?({0}{{1}})\\)?(.{{{1}}}{2})(.{{0,}})$", sp[0], sp[1], FNC1);
				yield return string.Format("^\\(?({0}{{1}})\\)?(.{{{1}}})$", sp[0], sp[1]);
			}
		}

		protected override void InitializeEncoder()
		{
			// 0b0101 is the QR mode indicator for FNC1 in first position. It is set first so it is
			// already in place when base initialization runs.
			SetFnc1(MODE_FNC1_FIRST, 4);
			base.InitializeEncoder();
		}
		public override bool HasFnc1Support
		{
			get { return true; }
		}
	}
}
