/*
 * Turns a text box's paragraphs into a custom report item of type FormattedText. Layout, identity
 * and style values are copied from the text box. The paragraphs are streamed through one
 * HtmlWriter: StartBody, then WriteParagraph, WriteTextRun per run and EndParagraph, then EndBody.
 * Each distinct field name found in a run becomes a custom property holding its expression, and
 * the finished markup is added last as the Html property.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  static class FormattedTextConverter
  {
    public static CustomReportItem ConvertToFormattedText(TextBox textbox, List<Paragraph> paragraphs)
    {
      CustomReportItem formattedText = new CustomReportItem();
      formattedText.Type = "FormattedText";
      formattedText.Visibility = textbox.Visibility;
      formattedText.Bookmark = textbox.Bookmark;
      formattedText.Label = textbox.Label;
      formattedText.ToolTip = textbox.ToolTip;
      formattedText.Top = textbox.Top;
      formattedText.Left = textbox.Left;
      formattedText.Width = textbox.Width;
      formattedText.Height = textbox.Height;
      formattedText.Name = textbox.Name;
      formattedText.LayerName = textbox.LayerName;
      formattedText.DataElementName = textbox.DataElementName;
      formattedText.DataElementOutput = textbox.DataElementOutput;
      formattedText.Style = textbox.Style;

      HtmlWriter result = new HtmlWriter();
      result.StartBody(textbox.Style);
      foreach (Paragraph s in paragraphs)
      {
        result.WriteParagraph(s);

        foreach (TextRun2 t in s.TextRuns)
        {
          // Field properties are keyed by name: the first run with a given FieldName defines the
          // property, while later runs with the same name add nothing but are still written to the
          // markup.
          if (t.FieldExpression != null
              && !formattedText.CustomProperties.Any(c => c.Name == t.FieldName))
          {
            if (t.Style.Format != ExpressionInfo.EmptyString)
            {
              // A set format is applied by appending a ToString call to the expression text, with
              // inner double quotes doubled so the format stays one string literal; e.g. format
              // 0"%" yields .ToString("0""%""").
              formattedText.CustomProperties.Add(new CustomPropertyDefinition(
                t.FieldName, ExpressionInfo.Parse(t.FieldExpression.ToString() + string.Format(".ToString(\"{0}\")", t.Style.Format.ToString().Replace("\"", "\"\"")))));
            }
            else
            {
              formattedText.CustomProperties.Add(new CustomPropertyDefinition(t.FieldName, t.FieldExpression));
            }
          }

          result.WriteTextRun(t);
        }

        result.EndParagraph();
      }

      result.EndBody();
      formattedText.CustomProperties.Add(new CustomPropertyDefinition("Html", result.result.ToString()));

      return formattedText;
    }
  }
}
