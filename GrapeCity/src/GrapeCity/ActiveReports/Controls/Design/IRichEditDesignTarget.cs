using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// Interface for RichTextEx designer
	/// </summary>
	public interface IRichEditDesignTarget
	{
		/// <summary>
		/// Gets or sets the background color of the RichEdit
		/// </summary>
		Color BackColor { get; set; }
		/// <summary>
		/// Gets or sets the text color of the RichEdit
		/// </summary>
		Color ForeColor { get; set; }
		/// <summary>
		/// Gets or sets currently used font
		/// </summary>
		Font SelectionFont { get; set; }
		/// <summary>
		/// Gets or sets currently used alignment
		/// </summary>
		TextAlignment SelectionAlignment { get; set; }
		/// <summary>
		/// Gets or sets currently selected RTF text
		/// </summary>
		string RTF { get; set; }
		/// <summary>
		/// Gets or sets the currently selected text.
		/// </summary>
		string SelectedText { get; set; }
		/// <summary>
		/// Gets or sets the current selection as simple text
		/// </summary>
		string Text { get; set; }
		/// <summary>
		/// Gets or sets the current selection as HTML
		/// </summary>
		string Html { get; set; }
		/// <summary>
		/// Gets or sets the whether the current selection is bulleted or not.
		/// </summary>
		bool SelectionBullet { get; set; }
		/// <summary>
		/// Gets or sets the distance in thousandths of an inch between the lower edge of superscript or the
		/// upper edge of subscript characters and the baseline of the regular text. Negative values indicate superscript.
		/// Positive values indicate subscript.
		/// </summary>
		float SelectionCharOffset { get; set; }
		/// <summary>
		/// Gets or sets the hanging indent size for the current selection.
		/// </summary>
		float SelectionHangingIndent { get; set; }
		/// <summary>
		/// Gets or sets the indentation for the first line of text in the selection.
		/// </summary>
		float SelectionIndent { get; set; }
		/// <summary>
		/// Gets or sets the right indent for the current selection.
		/// </summary>
		float SelectionRightIndent { get; set; }
		/// <summary>
		/// Gets or sets the color of the highlight currently selected.
		/// </summary>
		Color SelectionBackColor { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the selected text is Protected.
		/// </summary>
		bool SelectionProtected { get; set; }
		/// <summary>
		/// Gets the length of the selected text.
		/// </summary>
		int SelectionLength { get; set; }
		/// <summary>
		/// Gets the starting position of the selected text.
		/// </summary>
		int SelectionStart { get; set; }
		/// <summary>
		/// Clears RTF.
		/// </summary>
		void Clear();
		/// <summary>
		/// Loads RTF from Stream
		/// </summary>
		/// <param name="stream">Stream to load</param>
		/// <param name="type">Rich Text Type</param>
		void LoadFile(Stream stream, RichTextType type);
	}
}
