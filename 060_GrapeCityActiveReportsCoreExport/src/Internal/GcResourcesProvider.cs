using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.AcroForms;
using Page = GrapeCity.Documents.Pdf.Page;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal
{
	// Inside the namespace block: the Core.Export.Pdf.Page namespace would hide the alias above.
	using Page = GrapeCity.Documents.Pdf.Page;
	/// <summary>
	/// Turns the input field items that the export collected from a page into the document's form fields, placed on
	/// that page after its content is drawn.
	/// </summary>
	internal sealed class GcResourcesProvider
	{
		private readonly GcPdfDocument _pdf;
		/// <summary>The fields take the viewer's own font, so the fonts are not needed here.</summary>
		public GcResourcesProvider(GcPdfDocument pdf, IDocumentFontsFactory fonts)
		{
			_pdf = pdf;
		}

		/// <summary>
		/// A text item becomes a text field with its text, a check box item a check box; the bounds come in inches.
		/// </summary>
		public void AddInputToPage(InputFieldItem input, RenderState state, Page page)
		{
			if (input == null)
				return;
			Field field;
			if (input is InputFieldCheckBoxItem checkBox)
			{
				field = new CheckBoxField { Value = checkBox.Checked };
			}
			else
			{
				var text = (InputFieldTextItem)input;
				field = new TextField { Value = text.Text, MaxLen = text.MaxLength, Multiline = text.Multiline, Password = text.Password };
			}
			field.Name = input.FieldName;
			field.ReadOnly = input.ReadOnly;
			field.Required = input.Required;
			var b = input.Bounds;
			field.Widget.Rect = new System.Drawing.RectangleF(b.X * 72f, b.Y * 72f, b.Width * 72f, b.Height * 72f);
			field.Widget.Page = page;
			_pdf.AcroForm.Fields.Add(field);
		}
	}
}
