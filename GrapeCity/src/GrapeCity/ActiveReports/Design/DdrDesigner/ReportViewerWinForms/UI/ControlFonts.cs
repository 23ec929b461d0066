/*
 * Creates the set of fonts for the designer UI from the application default font. Each size is
 * fixed at construction except TitleBar, which is two points larger than Dialog and bold.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	public class ControlFonts : IDisposable
	{
		public ControlFonts()
		{
			Dialog = DefaultFontFactory.ApplicationDefaultFont;
			TitleBar = DefaultFontFactory.GetApplicationDefaultFont(Dialog.Size + 2f, FontStyle.Bold);
			ListHeader = DefaultFontFactory.GetApplicationDefaultFont(8f, FontStyle.Regular);
			ListItem = DefaultFontFactory.GetApplicationDefaultFont(7f, FontStyle.Regular);
			PageListItemTitle = DefaultFontFactory.GetApplicationDefaultFont(10f, FontStyle.Regular);
			PageListItemSubtitle = DefaultFontFactory.GetApplicationDefaultFont(7f, FontStyle.Regular);
			Tooltip = DefaultFontFactory.GetApplicationDefaultFont(9f, FontStyle.Regular);
		}

		public Font Dialog { get; }

		public Font TitleBar { get; }

		public Font ListItem { get; }

		public Font ListHeader { get; }

		public Font PageListItemTitle { get; }

		public Font PageListItemSubtitle { get; }

		public Font Tooltip { get; }

		/// <summary>
		/// Disposes every font, including Dialog, which comes straight from
		/// DefaultFontFactory.ApplicationDefaultFont; no font may be used after this call.
		/// </summary>
		public void Dispose()
		{
			TitleBar?.Dispose();
			Dialog?.Dispose();
			ListItem?.Dispose();
			ListHeader?.Dispose();
			PageListItemTitle?.Dispose();
			PageListItemSubtitle?.Dispose();
			Tooltip?.Dispose();
		}
	}
}
