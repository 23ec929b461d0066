using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
	/// <summary>
	/// Document information and viewer settings for one PDF export. Every member is read and
	/// written, so an implementation must keep whatever the caller sets.
	/// </summary>
	internal interface IPdfDocumentOptions
	{
		string Title { get; set; }
		string Author { get; set; }
		string Subject { get; set; }
		string Keywords { get; set; }
		string Creator { get; set; }
		string Producer { get; set; }

		/// <summary>
		/// The date the document reports as its creation date. It is not tied to when the export
		/// runs.
		/// </summary>
		System.DateTime CreationDate { get; set; }

		/// <summary>
		/// These lists are settable as a whole, so an implementation may be handed null or a shared
		/// list.
		/// </summary>
		List<AdditionalMetadataInfo> AdditionalMetadata { get; set; }
		List<AttachmentInfo> Attachments { get; set; }

		#region ViewerPreferences

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should hide toolbar.
		/// </summary>
		/// <value><b>true</b> if the viewer should hide toolbar; otherwise, <b>false</b>.</value>
		bool HideToolbar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should hide menubar.
		/// </summary>
		/// <value><b>true</b> if the viewer should hide menubar; otherwise, <b>false</b>.</value>
		bool HideMenubar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should hide window interface.
		/// </summary>
		/// <value><b>true</b> if the viewer should hide window interface; otherwise, <b>false</b>.</value>
		bool HideWindowUI { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should open document fit the window.
		/// </summary>
		/// <value><b>true</b> if the viewer should open document fit the window; otherwise, <b>false</b>.</value>
		bool FitWindow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should open document in the center of window.
		/// </summary>
		/// <value><b>true</b> if the viewer should open document in the center of window; otherwise, <b>false</b>.</value>
		bool CenterWindow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the viewer should display document title.
		/// </summary>
		/// <value><b>true</b> if the viewer should display document title; otherwise, <b>false</b>.</value>
		bool DisplayTitle { get; set; }

		/// <summary>
		/// Gets or sets the document display mode.
		/// </summary>
		/// <value>The document display mode.</value>
		GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode DisplayMode { get; set; }
		#endregion

		/// <summary>
		/// Print presets stored with the document, kept apart from the viewer preferences above.
		/// </summary>
		PrintPresets PrintPresets { get; set; }

		bool OnlyForPrint { get; set; }
	}
}
