/*
 * Turns input-field items from a rendered page into AcroForm fields on a GcPdf page.
 * AddInputToPage builds the field through CreateField. CreateField picks a check-box or text-box
 * appearance, scales the item's bounds into PDF units with the document's default resolution, and
 * maps the item's options to field properties and flags. AddInputToPage then fills in a tab order
 * taken from the page's setting, adds the field to the document, and only after that attaches the
 * widget to the page.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Common;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.Graphics;
using Page = GrapeCity.Documents.Pdf.Page;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal
{
    /// <summary>
    /// Declares the same CreateAppearance signature that the check-box and text-box appearance
    /// builders are called with below.
    /// </summary>
    internal interface IInputAppearance
    {
        FormXObject CreateAppearance(InputFieldItem input, RenderState state);
    }

    /// <summary>
    /// Holds the target document and font factory so each field's appearance can be drawn with the
    /// same fonts as the page content.
    /// </summary>
    internal class InputFieldRenderer
    {
        private readonly IDocumentFontsFactory _fontsFactory;
        private readonly GcPdfDocument _pdf;

        public InputFieldRenderer(GcPdfDocument pdf, IDocumentFontsFactory fontsFactory)
        {
            _pdf = pdf;
            _fontsFactory = fontsFactory;
        }

        public void AddInputToPage(InputFieldItem input, RenderState state, Page page)
        {
            if (input == null)
            {
                return;
            }

            var formField = CreateField(input, state);
            // Only a field whose tab side is still unset gets one here. Pages in either structure
            // order map to RowsStructureOrder, and every other page order maps to LeftToRight.
            if (formField.FormField.TabSide == null)
            {
                formField.FormField.TabSide = page.AnnotationsTabsOrder == AnnotationsTabsOrder.RowsStructureOrder ||
                                              page.AnnotationsTabsOrder == AnnotationsTabsOrder.TabsStructureOrder
                    ? AnnotationsTabsOrder.RowsStructureOrder
                    : AnnotationsTabsOrder.LeftToRight;
            }

            // The widget is created with Page = null in CreateField and is bound to the page only
            // after the field joins the document's form fields.
            page.Doc.FormFields.Add(formField);
            ((AnnotationBase)formField.Widget).Page = page;
        }

        private FormField CreateField(InputFieldItem input, RenderState state)
        {
            // Bounds are in inches; multiplying by the document's default resolution per axis
            // converts them to the widget's coordinate units.
            var graphResolution = GraphicsResolution.GetDefaultResolution(_pdf);
            var formField = new FormField(CreateAppearance(input, state))
            {
                FormField =
                {
                    Maximum = { Length = input.MaxLength },
                    RichText = { Value = EncodeXml(input.Value) },
                },
                Widget =
                {
                    Rect = new RectangleF(
                        (float)(input.Bounds.X * graphResolution.X),
                        (float)(input.Bounds.Y * graphResolution.Y),
                        (float)(input.Bounds.Width * graphResolution.X),
                        (float)(input.Bounds.Height * graphResolution.Y)),
                    H = HighlightingMode.Push,
                    Locked = input.Locked,
                    Page = null
                }
            };

            if (!string.IsNullOrEmpty(input.Name))
            {
                formField.FormField.FieldName = input.Name;
                formField.FormField.MappingName = input.Name;
            }

            // AltDescription is preferred whenever it is non-null; AltText is used only when
            // AltDescription is null.
            if (!string.IsNullOrEmpty(input.AltDescription) || !string.IsNullOrEmpty(input.AltText))
            {
                formField.FormField.AlternateFieldName = input.AltDescription ?? input.AltText ?? String.Empty;
            }

            if (!string.IsNullOrEmpty(input.ToolTip))
            {
                // A single assignment gives the tooltip to both the field's user name and the
                // wrapper's ToolTip.
                formField.FormField.UserName = formField.ToolTip = input.ToolTip;
            }

            // In multi-line fields, DoNotScroll is added when word wrap is off and Comb is added
            // when CanGrow is set. Single-line fields get DoNotScroll alone.
            if (input.EditType == EditType.MultipleLines)
            {
                formField.FormField.FieldFlags = FieldFlags.Multiline |
                                                 (input.WordWrap ? 0 : FieldFlags.DoNotScroll) |
                                                 (input.CanGrow ? FieldFlags.Comb : 0);
                if (input.CanShrink)
                {
                    // Shrinking fields use MinSize for both constructor arguments of AutoGrow.
                    formField.FormField.AutoGrow = new AutoGrow(input.MinSize, input.MinSize) { Shrink = true };
                }
            } else
            {
                formField.FormField.FieldFlags = FieldFlags.DoNotScroll;
            }

            return formField;
        }

        /// <summary>
        /// Chooses the appearance builder by IsCheckBox. A new builder is created for each field,
        /// sharing this renderer's document and fonts.
        /// </summary>
        private FormXObject CreateAppearance(InputFieldItem input, RenderState state)
        {
            return input.IsCheckBox ? new CheckBoxAppearance(_pdf, _fontsFactory).CreateAppearance(input, state) :
                                      new InputFieldAppearance(_pdf, _fontsFactory).CreateAppearance(input, state);
        }

        internal static string EncodeXml(string v)
        {
            return GetXmlStringEncoded(v);
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities so the
        /// value can be stored as rich text. It returns null for a null input.
        /// </summary>
        internal static string GetXmlStringEncoded(string inputString)
        {
            return System.Security.SecurityElement.Escape(inputString);
        }
    }
}
