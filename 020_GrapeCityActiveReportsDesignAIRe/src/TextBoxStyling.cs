/*
 * Sets alignment, format, padding and growth on text boxes, and copies those settings from one
 * text box to another. The tuple overload turns the enums into strings through StyleExpressions
 * and hands them to the string overload, which writes them. A null text box makes the styling
 * methods return without change.
 */
using GrapeCity.ActiveReports.Design.AI.Types;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using DataRegionsBuilder = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
    internal static class TextBoxStyling
    {
        internal static void ApplyStylesToTextBox(
        (DataRegionsBuilder.AlignmentType, DataRegionsBuilder.FormatType) style,
        TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }

            var textAlign = StyleExpressions.CreateAlignmentExpression(style.Item1);
            var format = StyleExpressions.CreateFormatExpression(style.Item2);
            ApplyStylesToTextBox(textAlign, format, textBox);
        }

        internal static void ApplyStylesToTextBox(string textAlign, string format, TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }

            // Style must already exist here; an empty string from an unknown enum value overwrites
            // any earlier alignment or format.
            textBox.Style.TextAlign = textAlign;
            textBox.Style.Format = format;
        }

        internal static void SetDefaultStyleToTextBox(TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }

            textBox.CanGrow = ReportDefaults.TextBoxCanGrow;
            // A missing Style is replaced with an empty one, so the four padding writes below have
            // a target.
            if (textBox.Style == null)
            {
                textBox.Style = new Style();
            }

            textBox.Style.PaddingBottom = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingLeft = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingRight = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingTop = ReportDefaults.TextBoxPadding;
        }

        internal static TextBox CloneTextBox(TextBox sourceTextBox, Func<Type, ReportItem> createElementFunc)
        {
            if (sourceTextBox == null)
            {
                return (TextBox)createElementFunc(typeof(TextBox));
            }

            // The copy is made by the supplied factory, and only the value, CanGrow, alignment,
            // format and the four paddings are then taken from the source. Both Styles must be
            // non-null.
            var textBox = (TextBox)createElementFunc(typeof(TextBox));

            textBox.Value = sourceTextBox.Value;
            textBox.CanGrow = sourceTextBox.CanGrow;
            textBox.Style.TextAlign = sourceTextBox.Style.TextAlign;
            textBox.Style.Format = sourceTextBox.Style.Format;
            textBox.Style.PaddingTop = sourceTextBox.Style.PaddingTop;
            textBox.Style.PaddingBottom = sourceTextBox.Style.PaddingBottom;
            textBox.Style.PaddingLeft = sourceTextBox.Style.PaddingLeft;
            textBox.Style.PaddingRight = sourceTextBox.Style.PaddingRight;

            return textBox;
        }
    }
}
