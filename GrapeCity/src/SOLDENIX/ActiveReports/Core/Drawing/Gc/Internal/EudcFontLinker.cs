/*
 * Reads EUDC fonts registered for the current user's code page and attaches them to the fonts of a
 * font collection. It also replaces font links in a collection with the system links from the
 * registry. The EUDC fonts are loaded once, by the static constructor, into one default font and a
 * map keyed by registry name; UpdateEudcLinks then appends them to a collection and links them to
 * matching fonts. FontLinkUpdater finds the Fonts folder in its own static constructor and does
 * nothing when that folder is unknown or the SystemLink key is missing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using DC = GrapeCity.Documents.Text;
using Microsoft.Win32;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;

internal class EudcFontLinker
{
	private static readonly DC.Font DefaultEudcFont;
	/// <summary>
	/// Each key is a registry value name, which UpdateEudcLinks uses as a font family name. The map
	/// stays empty unless the static constructor found font files on Windows.
	/// </summary>
	private static readonly System.Collections.Generic.IDictionary<string, DC.Font> EudcFonts = new System.Collections.Generic.Dictionary<string, DC.Font>();

	static EudcFontLinker()
	{
		if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
			return;

		Microsoft.Win32.RegistryKey eudcRegistryKey = null;
		try
		{
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
				eudcRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey($"EUDC\\{GetACP()}");
			if (eudcRegistryKey == null)
				return;
			var windowsFontsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);
			// Each value maps a name to a font file path. Relative paths are resolved against the
			// Fonts folder, and files that don't exist are skipped.
			foreach (var language in eudcRegistryKey.GetValueNames())
			{
				if (eudcRegistryKey.GetValue(language) is string fontPath && !string.IsNullOrEmpty(fontPath))
				{
					if (!System.IO.Path.IsPathRooted(fontPath))
						fontPath = System.IO.Path.Combine(windowsFontsPath, fontPath);
					if (!System.IO.File.Exists(fontPath))
						continue;
					var resolvedFontPath = fontPath;
					// The SystemDefaultEUDCFont entry becomes the fallback font. Other entries are
					// skipped when their path equals the default's, but that check only sees the
					// default if it was enumerated earlier, since it is null before then.
					if (language == "SystemDefaultEUDCFont")
						DefaultEudcFont = DC.Font.FromFile(resolvedFontPath, true);
					else if (resolvedFontPath != DefaultEudcFont?.FontPath)
						EudcFonts[language] = DC.Font.FromFile(resolvedFontPath, true);
				}
			}
		}
		catch (System.Exception)
		{
		}
		finally
		{
			// Any exception ends the loop and keeps whatever fonts were loaded before it; the key
			// is disposed either way.
			eudcRegistryKey?.Dispose();
		}
	}

	[DllImport("kernel32.dll")]
	[SuppressUnmanagedCodeSecurity]
	private static extern int GetACP();

	/// <summary>
	/// When nothing was loaded, the collection is left unchanged. Each named EUDC font is appended
	/// once and added to every font of the matching family. The default font is then appended and
	/// added to every font in the collection, after the named ones.
	/// </summary>
	public static void UpdateEudcLinks(DC.FontCollection fontCollection)
	{
		foreach ( var eudcFont in EudcFonts)
		{
			void ApplyEudcFont(DC.Font f) => f.AddEudcFont(eudcFont.Value);

			var fonts = new System.Collections.Generic.List<DC.Font>();
			fontCollection.SelectByFamilyName(eudcFont.Key, fonts);
			// A family the collection doesn't contain gets no EUDC font appended.
			if (fonts.Count > 0)
			{
				fontCollection.AppendEudcFonts(new[] { eudcFont.Value });
				fonts.ForEach(ApplyEudcFont);
			}
		}
		if (DefaultEudcFont != null)
		{
			fontCollection.AppendEudcFonts(new[] { DefaultEudcFont });
			foreach (DC.Font font in fontCollection)
				font.AddEudcFont(DefaultEudcFont);
		}
	}
}

internal static class FontLinkUpdater
{
	/// <summary>
	/// Updates fontCollection with font links from the system, see https://docs.microsoft.com/ru-ru/typography/script-development/standard-font-installation
	/// </summary>
	/// <param name="fontCollection"></param>
	/// <param name="loadMissingFonts"></param>
	[SuppressMessage("ReSharper", "StringLiteralTypo")]
	public static void UpdateFontLinks(FontCollection fontCollection, bool loadMissingFonts)
	{
		RegistryKey fontLinkRegKey = null;
		// _fontsPath is null off Windows or when its lookup failed, and then the registry is never
		// opened.
		if (_fontsPath != null)
			fontLinkRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\FontLink\\SystemLink");

		if (fontLinkRegKey == null)
			return;

		try
		{
			var names = fontLinkRegKey.GetValueNames();
			// Загрузка отсутствующих шрифтов, на которые есть ссылки. Если шрифт удалить из системы, то загрузятся только он и его ссылки, но не ссылки на ссылки.
			if (loadMissingFonts && fontCollection != null)
			{
				// Each link entry is split on commas. Only two-part entries whose file the
				// collection doesn't know yet are registered, and only if that file exists in the
				// Fonts folder.
				for (int fontIndex = 0; fontIndex < names.Length; fontIndex++)
				{
					string fontName = names[fontIndex];
					string[] linkNames = null;
					try
					{
						// A value that is not a string array gives null, and read errors are
						// ignored, so one bad value doesn't stop the rest.
						linkNames = fontLinkRegKey.GetValue(fontName) as string[];
					}
					catch (Exception) { /*ignore*/}
					if (linkNames != null)
					{
						for (int linkIndex = 0; linkIndex < linkNames.Length; linkIndex++)
						{
							string[] split = linkNames[linkIndex].Split(',');
							if (split.Length == 2 && fontCollection.FindFileName(split[0]) == null)
							{
								string filePath = System.IO.Path.Combine(_fontsPath, split[0]);
								if (System.IO.File.Exists(filePath))
									fontCollection.RegisterFont(filePath);
							}
						}
					}
				}
			}

			// With no collection given, the links are written into the shared SystemFonts
			// collection.
			var fontCollectionToUse = fontCollection ?? FontCollection.SystemFonts;

			var tempFonts = new System.Collections.Generic.List<DC.Font>();
			for (int fontIndex = 0; fontIndex < names.Length; fontIndex++)
			{
				var name = names[fontIndex];
				fontCollectionToUse.SelectByFullName(name, tempFonts);
				int count = tempFonts.Count;
				if (count == 0)
					continue;
				// Existing links are cleared first, so repeated calls replace links instead of
				// duplicating them. A matched font whose registry value can't be read ends up with
				// no links.
				for (int i = 0; i < count; i++)
				{
					tempFonts[i].ClearLinkedFonts();
				}
				string[] linkedFonts = null;
				try
				{
					linkedFonts = fontLinkRegKey.GetValue(name) as string[];
				}
				catch (Exception) { /*ignore*/}
				if (linkedFonts != null)
				{
					for (int linkedFontIndex = 0; linkedFontIndex < linkedFonts.Length; linkedFontIndex++)
					{
						var linked = linkedFonts[linkedFontIndex];
						var split = linked.Split(',');
						DC.Font linkedFont = null;
						float? linkedScale = null;
						// The second field is passed as the full name and the first as the file
						// name; entries with a field count other than two or four are ignored.
						if (split.Length == 2)
						{
							linkedFont = fontCollectionToUse.FindFullName(split[1], split[0]);
						}
						else if (split.Length == 4)
						{
							linkedFont = fontCollectionToUse.FindFullName(split[1], split[0]);
							if (int.TryParse(split[2], out var multiplier) && int.TryParse(split[3], out var divider) && multiplier > 0 && divider > 0)
							{
								// Example: multiplier 128 and divider 96 give 96·128/(128·96) = 1,
								// while 128 and 128 give 0.75. Non-numeric or non-positive parts
								// leave the scale null, but the font is still linked.
								linkedScale = 96f * multiplier / (128f * divider);
							}
						}

						if (linkedFont != null)
						{
							for (int contextFontIndex = 0; contextFontIndex < count; contextFontIndex++)
							{
								// Links are added in registry order to every font that matched the
								// name.
								tempFonts[contextFontIndex].AddLinkedFont(linkedFont, linkedScale);
							}
						}
					}
				}
			}
		}
		finally
		{
			fontLinkRegKey.Dispose();
		}
	}

	private static readonly string _fontsPath;

	/// <summary>
	/// Falls back to the Fonts folder under the Windows directory when the special-folder lookup
	/// returns empty. An exception leaves the path null, which turns UpdateFontLinks into a no-op.
	/// </summary>
	static FontLinkUpdater()
	{
		if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			return;

		try
		{
			_fontsPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
			if (string.IsNullOrEmpty(_fontsPath))
				_fontsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts");
		}
		catch (Exception)
		{ /*ignore*/}
	}
}
