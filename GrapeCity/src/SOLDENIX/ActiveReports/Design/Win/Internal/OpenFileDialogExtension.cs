using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The open dialog with extra choices (the designer's "open as library"): each extra text is one
	/// more entry of the dialog's file type list, over the dialog's own file patterns.
	/// </summary>
	internal static class OpenFileDialogExtension
	{
		/// <summary>
		/// Shows the dialog; <paramref name="extraIndex"/> is the index of the extra entry the user
		/// confirmed with, or -1 when one of the dialog's own file types was chosen.
		/// </summary>
		public static DialogResult ShowDialog(this OpenFileDialog dialog, IWin32Window owner, string[] extraItems, out int extraIndex)
		{
			extraIndex = -1;
			var filter = dialog.Filter;
			var parts = string.IsNullOrEmpty(filter) ? new List<string> { "*.*", "*.*" } : filter.Split('|').ToList();
			int ownCount = parts.Count / 2;
			var patterns = string.Join(";", Enumerable.Range(0, ownCount).Select(i => parts[2 * i + 1]));
			foreach (var text in extraItems ?? new string[0])
			{
				parts.Add(text.Replace("|", " "));
				parts.Add(patterns);
			}
			dialog.Filter = string.Join("|", parts);
			try
			{
				var result = dialog.ShowDialog(owner);
				if (result == DialogResult.OK && dialog.FilterIndex > ownCount)
					extraIndex = dialog.FilterIndex - ownCount - 1;
				return result;
			}
			finally
			{
				dialog.Filter = filter;
			}
		}
	}
}
