/*
 * Builds HTML-like markup for formatted text into the public result buffer, which callers read
 * after EndBody. Calls must come in the order StartBody, then for each paragraph WriteParagraph,
 * any WriteTextRun calls and EndParagraph, then EndBody. The paragraph methods share a stack of
 * open list elements, each recorded with its style and nesting level. WriteParagraph opens and
 * closes ul/ol elements as list levels and styles change, EndParagraph closes the list item only
 * while a list is open, and EndBody closes whatever lists remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  class HtmlWriter
  {
    public StringBuilder result = new StringBuilder();
    /// <summary>
    /// The innermost open list is on top; every pushed entry is labelled Bulleted or Numbered, and
    /// unstyled lists are labelled Numbered.
    /// </summary>
    private Stack<ListLevelInfo> stack = new Stack<ListLevelInfo>();

    public void StartBody(Style style)
    {
      result.Append("<Body ");
      result.Append("style=\"");
      // Each side is emitted only when its padding value is non-empty; with none set, the
      // attribute is still written as an empty style="".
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

      result.Append("\"");
      result.Append(">");
    }

    public void WriteParagraph(Paragraph settings)
    {
      if (stack.Count == 0 && settings.ListLevel > 0)
      {
        StartList(settings);
      }
      else
      {
        if (stack.Count > 0)
        {
          // Closes one list per step while the new level is below a counter that starts at the top
          // entry's level and drops by one each step, so going from level 3 back to level 1 closes
          // two lists.
          for (int i = stack.Peek().Level; stack.Count > 0 && settings.ListLevel < i; i--)
          {
            CloseList();
          }
        }

        if (stack.Count > 0 && settings.ListLevel > stack.Peek().Level)
        {
          int i = stack.Peek().Level;
          // Opens one list element per missing level, so going from level 1 to 3 opens two; each
          // entry is recorded with the level it opens.
          do
          {
            int count = stack.Count;
            StartList(settings);
            i++;
            // StartList pushes nothing for an unrecognised list style, and comparing counts keeps
            // the parent entry from being popped and relabelled in that case.
            if (stack.Count > count)
            {
              stack.Push(new ListLevelInfo(stack.Pop().Style, i));
            }
          }
          while (settings.ListLevel > i);
        }
        else if (stack.Count > 0 && stack.Peek().Style == "Bulleted" && settings.ListStyle != "Bulleted")
        {
          // At the same level, a change of list style closes the current list and opens a new one;
          // an unstyled paragraph under a Numbered entry also takes this path, because its empty
          // ListStyle differs from Numbered.
          CloseList();
          StartList(settings);
        }else if (stack.Count > 0 && stack.Peek().Style == "Numbered" && settings.ListStyle != "Numbered")
        {
          CloseList();
          StartList(settings);
        }
      }

      // List paragraphs get an li wrapper, but EndParagraph decides whether to close it from the
      // stack, not from ListLevel.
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

    public void CloseList()
    {
      // An entry with any other style is left on the stack and nothing is written.
      if (stack.Peek().Style == "Bulleted")
      {
        stack.Pop();
        result.Append("\r\n</ul>");
      }else if (stack.Peek().Style == "Numbered")
      {
        stack.Pop();
        result.Append("\r\n</ol>");
      }
    }

    public void StartList(Paragraph settings)
    {
      if (settings.ListStyle == "Bulleted")
      {
        result.Append("\r\n<ul>");
        stack.Push(new ListLevelInfo("Bulleted", settings.ListLevel));
      }

      if (settings.ListStyle == "Numbered")
      {
        result.Append("\r\n<ol>");
        stack.Push(new ListLevelInfo("Numbered", settings.ListLevel));
      }

      // A list level with no style becomes an ol with its markers hidden; it is recorded as
      // Numbered so that it is later closed with </ol>.
      if (string.IsNullOrEmpty(settings.ListStyle) && settings.ListLevel > 0)
      {
        result.Append("\r\n<ol style=\"list-style-type: none\">");
        stack.Push(new ListLevelInfo("Numbered", settings.ListLevel));
      }
    }

    public void EndParagraph()
    {
      if (stack.Count > 0)
      {
        result.Append("\r\n</div>\r\n</li>");
      }
      else
      {
        result.Append("\r\n</div>");
      }
    }

    public void WritePargraphStyle(Paragraph settings)
    {
      result.Append("style=\"");
      // Left indent is written only when positive, while the other lengths are written whenever
      // they are defined, even if zero.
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
        WriteStyle("margin-top", settings.SpaceBefore.ToString());
      }

      if (!settings.SpaceAfter.IsUndefined)
      {
        WriteStyle("margin-bottom", settings.SpaceAfter.ToString());
      }

      if (!settings.LineHeight.IsUndefined)
      {
        WriteStyle("line-height", settings.LineHeight.ToString());
      }

      // Alignment is emitted only when it is set on the paragraph itself rather than inherited.
      if (!settings.Style.TextAlign.IsInheritedValue())
      {
        WriteStyle("text-align", (string)settings.Style.TextAlign);
      }

      if (!settings.HangingIndent.IsUndefined)
      {
        // HangingIndent maps to the CSS text-indent property.
        result.Append("text-indent:" + settings.HangingIndent.ToString() + ";");
      }

      result.Append("\"");
    }

    public void WriteTextRun(TextRun2 settings)
    {
      // An empty run writes no span at all.
      if (string.IsNullOrEmpty(settings.Value))
      {
        return;
      }

      result.Append("\r\n<span ");
      WriteTextRunStyle(settings);
      result.Append(">");
      // Literal text is HTML-encoded, while a field-bound run's Value is written unencoded.
      result.Append(settings.FieldExpression == null ? System.Net.WebUtility.HtmlEncode(settings.Value) : settings.Value);
      result.Append("</span>");
    }

    private void WriteTextRunStyle(TextRun2 settings)
    {
      // When every style value is inherited, the span gets no style attribute at all.
      if (settings.Style.Color.IsInheritedValue() && settings.Style.FontSize.IsInheritedValue()
                                                  && settings.Style.FontStyle.IsInheritedValue()
                                                  && settings.Style.FontFamily.IsInheritedValue()
                                                  && settings.Style.FontWeight.IsInheritedValue()
                                                  && settings.Style.TextDecoration.IsInheritedValue())
      {
        return;
      }

      result.Append("style=\"");
      if (!settings.Style.Color.IsInheritedValue())
      {
        result.Append("color:" + (string)settings.Style.Color + ";");
      }

      if (!settings.Style.FontSize.IsInheritedValue())
      {
        result.Append("font-size:" + (string)settings.Style.FontSize + ";");
      }

      if (!settings.Style.FontFamily.IsInheritedValue())
      {
        result.Append("font-family:" + (string)settings.Style.FontFamily + ";");
      }

      if (!settings.Style.FontStyle.IsInheritedValue())
      {
        result.Append("font-style:" + settings.Style.FontStyle.ToString().ToLower() + ";");
      }

      if (!settings.Style.FontWeight.IsInheritedValue())
      {
        result.Append("font-weight:" + settings.Style.FontWeight.ToString().ToLower() + ";");
      }

      if (!settings.Style.TextDecoration.IsInheritedValue())
      {
        // Enum names are lowercased for CSS, e.g. Italic becomes italic, but LineThrough would
        // become linethrough, hence the extra replacement to line-through.
        string v = settings.Style.TextDecoration.ToString().ToLower().Replace("linethrough", "line-through");
        result.Append("text-decoration:" + v + ";");
      }

      result.Append("\"");
    }

    private void WriteStyle(string name, string value)
    {
      result.Append(name + ":" + value + ";");
    }

    public void EndBody()
    {
      // Remaining lists are closed innermost first, each with the end tag that matches its
      // recorded style.
      while (stack.Count > 0)
      {
        ListLevelInfo txt = stack.Pop();
        if (txt.Style == "Bulleted")
        {
          result.Append("\r\n</ul>");
        }

        if (txt.Style == "Numbered")
        {
          result.Append("\r\n</ol>");
        }
      }

      result.Append("\r\n</Body>");
    }
  }
}
