/*
 * Supplies font names, preset sizes and checks for the designer's font pickers. The name list is
 * built once per process under a lock and cached in a static field. When the configuration has a
 * font factory whose folders give at least one font, that list replaces the installed system
 * families completely; otherwise the installed family names are used. Style and size checks turn a
 * requested value into one the font or the allowed range accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using FontStyle = System.Drawing.FontStyle;
	internal sealed class FontCatalog
	{
		/// <summary>
		/// The field is volatile so the first, lock-free check in EnsureFonts sees a fully built
		/// collection. Once set, it is never rebuilt or cleared.
		/// </summary>
		static private volatile System.Collections.Specialized.StringCollection availableFonts = null;
		static private readonly object _mutex = new object();
		/// <summary>
		/// These preset point sizes are returned as they are by SizeList and are independent of
		/// which fonts are installed.
		/// </summary>
		private static readonly string[] defaultSizes = new string[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };

		private FontCatalog()
		{
		}

		public static ICollection NameList
		{
			get
			{
				EnsureFonts();
				return availableFonts;
			}
		}

		public static ICollection SizeList
		{
			get { return defaultSizes; }
		}

		/// <summary>
		/// An unknown family name makes the FontFamily constructor throw ArgumentException, and the
		/// style is then returned unchanged. If the requested style is not available, the first
		/// available of Regular, Bold, Italic and Bold Italic is used, and any Underline or
		/// Strikeout bits are added back. For example, Bold plus Underline on a family without bold
		/// but with regular gives Regular plus Underline. If none of the four styles is available,
		/// the original style is kept.
		/// </summary>
		static public FontStyle ValidateStyle(string fontName, FontStyle fontStyle)
		{
			FontFamily family;
			try
			{
				family = new FontFamily(fontName);
			}
			catch (ArgumentException)
			{ return fontStyle; }

			if (!family.IsStyleAvailable(fontStyle))
			{
				bool anUnderline = (fontStyle & FontStyle.Underline) != 0;
				bool aStrikeout = (fontStyle & FontStyle.Strikeout) != 0;

				if (family.IsStyleAvailable(FontStyle.Regular))
				{
					fontStyle = FontStyle.Regular;
				}
				else if (family.IsStyleAvailable(FontStyle.Bold))
				{
					fontStyle = FontStyle.Bold;
				}
				else if (family.IsStyleAvailable(FontStyle.Italic))
				{
					fontStyle = FontStyle.Italic;
				}
				else if (family.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
				{
					fontStyle = FontStyle.Bold | FontStyle.Italic;
				}

				if (anUnderline) fontStyle |= FontStyle.Underline;
				if (aStrikeout) fontStyle |= FontStyle.Strikeout;
			}
			return fontStyle;
		}

		/// <summary>
		/// The size is tried as given first, then with "pt" appended. It returns the first form
		/// that passes, or null when neither does.
		/// </summary>
		static public string ValidateSize(string fontSize)
		{
			if (FontSizeValueIsValid(fontSize))
				return fontSize;

			//no dimension specified and can't parse
			//try with pt
			fontSize += "pt";
			if (FontSizeValueIsValid(fontSize))
				return fontSize;
	
			return null;
		}

		static private bool FontSizeValueIsValid(string fontSize)
		{
			var len = new Length(fontSize);
			if (!len.IsValid)
				return false;
			var pts = len.ToPoints();
			// A size is valid only when it converts to between 1 and 200 points, both ends
			// included.
			if (pts >= 1 && pts <= 200)
				return true;
			return false;
		}

		/// <summary>
		/// The installed families are scanned on each call and matched by exact, case-sensitive
		/// name. The cached list, which may hold user fonts, is not consulted.
		/// </summary>
		static public bool IsSystemFont(string Name)
		{
			foreach (FontFamily f in FontFamily.Families)
				if (f.Name == Name)
					return true;
			return false;
		}
		/// <summary>
		/// This is double-checked locking. The first test avoids taking the lock once the list
		/// exists, and the second stops two threads that both passed the first test from each
		/// building a list.
		/// </summary>
		static void EnsureFonts()
		{
			if (availableFonts != null)
				return;

			lock (_mutex)
			{
				if (availableFonts != null)
					return;

				var fonts = new System.Collections.Specialized.StringCollection();
				var cfgMngr = GlobalServices.Instance.EnsureConfigurationManager();
				if (cfgMngr.FontFactory != null)
				{
					var userFonts = GetUserFonts(cfgMngr.FontFactory);
					// User fonts are used only when the factory yields at least one. An empty
					// result falls through to the system families.
					if (userFonts != null && userFonts.Any())
					{
						foreach (var userFont in userFonts) fonts.Add(userFont);
						availableFonts = fonts;
						return;
					}
				}
				foreach (FontFamily f in FontFamily.Families)
					fonts.Add(f.Name);
				availableFonts = fonts;
			}
		}

		/// <summary>
		/// Configured folders that do not exist are skipped. The full name of each registered font
		/// is returned through a lazy Select over the collection.
		/// </summary>
		internal static IEnumerable<string> GetUserFonts(FontsConfiguration fontsConfiguration)
		{
			FontCollection fontCollection = new FontCollection();
			foreach (string folder in fontsConfiguration.Folders)
			{
				if (Directory.Exists(folder))
					fontCollection.RegisterDirectory(folder, false);
			}
			return fontCollection.Select(f => f.FullFontName);
		}
	}
}
