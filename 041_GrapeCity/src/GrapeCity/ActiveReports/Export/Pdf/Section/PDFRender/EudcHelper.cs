using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
	/// <summary>
	/// Finds the end-user-defined character (EUDC) font file that Windows links to a face. The links are the values
	/// of HKEY_CURRENT_USER\EUDC\&lt;ANSI code page&gt;: one per face name, and SystemDefaultEUDCFont for the other
	/// faces; a file name without a folder is in the Windows Fonts folder. Written for this tree from its caller,
	/// GdiFontFactory.
	/// </summary>
	internal static class EudcHelper
	{
		private const string DefaultEudcValue = "SystemDefaultEUDCFont";

		/// <summary>
		/// The full path of the EUDC font file linked to <paramref name="faceName"/>, or null when none is set.
		/// </summary>
		public static string GetFilenameFromRegistry(string faceName)
		{
			var codePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage.ToString(CultureInfo.InvariantCulture);
			using (var key = Registry.CurrentUser.OpenSubKey(@"EUDC\" + codePage))
			{
				if (key == null)
					return null;
				var file = (!string.IsNullOrEmpty(faceName) ? key.GetValue(faceName) as string : null)
					?? key.GetValue(DefaultEudcValue) as string;
				if (string.IsNullOrEmpty(file))
					return null;
				file = Environment.ExpandEnvironmentVariables(file);
				if (!Path.IsPathRooted(file))
					file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), file);
				return file;
			}
		}
	}
}
