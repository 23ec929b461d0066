/*
 * Helpers that set alignment, number format, growth and padding on wizard-generated text boxes,
 * and copy those settings to a new text box. Enum choices from the wizard are turned into style
 * strings by TypeResolvers before being written to the Style.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal static class StyleTools
    {
        /// <summary>
        /// An alignment or format value with no mapping in TypeResolvers becomes an empty string
        /// and is written as such.
        /// </summary>
        internal static void ApplyStylesToTextBox((AlignmentType Alignment, FormatType Format) style, TextBox textBox)
        {
            if (textBox == null)
                return;
            
            var textAlign = TypeResolvers.CreateAlignmentExpression(style.Alignment);
            var format = TypeResolvers.CreateFormatExpression(style.Format);

            ApplyStylesToTextBox(textAlign, format, textBox);
        }

        /// <summary>
        /// This writes to textBox.Style directly, so a text box without a Style object would fail
        /// here. SetDefaultStyleToTextBox creates one when missing.
        /// </summary>
        internal static void ApplyStylesToTextBox(string textAlign, string format, TextBox textBox)
        {
            if (textBox == null)
                return;

            textBox.Style.TextAlign = textAlign;
            textBox.Style.Format = format;
        }

        /// <summary>
        /// Applies the wizard defaults from Constants: the CanGrow flag and the same padding on all
        /// four sides.
        /// </summary>
        internal static void SetDefaultStyleToTextBox(TextBox textBox)
        {
            if (textBox == null)
                return;

            textBox.CanGrow = Constants.TextBoxCanGrow;
            if (textBox.Style == null)
                textBox.Style = new Style();
            textBox.Style.PaddingBottom = Constants.TextBoxPadding;
            textBox.Style.PaddingLeft = Constants.TextBoxPadding;
            textBox.Style.PaddingRight = Constants.TextBoxPadding;
            textBox.Style.PaddingTop = Constants.TextBoxPadding;
        }

        /// <summary>
        /// The factory supplies a new text box, with its name if the factory assigns one. Only the
        /// value, CanGrow, alignment, format and the four paddings are copied. With a null source,
        /// the factory result is returned unchanged.
        /// </summary>
        internal static TextBox CloneTextBox(TextBox sourceTextBox, Func<Type, ReportItem> createElementFunc)
        {
            if (sourceTextBox == null)
                return (TextBox)createElementFunc(typeof(TextBox));
            var createdTextBox = (TextBox)createElementFunc(typeof(TextBox));
            createdTextBox.Value = sourceTextBox.Value;
            createdTextBox.CanGrow = sourceTextBox.CanGrow;

            createdTextBox.Style.TextAlign = sourceTextBox.Style.TextAlign;
            createdTextBox.Style.Format = sourceTextBox.Style.Format;
            createdTextBox.Style.PaddingTop = sourceTextBox.Style.PaddingTop;
            createdTextBox.Style.PaddingBottom = sourceTextBox.Style.PaddingBottom;
            createdTextBox.Style.PaddingLeft = sourceTextBox.Style.PaddingLeft;
            createdTextBox.Style.PaddingRight = sourceTextBox.Style.PaddingRight;
            return createdTextBox;
        }
    }
}
