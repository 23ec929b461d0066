/*
 * Supplies font names and sizes to the designer, and normalises font styles and size strings. The
 * name list is built on first access through NameList. It comes from the configured font folders
 * when they yield any fonts, and otherwise from the fonts installed on the system. Later calls
 * reuse the cached collection. Size strings are checked by parsing them as lengths and requiring 1
 * to 200 points.
 */
using System; 
using System.Collections; 
using System.Collections.Generic; 
using System.Collections.Specialized; 
using System.Drawing; 
using System.Linq; 
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.Documents.Text; 
namespace GrapeCity.ActiveReports.Design.Win.Internal 
{ 
	internal sealed class FontCatalog
	{
		/// <summary>
		/// Guards the one-time build of availableFonts in EnsureFonts.
		/// </summary>
		private static readonly object _mutex = new object();

		/// <summary> 
		/// Holds the available font names. 
		/// </summary> 
		private static StringCollection availableFonts; 

		/// <summary> 
		/// Returns the list of available font names on this operating system. 
		/// </summary> 
		public static ICollection NameList 
		{ 
			get 
			{ 
				EnsureFonts(); 
				return availableFonts; 
			} 
		} 

		/// <summary> 
		/// Returns the list of available font sizes. 
		/// </summary> 
		public static ICollection SizeList 
		{ 
			get 
			{ 
				return defaultSizes; 
			} 
		} 

		static readonly string[] defaultSizes = new string[]
			{"8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72"};

		/// <summary> 
		/// Prevents a default instance of the <see cref="FontCatalog"/> class from being created. 
		/// </summary> 
		private FontCatalog() 
		{ 
		} 

		public static FontStyle ValidateStyle(string family, FontStyle style)
		{
			System.Drawing.FontFamily ff;
			try
			{
				ff = new System.Drawing.FontFamily(family);
			}
			catch (ArgumentException)
			{
				return style;
			}

			// When the style is missing, the first available of Regular, Bold, Italic and Bold
			// Italic replaces it, and the underline and strikeout flags are carried over. If none
			// of these is available, the style is returned as given.
			if (!ff.IsStyleAvailable(style))
			{
				var u = (style & FontStyle.Underline) != 0;
				var s = (style & FontStyle.Strikeout) != 0;

				if (ff.IsStyleAvailable(FontStyle.Regular))
					style = FontStyle.Regular;
				else if (ff.IsStyleAvailable(FontStyle.Bold))
					style = FontStyle.Bold;
				else if (ff.IsStyleAvailable(FontStyle.Italic))
					style = FontStyle.Italic;
				else if (ff.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
					style = FontStyle.Bold | FontStyle.Italic;

				if (u)
					style |= FontStyle.Underline;
				if (s)
					style |= FontStyle.Strikeout;
			}

			return style;
		}

		public static string ValidateSize(string size)
		{
			if (FontSizeValueIsValid(size))
				return size;

			// A value that Length rejects gets a point unit, so "12" becomes "12pt". Null means
			// that neither form parses to a length in range.
			size += "pt";
			if (FontSizeValueIsValid(size))
				return size;

			return null;
		}

		private static bool FontSizeValueIsValid(string size)
		{
			var l = new PageReportModel.Length(size);
			if (!l.IsValid)
				return false;
			var pt = l.ToPoints();
			if (pt >= 1 && pt <= 200)
				return true;
			return false;
		}

		/// <summary>
		/// Returns true if font name is system font name
		/// </summary>
		/// <param name="fontName">font name</param>
		public static bool IsSystemFont(string fontName)
		{
			var Name = fontName;
			// Compares names with exact, case-sensitive equality.
			return System.Drawing.FontFamily.Families.Where(f => f.Name == Name).Any();
		}

		/// <summary> 
		/// Gets the font names. 
		/// </summary> 
		private static void EnsureFonts() 
		{ 
			if (availableFonts != null) 
			{ 
				return; 
			} 

			lock (_mutex)
			{
				// Checked again under the lock because another thread may have built the list
				// while this one waited.
				if (availableFonts != null)
				{
					return;
				}

				var fonts = new StringCollection();

				var cm = GlobalServices.Instance.EnsureConfigurationManager(null);
				if (cm.FontFactory != null)
				{
					var userFonts = GetUserFonts(cm.FontFactory);
					if (userFonts != null && userFonts.Any())
					{
						foreach (var font in userFonts)
						{
							fonts.Add(font);
						}
						// The collection is published only after it is filled, so readers outside
						// the lock never see a partial list.
						System.Threading.Volatile.Write(ref availableFonts, fonts);
						return;
					}
				}

				foreach (var family in System.Drawing.FontFamily.Families)
					fonts.Add(family.Name);
				System.Threading.Volatile.Write(ref availableFonts, fonts);
			}
		}

		internal static IEnumerable<string> GetUserFonts(FontsConfiguration fontsConfiguration)
		{
			var families = new FontCollection();
			foreach (var folder in fontsConfiguration.Folders)
			{
				if (System.IO.Directory.Exists(folder))
				{
					families.RegisterDirectory(folder, false);
				}
			}
			// Returns full font names, evaluated lazily each time the sequence is enumerated.
			return families.Select(family => family.FullFontName);
		}
	}
}
