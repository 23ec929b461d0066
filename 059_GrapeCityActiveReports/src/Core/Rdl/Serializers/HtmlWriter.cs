/*
 * Accumulates an HTML fragment in the public result builder, which callers read directly when
 * done. Calls must come in this order: StartBody, then for each paragraph WriteParagraph, its
 * WriteTextRun calls and EndParagraph, and finally EndBody. A stack of ListEntry values mirrors
 * the open ul/ol elements, so a change in a paragraph's ListLevel or ListStyle opens or closes
 * nested lists. EndBody closes whatever lists remain open.
 */
using System.Collections.Generic;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal class HtmlWriter
	{
		public HtmlWriter() { }
		public StringBuilder result = new StringBuilder();
		/// <summary>
		/// The top entry is the innermost open list, and each entry keeps the style and level it
		/// was opened with.
		/// </summary>
		private Stack<ListEntry> lists = new Stack<ListEntry>();

		public void StartBody(Style style)
		{
			result.Append("<Body ");
			StartStyle();
			// Null or empty paddings are skipped, so a style without padding still yields an empty
			// style="" attribute.
			if (!string.IsNullOrEmpty((string)style.PaddingLeft))
			{
				result.Append("padding-left:" + (string)style.PaddingLeft + ";");
			}

			if (!string.IsNullOrEmpty((string)style.PaddingRight))
			{
				result.Append("padding-right:" + (string)style.PaddingRight + ";");
			}

			if (!string.IsNullOrEmpty((string)style.PaddingBottom))
			{
				result.Append("padding-bottom:" + (string)style.PaddingBottom + ";");
			}

			if (!string.IsNullOrEmpty((string)style.PaddingTop))
			{
				result.Append("padding-top:" + (string)style.PaddingTop + ";");
			}

			EndStyle();
			result.Append(">");
		}

		/// <summary>
		/// Compares the paragraph's ListLevel with the top list's level to decide which lists to
		/// close or open. For example, if the top list is level 2 and the paragraph is level 0, the
		/// loop closes two lists, counting the level down by one per list.
		/// </summary>
		public void WriteParagraph(ParagraphSettings settings)
		{
			//Buld lists structure using listLevel
			if (lists.Count == 0 && settings.ListLevel > 0)
			{
				// With no list open, only one list is opened even for a deeper level: a first
				// paragraph at level 3 opens one list, recorded as level 3.
				StartList(settings);
			}
			else
			{
				if (lists.Count > 0)
				{
					var level = lists.Peek().Level;
					while (lists.Count > 0 && settings.ListLevel < level) //Close lists
					{
						CloseList();
						level--;
					}
				}

				if (lists.Count > 0 && settings.ListLevel > lists.Peek().Level)
				{
					var level = lists.Peek().Level;
					// Opens one list per step up. From a top level of 1 to a paragraph at level 3,
					// two lists are pushed, and both record level 3, the paragraph's own level.
					do
					{
						StartList(settings);
						level++;
					} while (settings.ListLevel > level);
				}
				else
				{
					// At the same level, switching between Bulleted and another style closes the
					// current list and reopens it in the new style. Unstyled lists are stored as
					// Numbered, so switching from one of those to Numbered reuses the open list.
					if (lists.Count > 0 && lists.Peek().Style == "Bulleted" && settings.ListStyle != "Bulleted")
					{
						CloseList();
						StartList(settings);
					}
					else
					if (lists.Count > 0 && lists.Peek().Style == "Numbered" && settings.ListStyle != "Numbered")
					{
						CloseList();
						StartList(settings);
					}
				}
			}

			// List paragraphs wrap their div in an li. EndParagraph closes the li whenever any
			// list is open.
			if (settings.ListLevel > 0)
			{
				result.Append("\r\n<li>\r\n<div ");

				WritePargraphStyle(settings);
			}
			else
			{
				result.Append("\r\n<div ");

				WritePargraphStyle(settings);
			}

			result.Append(">");
		}

		/// <summary>
		/// Pops the innermost list and writes its matching closing tag. Peek throws
		/// InvalidOperationException on an empty stack, so callers only call this while a list is
		/// open.
		/// </summary>
		public void CloseList()
		{
			if (lists.Peek().Style == "Bulleted")
			{
				lists.Pop();
				result.Append("\r\n</ul>");
				return;
			}

			if (lists.Peek().Style == "Numbered")
			{
				lists.Pop();
				result.Append("\r\n</ol>");
			}
		}

		/// <summary>
		/// Bulleted opens ul and Numbered opens ol. An empty style at a positive level opens an ol
		/// with markers hidden. Any other style writes and pushes nothing.
		/// </summary>
		public void StartList(ParagraphSettings settings)
		{
			if (settings.ListStyle == "Bulleted")
			{
				result.Append("\r\n<ul>");
				lists.Push(new ListEntry("Bulleted", settings.ListLevel));
			}

			if (settings.ListStyle == "Numbered")
			{
				result.Append("\r\n<ol>");
				lists.Push(new ListEntry("Numbered", settings.ListLevel));
			}

			if (string.IsNullOrEmpty(settings.ListStyle) && settings.ListLevel > 0)
			{
				result.Append("\r\n<ol style=\"list-style-type: none\">");
				lists.Push(new ListEntry("Numbered", settings.ListLevel));
			}
		}

		public void EndParagraph()
		{
			if (lists.Count > 0)
			{
				result.Append("\r\n</div>\r\n</li>");
			}
			else
			{
				result.Append("\r\n</div>");
			}
		}

		/// <summary>
		/// LeftIndent is written only when it is positive in inches, while the other lengths are
		/// written whenever they are defined. HangingIndent maps to CSS text-indent.
		/// </summary>
		public void WritePargraphStyle(ParagraphSettings settings)
		{
			StartStyle();
			if (settings.LeftIndent.ToInches() > 0)
			{
				result.Append("padding-left:" + settings.LeftIndent.ToString() + ";");
			}

			if (!settings.RightIndent.IsUndefined)
			{
				result.Append("padding-right:" + settings.RightIndent.ToString() + ";");
			}

			if (!settings.SpaceBefore.IsUndefined)
			{
				AppendStyle("margin-top", settings.SpaceBefore.ToString());
			}

			if (!settings.SpaceAfter.IsUndefined)
			{
				AppendStyle("margin-bottom", settings.SpaceAfter.ToString());
			}

			if (!settings.LineHeight.IsUndefined)
			{
				AppendStyle("line-height", settings.LineHeight.ToString());
			}

			if (!settings.Style.TextAlign.IsInheritedValue())
			{
				AppendStyle("text-align", (string)settings.Style.TextAlign);
			}

			if (!settings.HangingIndent.IsUndefined)
			{
				result.Append("text-indent:" + settings.HangingIndent.ToString() + ";");
			}
			EndStyle();
		}

		public void WriteTextRun(TextRun settings)
		{
			// An empty run writes nothing at all, not even an empty span.
			if (string.IsNullOrEmpty(settings.Value))  
			{
				return;
			}
   
			result.Append("\r\n<span ");

			WriteTextRunStyle(settings);

			result.Append(">");
			// Plain text is HTML-escaped; a field run's value is its "<%Name/%>" placeholder and stays as is.
			result.Append(settings.FieldExpression == null ? System.Net.WebUtility.HtmlEncode(settings.Value) : settings.Value);
			result.Append("</span>");
		}

		private void WriteTextRunStyle(TextRun style)
		{
			// When all six font properties are inherited, no style attribute is written and the
			// tag becomes "<span >".
			if (style.Style.Color.IsInheritedValue() && style.Style.FontSize.IsInheritedValue() && style.Style.FontStyle.IsInheritedValue() && style.Style.FontFamily.IsInheritedValue() && style.Style.FontWeight.IsInheritedValue() && style.Style.TextDecoration.IsInheritedValue())
			{
				return;
			}
			StartStyle();
			if (!style.Style.Color.IsInheritedValue())
			{
				result.Append("color:" + (string)style.Style.Color + ";");
			}

			if (!style.Style.FontSize.IsInheritedValue())
			{
				result.Append("font-size:" + (string)style.Style.FontSize + ";");
			}

			if (!style.Style.FontFamily.IsInheritedValue())
			{
				result.Append("font-family:" + (string)style.Style.FontFamily + ";");
			}

			if (!style.Style.FontStyle.IsInheritedValue())
			{
				result.Append("font-style:" + style.Style.FontStyle.ToString().ToLower() + ";");
			}

			if (!style.Style.FontWeight.IsInheritedValue())
			{
				result.Append("font-weight:" + style.Style.FontWeight.ToString().ToLower() + ";");
			}

			if (!style.Style.TextDecoration.IsInheritedValue())
			{
				// The value's text is lower-cased for CSS, so text LineThrough becomes
				// line-through, while Underline becomes underline unchanged.
				var val1 = style.Style.TextDecoration.ToString().ToLower().Replace("linethrough", "line-through");
				result.Append("text-decoration:" + val1 + ";");
			}

			EndStyle();
		}

		private void StartStyle()
		{
			result.Append("style=\"");
		}

		private void EndStyle()
		{
			result.Append("\"");
		}

		private void AppendStyle(string style, string value)
		{ //used for all non-special styling
			result.Append(style + ":" + value + ";");
		}

		public void EndBody()
		{ //Close all unclosed html tags
			// Drains the stack innermost first, so nested lists close in the reverse of their
			// opening order before the body closes.
			while (lists.Count > 0)
			{
				var tag = lists.Pop();
				if (tag.Style == "Bulleted")
				{
					result.Append("\r\n</ul>");
				}

				if (tag.Style == "Numbered")
				{
					result.Append("\r\n</ol>");
				}
			}

			result.Append("\r\n</Body>");
		}
	}
}
