using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Controls.Design
{
    /// <summary>
    /// Design target object for RichTextBox
    /// </summary>
    public interface IRichEditDesignTarget
    {
        /// <summary>Accepts or returns the background color of the RichTextBox control.</summary>
        /// <returns>A color that represents the background of the control.</returns>
        Color BackColor { get; set; }
        /// <summary>Accepts or returns the foreground color of the control.</summary>
        /// <returns>A color that represents the foreground of the control.</returns>
        Color ForeColor { get; set; }
        /// <summary>Gets or sets the font of the current text selection or insertion point.</summary>
        /// <returns>The <see cref="GrapeCity.ActiveReports.Document.Drawing.Font" /> applied to new inserted text or applied to the current selection of the RichTextBox.</returns>
        GrapeCity.ActiveReports.Document.Drawing.Font SelectionFont { get; set; }
        /// <summary>
        /// Gets the RTF format content of the RichTextBox, including formatting commands
        /// </summary>\
        /// <returns>The text displayed in the control, possibly with formatting information.</returns>
        string RTF { get; set; }
        /// <summary>
        /// Gets or sets the currently selected text in the RichTextBox
        /// </summary>
        string SelectedText { get; set; }
        /// <summary>Gets or sets the alignment to apply to the current selection or insertion point.</summary>
        /// <returns>One of the TextAlignment values.</returns>
        TextAlignment SelectionAlignment { get; set; }
        /// <summary>Gets or sets a value indicating whether the current selection or insertion point has bullets applied or not.</summary>
        /// <returns>true if bullets are applied; otherwise, false.</returns>
        bool SelectionBullet { get; set; }
        /// <summary>Gets or sets how much further below the surrounding text the subscripted or superscripted text in a RichTextBox control should rise or drop.</summary>
        /// <returns>The added value by which characters will drop or be raised above the baseline.</returns>
        float SelectionCharOffset { get; set; }
        /// <summary>Gets or sets the hanging indentation amount, in twips, for the first line of text in the selection or wherever text is inserted.</summary>
        /// <returns>The distance, in twips, that is applied to the first-line indent of text in a RichTextBox control or the currently selected text.</returns>
        float SelectionHangingIndent { get; set; }
        /// <summary>Gets or sets the distance, in twips, between the left edge of the control and the left edge of text typed after that point.</summary>
        /// <returns>The distance, in twips, between the left edge of the control and the left edge of text added after this point.</returns>
        float SelectionIndent { get; set; }
        /// <summary>Gets or configures the right indentation amount, in twips, of a RichTextBox control.</summary>
        /// <returns>The distance, in twips, between the right edge of text in the control and the right edge of the control or text wrapping boundary.</returns>
        float SelectionRightIndent { get; set; }
        /// <summary>Gets the number of characters selected in the RichTextBox control.</summary>
        /// <returns>The number of characters selected in the RichTextBox control.</returns>
        int SelectionLength { get; set; }
        /// <summary>Gets or sets a value indicating whether the selected text in the RichTextBox control can be modified.</summary>
        /// <returns>true if the selected text within the control can be edited; otherwise, false.</returns>
        bool SelectionProtected { get; set; }
        /// <summary>Gets or sets the starting point of text selected in the RichTextBox control.</summary>
        /// <returns>The position of the first character in the current text selection with CharFromPos.</returns>
        int SelectionStart { get; set; }
        /// <summary>Gets the text background color of the current selection in the rich text box control.</summary>
        /// <returns>If the selection has a single-character length, it returns the background color of the current selection. If the selection has a multiple-character length, it returns a lighter version of the selected text's background color. If the selection has no single character length, it uses the background color of the control.</returns>
        Color SelectionBackColor { get; set; }
        /// <summary>Gets a rich text box control's current text.</summary>
        /// <returns>Gets the combined value of the <see cref="Control.Text" /> property for a text box control and its child controls, which is the text that is displayed on the form. The value is null if the text box and its child controls have no text or are blank.</returns>
        string Text { get; set; }
        /// <summary>
        /// Gets the Html of the RichTextBox Text, including formatting commands
        /// </summary>
        /// <returns>The text displayed in the control, possibly with formatting information.</returns>
        string Html { get; set; }
        /// <summary>Removes all text only from a rich text box control.</summary>
        void Clear();
        /// <summary>Initializes the rich text box with streamed data.</summary>
        /// <param name="stream">An input stream that contains the text to be placed in the rich text box control.</param>
        /// <param name="type">RTF or Plain text</param>
        void LoadFile(Stream stream, RichTextType type);
    }
}
