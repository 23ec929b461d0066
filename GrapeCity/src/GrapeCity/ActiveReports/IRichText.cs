using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The rich text document behind a section report's RichTextBox (declared nowhere in the tree; written
	/// from its callers, RichTextBox and IRichTextService.CreateRichText, and implemented by Win.Internal's
	/// RichTextDocument).
	/// </summary>
	public interface IRichText : IDisposable
	{
		string RTF { get; set; }
		string Text { get; set; }
		string Html { get; set; }
		bool EnableFields { get; set; }
		bool Multiline { get; set; }
		float RTBWidth { get; set; }
		ResourceLocator ResourceLocator { get; set; }
		IRichText Clone();
		void Clear();
		void LoadFile(Stream stream);
		void PrepareFields();
		void UpdateRtfFields(object dataSource);
		void ReplaceField(string name, string value);
		int GetFieldsCount();
		float GetFormattedHeight(float maxWidth);
		float CalcCut(float width, float maxY);
		void RenderToPage(DrawCanvas g, PointF topLeft, float width, float leftOffset, float rightOffset);
		int GetTextLength();
		string GetText(int start, int length);
		void SetPosition(int pos);
		int GetParagraphStartPosition(int cpBegin);
		void ExternalInsertChar(int pos, char ch);
		void ExternalInsertString(string text);
		void ExternalDeleteChars(int pos, int count);
		int Find(char[] charArray);
		int Find(string text, int startIndex);
		int Find(string text, int startIndex, SectionReportModel.RichTextBox.FindOptions options);
		Font GetFont(int cp, int length);
		void SetFont(int cp, int length, Font font);
		string GetFontName(int cp, int length);
		void SetFontName(int cp, int length, string strng);
		object GetTextColor(int cp, int length);
		void SetTextColor(int cp, int length, Color color);
		object GetTextBackColor(int cp, int length);
		void SetTextBackColor(int cp, int length, Color color);
		float GetCharOffset(int cp, int length);
		void SetCharOffset(int cp, int length, float fofChange);
		bool GetProtected(int cp, int length);
		void SetProtected(int cp, int length, bool bisProtected);
		float GetIndent(IndentType type, int cp);
		void SetIndent(IndentType type, int cp, int length, float value);
		void SetJustify(int cp, int length, byte madeForIntuitive);
	}

	/// <summary>
	/// The paragraph indents of a rich text document (declared nowhere; the three RichTextBox and
	/// RichTextDocument name).
	/// </summary>
	public enum IndentType
	{
		Left,
		Right,
		Hanging
	}
}
