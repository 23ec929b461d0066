/*
 * Maps wrap-mode and text-justify strings to drawing enums, matching case-insensitively with the
 * invariant culture; anything unmatched, including null or empty, falls back to WordWrap or Auto.
 */
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public class Converters
	{
		public static WrapMode WrapModeFromString(string wrapMode)
		{
			// For example, "NoWrap" and "NOWRAP" both give NoWrap, and null gives WordWrap without
			// throwing.
			if (string.Equals(wrapMode, "nowrap", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return WrapMode.NoWrap;
			}
			if (string.Equals(wrapMode, "charwrap", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return WrapMode.CharWrap;
			}
			return WrapMode.WordWrap;
		}

		public static TextJustify TextJustifyFromString(string textJustify)
		{
			if (string.Equals(textJustify, "distribute", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return TextJustify.Distribute;
			}
			if (string.Equals(textJustify, "distributealllines",
					System.StringComparison.InvariantCultureIgnoreCase))
			{
				return TextJustify.DistributeAllLines;
			}
			return TextJustify.Auto;
		}
	}
}
