/*
 * Prints an editor's text through a separate print editor that copies the source editor's content
 * and display settings. Init has to run first: it builds the print editor and applies the print
 * options to it. OnBeginPrint resets the page counters. The first OnPrintPage call measures the
 * page count against the margin bounds and applies any page range. Each OnPrintPage call then
 * paints the header, the footer and one page of display lines, and moves startLine forward.
 * OnEndPrint tells the printing object that printing has finished.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	partial class SyntaxPrintDocument : PrintDocument
	{
		/// <summary>
		/// Resizes the editor to the printable area before counting display lines, because word
		/// wrap depends on width; as a side effect it also stores the result in the pages field.
		/// </summary>
		int GetPagesCount(EditorControl edit, Rectangle bounds, out int linesPerPage)
		{
			edit.Bounds = bounds; edit.DisplayLines.Loaded = true; int lastLine = edit.DisplayLines.DisplayCount;
			// Divides the line count. For example, 100 display lines at 50 per page
			// gives 100/50 = 2 with no remainder, so 2 pages. LinesInHeight is clamped to 1 to avoid
			// dividing by zero.
			linesPerPage = Math.Max(edit.LinesInHeight, 1); pages = lastLine / linesPerPage; if (lastLine % linesPerPage != 0)
			{
				pages++;
			}
			return pages;
		}

		int GetPagesCount(EditorControl edit)
		{
			PageSettings settings = PrinterSettings.DefaultPageSettings;
			// Builds the printable area from the default paper size minus all four margins, so
			// page counts are available before any PrintPage event.
			Rectangle bounds = new Rectangle(0, 0, settings.PaperSize.Width - settings.Margins.Left - settings.Margins.Right,
				settings.PaperSize.Height - settings.Margins.Top - settings.Margins.Bottom); int linesPerPage;
			return GetPagesCount(edit, bounds, out linesPerPage);
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// Resets the counters so the next first page measures the page count again and starts
			// from the top.
			base.OnBeginPrint(e); startPrinting = true; page = 0; pageIndex = 0; startLine = 0;
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			printing.OnFinalized(); base.OnEndPrint(e);
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e); Rectangle margins = e.MarginBounds;
			if (startPrinting)
			{
				// pageCount keeps the full document total for the header and footer, while pages
				// may be cut down below to the requested range.
				int linesPerPage = 0; pages = GetPagesCount(syntaxEdit, e.MarginBounds, out linesPerPage); pageCount = Math.Max(pages, 1); if (PrinterSettings.PrintRange == PrintRange.SomePages)
				{
					// Example: 10 pages at 50 lines each, printing pages 3 to 5, gives pages = 3,
					// pageIndex = 2 and startLine = 100.
					pages = Math.Min(pages, PrinterSettings.ToPage - PrinterSettings.FromPage + 1);
					pageIndex = PrinterSettings.FromPage - 1;
					startLine += linesPerPage * pageIndex;
				}
				// At least one page is printed, even for an empty document.
				pages = Math.Max(pages, 1);
				startPrinting = false;
			}

			Rectangle paintRect = margins; int lineHeight = syntaxEdit.Painter.LineHeight; if (lineHeight != 0)
			{
				// Rounds the height down to whole lines, e.g. 1000 with 18-pixel lines gives 990,
				// so no line is cut off at the bottom.
				paintRect.Height = paintRect.Height / lineHeight * lineHeight;
			}
			// Scale factors are DPI over 100, e.g. 6 for 600 DPI, and are given both to the
			// header/footer transform and to PaintWindow.
			float scaleX = e.Graphics.DpiX / 100f, scaleY = e.Graphics.DpiY / 100f;
			EditorPainter painter = syntaxEdit.Painter; painter.BeginPaint(e.Graphics); try
			{
				painter.Transform(0, 0, scaleX, scaleY); try
				{
					if ((printing.Options & VelneNo.Editor.PrintOptions.UseHeader) != 0)
					{
						// The header sits above the top margin, by its font height plus its Y
						// offset, and extends past both side margins by its X offset.
						Rectangle headerRect = new Rectangle(margins.Left - printing.Header.Offset.X,
							margins.Top - (printing.Header.Font.Height + printing.Header.Offset.Y),
							margins.Width + printing.Header.Offset.X * 2, printing.Header.Font.Height); printing.Header.Paint(
							painter, headerRect, pageIndex, pageCount, false);
					}

					// The footer is drawn when either footers or page numbers are enabled; the
					// last argument tells it whether to include page numbers.
					if ((printing.Options & VelneNo.Editor.PrintOptions.UseFooter) != 0 ||
						(printing.Options & VelneNo.Editor.PrintOptions.PageNumbers) != 0)
					{
						Rectangle footerRect = new Rectangle(margins.Left - printing.Footer.Offset.X,
							margins.Bottom + printing.Footer.Offset.Y, margins.Width + printing.Footer.Offset.X * 2,
							printing.Footer.Font.Height); printing.Footer.Paint(painter, footerRect, pageIndex, pageCount,
							(printing.Options & VelneNo.Editor.PrintOptions.PageNumbers) != 0);
					}
				}
				finally
				{
					painter.EndTransform();
				}

				// Paints one page of display lines starting at startLine, then advances by the
				// same clamped lines-per-page value used when counting pages.
				syntaxEdit.SyntaxPaint.PaintWindow(painter, startLine, new Rectangle(new Point(0, 0), paintRect.Size),
					margins.Location, scaleX, scaleY, true, true); startLine += Math.Max(syntaxEdit.LinesInHeight, 1);
				page++;
				pageIndex++;
				// page counts the pages printed in this job and stops at pages; pageIndex is the
				// document page number passed to the header and footer.
				e.HasMorePages = page < pages;
			}
			finally
			{
				painter.EndPaint();
			}
		}

		public void Init(EditorControl edit)
		{
			Init(edit, false);
		}

		public void Init(EditorControl edit, bool updateToPage)
		{
			// Keeps the page range at 1 or above, so the range arithmetic in OnPrintPage never
			// produces a negative page index.
			PrinterSettings.MinimumPage = 1; PrinterSettings.FromPage = Math.Max(PrinterSettings.FromPage, 1);
			PrinterSettings.ToPage = Math.Max(PrinterSettings.ToPage, 1); syntaxEdit = printing.OnCreatePrintEdit();
			if ((printing.Options & VelneNo.Editor.PrintOptions.PrintSelection) != 0 && !edit.Selection.IsEmpty)
			{
				syntaxEdit.Lexer = edit.Lexer;
				// When only the selection is printed, its text is copied, along with its color
				// data only when the source needs parsing.
				syntaxEdit.Lines.SetTextAndData(edit.Selection.SelectedText,
					edit.Source.NeedParse() ? edit.Selection.SelectedColorData : null);
			}
			else
			{
				syntaxEdit.Source = edit.Source;
			}

			syntaxEdit.BorderStyle = VelneNo.Common.EditBorderStyle.None;
			syntaxEdit.Font = edit.Font;
			syntaxEdit.Painter.UseDrawText = true;
			syntaxEdit.WordWrap = (printing.Options & VelneNo.Editor.PrintOptions.WordWrap) != 0;
			syntaxEdit.Transparent = true;
			syntaxEdit.LineSpace = edit.LineSpace;
			syntaxEdit.LineSeparator = edit.LineSeparator;
			syntaxEdit.Outlining.Assign(edit.Outlining);
			// Outline ranges are copied through IDisplayLines so that collapsed regions print as
			// they appear in the source editor.
			System.Collections.Generic.IList<OutlineRange> ranges = new System.Collections.Generic.List<OutlineRange>();
			((IDisplayLines)edit.DisplayLines).GetOutlineRanges(ranges);
			((IDisplayLines)syntaxEdit.DisplayLines).SetOutlineRanges(ranges);
			syntaxEdit.Gutter.Assign(edit.Gutter);
			syntaxEdit.Gutter.Visible = false;
			syntaxEdit.Gutter.Options = (printing.Options & VelneNo.Editor.PrintOptions.LineNumbers) == 0
				? VelneNo.Editor.GutterOptions.None : VelneNo.Editor.GutterOptions.PaintLineNumbers;
			syntaxEdit.Gutter.LineNumbersBackColor = syntaxEdit.BackColor;
			if ((printing.Options & VelneNo.Editor.PrintOptions.PrintSelection) != 0 && !edit.Selection.IsEmpty)
			{
				// Shifts the line numbers by the selection's top line so that printed numbers
				// match the original document.
				syntaxEdit.Gutter.LineNumbersStart += edit.Selection.SelectionRect.Top;
			}

			syntaxEdit.EditMargin.Visible = false;
			syntaxEdit.Braces.BracesOptions = VelneNo.Editor.TextSource.BracesOptions.None;
			if ((printing.Options & VelneNo.Editor.PrintOptions.UseSyntax) == 0)
			{
				syntaxEdit.SyntaxPaint.DisableSyntaxPaint = true;
			}

			if ((printing.Options & VelneNo.Editor.PrintOptions.UseColors) == 0)
			{
				// Without colors, line numbers use the plain foreground color too.
				syntaxEdit.SyntaxPaint.DisableColorPaint = true;
				syntaxEdit.Gutter.LineNumbersForeColor = syntaxEdit.ForeColor;
			}

			// Resets scrolling so page counting and painting start from the first line.
			syntaxEdit.Scrolling.WindowOriginX = 0;
			syntaxEdit.Scrolling.WindowOriginY = 0;
			if (updateToPage)
			{
				// Sets ToPage to the page count measured with the default page settings, at least
				// 1.
				PrinterSettings.ToPage = Math.Max(GetPagesCount(syntaxEdit), 1);
			}

			printing.OnInitialized();
		}
	}
}
