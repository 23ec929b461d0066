using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// The in-place editor of a report rich text box that holds HTML (written from its caller, RichTextDesignTime,
	/// declared in no file of the tree): the HTML source is edited as plain text, and <see cref="Highlight"/> colours
	/// its markup so tags, attributes and comments stand apart from the content.
	/// </summary>
	internal sealed class HtmlEditorControl : RichTextBox
	{
		private static readonly Regex Comment = new Regex(@"<!--.*?-->", RegexOptions.Singleline);
		private static readonly Regex Tag = new Regex(@"</?[!?]?[A-Za-z][^<>]*>", RegexOptions.Singleline);
		private static readonly Regex TagName = new Regex(@"^</?[!?]?[A-Za-z][\w:.-]*");
		private static readonly Regex Attribute = new Regex(@"([\w:.-]+)(\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+))?");

		/// <summary>
		/// Colours the whole text: tag names blue, attribute names red, attribute values and the tag brackets blue,
		/// comments green, the content in the control's colour. The caret and selection stay where they were.
		/// </summary>
		public void Highlight()
		{
			if (IsDisposed)
				return;
			int start = SelectionStart, length = SelectionLength;
			string text = Text;
			SuspendLayout();
			try
			{
				ColorRange(0, text.Length, ForeColor);
				foreach (Match tag in Tag.Matches(text))
				{
					ColorRange(tag.Index, tag.Length, Color.Blue);
					Match name = TagName.Match(tag.Value);
					int rest = name.Length;
					string attributes = tag.Value.Substring(rest);
					foreach (Match attribute in Attribute.Matches(attributes))
					{
						ColorRange(tag.Index + rest + attribute.Groups[1].Index, attribute.Groups[1].Length, Color.Red);
						if (attribute.Groups[3].Success)
							ColorRange(tag.Index + rest + attribute.Groups[3].Index, attribute.Groups[3].Length, Color.Blue);
					}
				}
				foreach (Match comment in Comment.Matches(text))
					ColorRange(comment.Index, comment.Length, Color.Green);
			}
			finally
			{
				Select(start, length);
				ResumeLayout();
			}
		}

		private void ColorRange(int start, int length, Color color)
		{
			if (length <= 0)
				return;
			Select(start, length);
			SelectionColor = color;
		}
	}
}
