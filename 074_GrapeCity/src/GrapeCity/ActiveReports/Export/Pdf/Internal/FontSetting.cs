/*
 * Holds a font name, a font path and an embed flag, built either from a colon-separated setting
 * key and its value or from a bare font name.
 */
using System;
using GrapeCity.ActiveReports.Export.Pdf.Page;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal struct FontSetting
	{
		internal string FontName;
		internal string FontPath;
		internal bool Embed;

		internal FontSetting(string settingKey, string settingValue)
		{
			// With two parts, as in "x:Arial", the font is not embedded and the name is the second
			// part. With three or more, as in "x:embed:Arial", the font is embedded only if the
			// second part is "embed" (any case), and the name is the third part. A key with no
			// colon throws IndexOutOfRangeException.
			var keys = settingKey.Split(new[] { ':' });
			if (keys.Length == 2)
			{
				Embed = false;
				FontName = keys[1];
			}
			else
			{
				Embed = string.Compare(keys[1], "embed", true) == 0;
				FontName = keys[2];
			}

			FontPath = settingValue;
		}

		internal FontSetting(string fontName, bool embed)
		{
			FontName = fontName;
			Embed = embed;
			// Without a separate path, the font name doubles as the path.
			FontPath = fontName;
		}
	}
}
