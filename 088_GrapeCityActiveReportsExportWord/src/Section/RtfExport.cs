/*
 * Turns a paginated section document into an RTF byte stream. The public Export overloads check
 * their arguments, restrict the document to the requested page range, and build one
 * RtfExportContext that every later step shares. CommonExport writes the RTF header once, then
 * handles each page in turn. For each page it sets the page size and margins, converts canvas
 * items into PageObjects, measures text, groups objects into vertical spans and then into lines,
 * and emits paragraphs with tab stops (or shape blocks when EnableShapes is on). Picture bytes are
 * not written into the text. Their byte offsets go into rtfContext.ImagePosList, and
 * UpdateStreamWithBytes later splices each picture into the ASCII output at its offset, shifted by
 * the colour-table insert offset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Linq;
using CanvasUtils = GrapeCity.ActiveReports.Export.Excel.Section.InternalC.CanvasUtils;
using ExportContext = GrapeCity.ActiveReports.Export.Excel.Section.InternalC.ExportContext;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Export.Word.Section.RtfInternal;
using GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel;
using GrapeCity_ActiveReports_Export_Word_AR = GrapeCity.ActiveReports.Export.Word.AR;

namespace GrapeCity.ActiveReports.Export.Word.Section
{
	/// <summary>
	/// Exports section documents to RTF.
	/// </summary>
	[LocalizedDescription("Description_RtfExport")]
	[ToolboxItem(false)]
	public sealed class RtfExport : System.ComponentModel.Component, IDocumentExport
	{
		#region public functions

		/// <summary>
		/// When true, text is emitted as positioned text-box shapes and lines, rectangles, ellipses
		/// and fills become drawing shapes. When false, placement relies on paragraph spacing and
		/// tab stops, and GeneratePageObjects adds no Line objects at all.
		/// </summary>
		private bool enableShapes = false;
		/// <summary>
		/// All PageObject rectangles are in twips. For example, an 8.5 in page width becomes 8.5 *
		/// 1440 = 12240 twips.
		/// </summary>
		private const float TWIPSPERINCH = 1440;
		/// <summary>
		/// Pixel density used to rasterize SVG and barcode output. For example, a 2 in wide SVG
		/// becomes ceil(2 * 96) = 192 pixels.
		/// </summary>
		private const float DefaultResolution = 96;
        private bool _pagination = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="RtfExport"/> class.
        /// </summary>
		public RtfExport()
		{
		}

		/// <summary>
		/// Export RtfDocument to a RtfFile.
		/// </summary>
		/// <param name="document">document to export</param>
		/// <param name="filePath">the path of the RtfFile </param>
		/// <param name="pageRange">page range of the document to export </param>
		public void Export(SectionDocument document, string filePath, string pageRange)
		{
			#region parameter validation
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if(filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}
			// A null path was rejected just above, so this only catches the empty string.
			if(string.Empty == filePath)
			{
				throw new ArgumentException(GrapeCity.ActiveReports.Export.Word.AR.RtfResources.ArgumentCannotBeEmpty, "filePath");
			}
			try
			{
				// A relative path is resolved against the process's current directory. Any
				// exception from GetFullPath is rewrapped below as an ArgumentException that names
				// filePath.
				if(!Path.IsPathRooted(filePath))
				{
					filePath = Path.GetFullPath(filePath);
				}
			}
			catch(Exception e)
			{
				throw new ArgumentException(GrapeCity_ActiveReports_Export_Word_AR.RtfResources.BadRelativePath, "filePath", e);
			}

			#endregion

			// FileMode.Create truncates an existing file or creates a new one, so a failed export
			// can leave a partial file behind.
			FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
			Export(document, fs, pageRange);
			// Closing the FileStream flushes the bytes that the stream overload wrote.
			fs.Close();
		}
        /// <summary>
        /// Export RtfDocument to a RtfFile.
        /// </summary>
        /// <param name="document">document to export</param>
        /// <param name="filePath">the path of the RtfFile </param>
        public void Export(SectionDocument document, string filePath)
		{
			// Passes an empty page range on to the overload that filters pages.
			Export(document, filePath, string.Empty);
		}

		/// <summary>
		/// Export RtfDocument to an output stream.
		/// </summary>
		/// <param name="document">document to export</param>
		/// <param name="outputStream">the output stream</param>
		public void Export(SectionDocument document, System.IO.Stream outputStream)
		{
			Export(document, outputStream, string.Empty);
		}

		/// <summary>
		/// Export RtfDocument to an output stream.
		/// </summary>
		/// <param name="document">document to export</param>
		/// <param name="outputStream">the output stream</param>
		/// <param name="pageRange">page range of the document to export </param>
		public void Export(SectionDocument document, System.IO.Stream outputStream, string pageRange)
		{
			#region parameter validation
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			if (outputStream == null)
			{
				throw new ArgumentNullException("outputStream");
			}
			#endregion

			// Only the pages selected by pageRange are walked from here on. The font table,
			// however, is still built from the whole document's Pages.Fonts (see CommonExport), so
			// the font indices in SelectFont items keep pointing at the same entries.
			var filteredDocument = GrapeCity.ActiveReports.Document.Section.Document.Filters.FilteredDocumentFactory.FilterByPageRange(
				GrapeCity.ActiveReports.Document.Section.Document.Filters.FilteredDocumentFactory.ConvertToFilteredDocument(document),
				pageRange);

			// Uses the document's own font resolver when one is set. Otherwise the global font
			// collection is used, read lazily through the lambda.
			CustomDocumentFontsFactory customFontsFactory =
				document.FontResolver != null
					? new CustomDocumentFontsFactory(document.FontResolver)
					: new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);

			// This single context carries the text layout service, fonts, the current font index,
			// table state and the image cache across all pages.
			var rtfContext = new RtfExportContext(document.TextLayoutService, customFontsFactory);
			var allcontent = CommonExport(filteredDocument, document.Pages.Fonts, rtfContext, document.FontResolver, document.CompatibilityMode);
			// The whole document body is built as one string before encoding. The image offsets
			// recorded during generation are ASCII byte counts of that same builder, so they index
			// straight into outputBytes.
			var szOut = allcontent.ToString();

			byte[] outputBytes = System.Text.Encoding.ASCII.GetBytes(szOut);

			// BuildImageInfo creates ImagePosList lazily the first time an image object is built,
			// so a non-null list means picture bytes must be spliced into the output.
			if (rtfContext.ImagePosList != null)
			{
				UpdateStreamWithBytes(outputBytes, outputStream, rtfContext);
				// The cache is emptied once its picture bytes are written, so the context does not
				// keep image data alive after the export.
				rtfContext.ImageCache.Clear();
			}
			else
			{
				outputStream.Write(outputBytes, 0, outputBytes.Length);
			}

			// The final closing brace of the RTF group is written last, after any spliced picture
			// data and the trailing body bytes.
			outputBytes = System.Text.Encoding.ASCII.GetBytes("}");
			outputStream.Write(outputBytes, 0, outputBytes.Length);
		}
        #endregion

        #region private functions

        /// <summary>
        /// Drives the per-page pipeline with one RtfHelper, whose buffer becomes the returned
        /// document text. Disposing the helper ends with the using block, after ToStringBuilder has
        /// produced the result.
        /// </summary>
        private StringBuilder CommonExport(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredDocument doc, GrapeCity.ActiveReports.Core.Document.FontsCollection fonts, RtfExportContext rtfContext, GrapeCity.ActiveReports.IFontResolver fontResolver, GrapeCity.ActiveReports.Document.CompatibilityModes compatibilityMode)
		{
			using (RtfHelper rtfGen = new RtfHelper())
			{
				// Copies the document's fonts into a new list so that evaluation pages can append
				// a font without changing the document's collection.
				List<GrapeCity.ActiveReports.Document.Drawing.Font> fontList = new List<GrapeCity.ActiveReports.Document.Drawing.Font>(fonts.Cast<GrapeCity.ActiveReports.Document.Drawing.Font>());
				FontNameResolver resolver = new FontNameResolver(fontResolver, compatibilityMode);

				int currentPageIndex = 0;
				foreach (GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page in doc.Pages)
				{
				    // Each evaluation page appends an Arial 8 pt font. AddEvaluationMessage later
				    // selects the last entry of rtfGen.FontList for its red message.
				    if (page.IsEval)
				    {
				        fontList.Add(new GrapeCity.ActiveReports.Document.Drawing.Font("Arial", 8f));
				    }

					// The header, including the font table built from fontList, is written only
					// once, just before the first page's content.
					if(currentPageIndex == 0)
					{
						rtfGen.GenHeader(fontList, resolver);
					}

					// Only the final page skips the page break in GenExport and the end-of-page
					// marker in GenerateRtf.
					bool lastPage = currentPageIndex == doc.PagesCount - 1;
					
					GenExport(page, lastPage, rtfGen, rtfContext, resolver);
					currentPageIndex = currentPageIndex + 1;
				}

				// With zero pages the loop never writes a header, so an empty font table header is
				// written here to keep the output a complete RTF document.
				if (doc.PagesCount == 0)
				{
					rtfGen.GenHeader(new GrapeCity.ActiveReports.Document.Drawing.Font[0], resolver);
				}

				rtfGen.EndDocument();
				// The colour table is inserted into the buffer ahead of content whose image
				// offsets were already recorded. UpdateStreamWithBytes therefore adds this offset
				// to every recorded position.
				rtfContext.ColorTableInsertOffSet = rtfGen.colorTableInsertOffSet;
				return rtfGen.ToStringBuilder();
			}
		}

		/// <summary>
		/// Page width and height are converted to twips for the section setup. For example, 8.5 x
		/// 11 in becomes 12240 x 15840.
		/// </summary>
		private void GenExport(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage currentPage, bool isLastPage, RtfHelper rtfGen, RtfExportContext rtfContext, GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver)
		{
			rtfGen.PageStart(currentPage.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape, (int)(currentPage.Width * TWIPSPERINCH), (int)(currentPage.Height * TWIPSPERINCH));
			#region export page list

			// Margins must be set, and rtfGen.Init run inside InitPageMargins, before any content
			// for the page is generated.
			InitPageMargins(rtfGen, currentPage);

			GenPage(isLastPage, currentPage, rtfGen, rtfContext, fontNameResolver);
			if (!isLastPage)
				rtfGen.PageBreak();
			#endregion
		}

		/// <summary>
		/// Runs the page pipeline in order: build objects, append the evaluation message, measure
		/// text, split into spans, join spans into lines, then emit RTF. Measuring runs after the
		/// evaluation object is added, so that object gets a width too.
		/// </summary>
		internal void GenPage(bool isLastPage, 
		    GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, 
		    RtfHelper rtfGen, 
		    RtfExportContext rtfContext, 
		    GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver)
		{
			ICollection<PageObject> pageList = GeneratePageObjects(page, rtfGen, rtfContext, fontNameResolver);

		    if (page.IsEval)
		    {
                AddEvaluationMessage(page, rtfGen, pageList, rtfContext, fontNameResolver);
		    }

			BuildTextWidths(pageList, rtfContext);
			// GenerateSpans sorts its argument in place, so a copy is passed rather than the
			// collection GeneratePageObjects returned.
			List<List<PageObject>> spanList = GenerateSpans(new List<PageObject>(pageList));
			List<ObjLine> lineList = GenerateLines(spanList);
			GenerateRtf(isLastPage, rtfGen, lineList, rtfContext);
		}

		/// <summary>
		/// Measures each text object as one unwrapped line of unlimited width and stores the width
		/// in twips. For example, a measured width of 1.25 in gives 1800 twips. Objects whose
		/// itemPtr is not a string get width 0.
		/// </summary>
		private static void BuildTextWidths(IEnumerable<PageObject> pageObjects, RtfExportContext rtfContext)
		{
			foreach(PageObject pObject in pageObjects)
			{
				if(pObject.type == PageObjectEnum.Text)
				{
					var obj = pObject.itemPtr as string;
				    if (obj == null)
				    {
				        pObject.m_textwidthtwips = 0;
				        continue;
				    }
						
					SizeF textExtent = rtfContext.TextLayout.Layout(obj, pObject.font, float.MaxValue,
                        new Core.Document.TextLayoutParams()
					    {
					        WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap, 
					        MultiLine = true 
					    }).Size;
                    pObject.m_textwidthtwips = InchesToTwips(textExtent.Width);
				}
			}
		}

		/// <summary>
		/// Returns a Rectangle whose Width and Height fields actually hold the right and bottom
		/// edges, not a size. For example, X=1, Y=1, W=2, H=0.5 in gives (1440, 1440, 4320, 2160).
		/// StartGenLineRTF relies on this form when it reads r1.Width and r1.Height as right and
		/// bottom.
		/// </summary>
		static Rectangle RectangleFromInchesToTwips(RectangleF origRectangle)
		{
			return new Rectangle((int)(origRectangle.X * TWIPSPERINCH), 
                (int)(origRectangle.Y * TWIPSPERINCH),
				(int)((origRectangle.X + origRectangle.Width) * TWIPSPERINCH),
                (int)((origRectangle.Y + origRectangle.Height) * TWIPSPERINCH));
		}

		/// <summary>
		/// Moves the bounds so they are relative to the top-left margin, which is the content
		/// origin in RTF. For example, X=1.25 in with a 1 in left margin gives 0.25 in = 360 twips.
		/// RectangleF is a struct, so the caller's value is not changed.
		/// </summary>
		static Rectangle GetAdjectedRectangle(RectangleF origRectangle, GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page)
		{
			origRectangle.X -= page.Margins.Left;
			origRectangle.Y -= page.Margins.Top;

			return InchesBoundsToTwipsBounds(origRectangle);
		}

		/// <summary>
		/// Walks the page's canvas items in stream order. State items change outputContext, and
		/// each drawing item becomes a PageObject that captures the colour, font and alignment in
		/// effect at that moment, so the order of canvas items decides styling. The barcode filter
		/// sees every item through UpdateContext before it is dispatched.
		/// </summary>
		private ICollection<PageObject> GeneratePageObjects(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, RtfHelper rtfGen, RtfExportContext rtfContext, GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver)
		{
            var outputContext = new ExportContext(page, fontNameResolver);

            var barcodeHandler = new GrapeCity.ActiveReports.Document.Section.Document.Filters.BarcodeReplaceFilter(page, rtfContext.Fonts);

            IEnumerator<GrapeCity.ActiveReports.Document.Section.CanvasItem> pageItemsEnumerator = page.CanvasItems.GetEnumerator();
            List<PageObject> pageList = new List<PageObject>(page.CanvasItems.Count);

		    // Per-page state is reset here so that fonts, fill areas and colours from the previous
		    // page do not carry over.
		    rtfContext.CurrentFontIndex = 0;
            rtfContext.FillRect = RectangleF.Empty;
		    
		    outputContext.ForeColor = Color.Black;
            outputContext.BackColor = Color.Transparent;
            // Holds the item handled on the previous loop pass. The Border case uses it to attach
            // a border only right after a DrawText2.
            GrapeCity.ActiveReports.Document.Section.CanvasItem previousItem = null;
			while (pageItemsEnumerator.MoveNext())
			{
				GrapeCity.ActiveReports.Document.Section.CanvasItem canvasItem = pageItemsEnumerator.Current;
		        barcodeHandler.UpdateContext(canvasItem);
				switch (canvasItem.Type)
				{
                    // state-setting canvas items
					case GrapeCity.ActiveReports.Document.Section.CanvasType.ForeColor:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.BackColor:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.PenStyle:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.PenWidth:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.TextAngle:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.BackStyleTransparent:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.BackStyleOpaque:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.SelectFont:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignLeft:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignRight:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignCenter:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignTop:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignMiddle:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignBottom:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.IntersectClip:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.PushClipRect:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.PopClipRect:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.ResetContext:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignJustify:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.JustifyDistribute:
				        case GrapeCity.ActiveReports.Document.Section.CanvasType.JustifyDistributeAllLines:
				            // All of these only change drawing state. ProcessContextItem applies
				            // them, and no PageObject is created for them.
				            ProcessContextItem(outputContext, canvasItem, rtfContext);
					    break;
					case GrapeCity.ActiveReports.Document.Section.CanvasType.FillRect:
						GrapeCity.ActiveReports.Document.Section.FillRect fillRect = canvasItem as GrapeCity.ActiveReports.Document.Section.FillRect;
						RectangleF fillRectBounds = fillRect.Bounds;

						if (fillRect != null)
                        {
                            // Remembers the last filled area. DrawText2 text that overlaps it
                            // keeps the current background colour, while text outside it gets no
                            // background.
                            rtfContext.FillRect = fillRectBounds;
						}

						// A fill shape is emitted only in shape mode, with a visible background
						// and an opaque back style.
						if (this.enableShapes 
						    && outputContext.BackColor != Color.Transparent 
						    && !outputContext.BackStyleTransparent)
						{
							// With an active clip, ClipShapeBounds may shrink fillRectBounds
							// through ref, and its result decides whether the rectangle is kept.
							if(!outputContext.IsClipActive ||
							   CanvasUtils.ClipShapeBounds(ref fillRectBounds, outputContext.ClipRect))
							{
								PageObject pObject = new PageObject(PageObjectEnum.Line);
								pObject.shapeType = (int)ShapeType.Rectangle;
								pObject.backColor = outputContext.BackColor;

								// r1 holds the absolute bounds in right/bottom form, for the shape
								// frame. r holds margin-relative bounds, used for line grouping.
								pObject.r1 = RectangleFromInchesToTwips(fillRectBounds);
								pObject.r = GetAdjectedRectangle(fillRectBounds, page);
							
								pageList.Add(pObject);
                                // Once the fill is drawn as its own shape, the remembered fill
                                // area is cleared so overlapping text does not paint the same
                                // background again.
                                rtfContext.FillRect = RectangleF.Empty;
                            }
						}
						break;

					case GrapeCity.ActiveReports.Document.Section.CanvasType.WrapMode:
						GrapeCity.ActiveReports.Document.Section.WrapModeItem wrap = canvasItem as GrapeCity.ActiveReports.Document.Section.WrapModeItem;
                        // Wrap mode and kinsoku apply to the TrimTextLines calls for later
                        // DrawText2 and link text.
                        outputContext.WrapMode = wrap.Mode;
                        outputContext.EnableKinsoku = wrap.Kinsoku;
						break;

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.SVG:
				        // SVG content is rasterized to PNG and handled as an ordinary image
				        // object.
				        ProcessSvgItem(page, outputContext, pageList, (GrapeCity.ActiveReports.Document.Section.SVG) canvasItem, rtfContext);
				            break;

					case GrapeCity.ActiveReports.Document.Section.CanvasType.JPEG:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.PING:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.GIF:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.EnhMeta:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.JPEGLink:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.PINGLink:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.GIFLink:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.EnhMetaLink:
				        // Handles both embedded and linked images. The image is clipped, if
				        // needed, and then registered in the image cache.
				        ProcessImageItem(page, outputContext, pageList, canvasItem, rtfContext);
					    break;

				    // Plain DrawText is not split into lines. The whole string becomes one text
				    // object with the item's bounds, and it is dropped only when it lies fully
				    // outside the active clip.
				    case GrapeCity.ActiveReports.Document.Section.CanvasType.DrawText:
					{
						GrapeCity.ActiveReports.Document.Section.DrawText drawText = canvasItem as GrapeCity.ActiveReports.Document.Section.DrawText;
						if(outputContext.IsClipActive)
						{
							if (CanvasUtils.OutsideRect(outputContext.ClipRect,
                                drawText.Bounds.X, drawText.Bounds.Y, 
                                drawText.Bounds.Width, drawText.Bounds.Height))
							{
								break;
							}
						}
                        PageObject pObject = new PageObject(PageObjectEnum.Text);
						pObject.fontIndex = rtfContext.CurrentFontIndex;
						pObject.foreColor = outputContext.ForeColor;
                        pObject.backColor = outputContext.BackColor;
						pObject.alignment = outputContext.TextAlignment;
						pObject.justify = outputContext.TextJustify;
						pObject.rtl = outputContext.RightToLeft;
						pObject.font = outputContext.Font;
						pObject.r = GetAdjectedRectangle(drawText.Bounds, page);
						pObject.m_hyperlink = string.Empty;
						pObject.itemPtr = drawText.Text ?? string.Empty;
												
						pageList.Add(pObject);
						break;
						}
					// These four item types share one layout path. Bounds and text come from
					// whichever cast succeeds first, in the order DrawText2, link, checkbox, text
					// field. Only the link type supplies a hyperlink.
					case GrapeCity.ActiveReports.Document.Section.CanvasType.DrawText2:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.DrawTextLink:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.InputFieldCheckBox:
					case GrapeCity.ActiveReports.Document.Section.CanvasType.InputFieldText:
						{
							string hyperlink = string.Empty;
							RectangleF bounds = RectangleF.Empty;
							string realText = string.Empty;
							var drawText2 = canvasItem as GrapeCity.ActiveReports.Document.Section.DrawText2;
                            if (drawText2 != null)
                            {
							    bounds = drawText2.Bounds;
							    realText = drawText2.Text;
							}
							var drawTextLink = canvasItem as GrapeCity.ActiveReports.Document.Section.DrawTextLink;
							if (drawText2 == null && drawTextLink != null)
							{
							    bounds = drawTextLink.Bounds;
                                hyperlink = drawTextLink.Link;
							    realText = drawTextLink.Text;
							}
							
							var checkbox = canvasItem as GrapeCity.ActiveReports.Document.Section.InputFieldCheckBoxItem;
							if (drawText2 == null && drawTextLink == null && checkbox != null)
							{
							    bounds = checkbox.Bounds;
                                // A checked checkbox is shown as a check mark glyph. An unchecked
                                // one has empty text, so TrimTextLines has nothing to lay out for
                                // it.
                                realText = checkbox.Checked ? "✔" : string.Empty;
							}

							var textfield = canvasItem as GrapeCity.ActiveReports.Document.Section.InputFieldTextItem;
							if (drawText2 == null && drawTextLink == null && checkbox == null && textfield != null)
							{
							    bounds = textfield.Bounds;
                                realText = textfield.Text;
							}
                            Color backColor = outputContext.BackColor;

                            // The background is kept only when a fill area was recorded and it
                            // intersects the text bounds. Otherwise Color.Empty means no fill, and
                            // StartGenShapeRTF then turns fFilled off.
                            if (rtfContext.FillRect.IsEmpty || RectangleF.Intersect(rtfContext.FillRect, bounds).IsEmpty)
                            {
                                backColor = Color.Empty;
                            }

                            RectangleF clipRectangle = bounds;
							if(outputContext.IsClipActive)
							{
                                if (CanvasUtils.OutsideRect(outputContext.ClipRect, 
									bounds.X, bounds.Y, 
									bounds.Width, bounds.Height))
								{
									break;
								}

                                // With a clip active, only the visible part of the bounds is laid
                                // out and positioned.
                                clipRectangle = RectangleF.Intersect(bounds, outputContext.ClipRect);
							}

						    // Splits the text into the lines that fit the scaled width and the
						    // height. ClipStart and ClipHeight limit the result to the visible
						    // band. For example, bounds at Y=2 in with a clip starting at 2.5 in
						    // give ClipStart 0.5.
						    Core.Document.TextLayoutResult layoutResult = rtfContext.TextLayout.TrimTextLines(
								realText, outputContext.Font, 
								bounds.Width / outputContext.ScaleX, bounds.Height,
                                new Core.Document.TextLayoutParams()
						        {
							        Padding = new PaddingEx(outputContext.Padding.Left, outputContext.Padding.Top, outputContext.Padding.Right, outputContext.Padding.Bottom),
							        TextAngle = (float)outputContext.TextAngle,
							        WrapMode = outputContext.WrapMode,
							        EnableKinsoku = outputContext.EnableKinsoku,
							        HorizontalAlignment = outputContext.TextAlignment,
							        VerticalAlignment = outputContext.VerticalTextAlignment,
							        TextJustify = outputContext.TextJustify,
							        IsRtl = outputContext.RightToLeft,
							        CharacterSpacing = outputContext.CharacterSpacing,
							        LineSpacing = outputContext.LineSpacing,
							        IsVertical = outputContext.VerticalText,
							        MultiLine = true,
                                    ClipStart = Math.Abs(clipRectangle.Y - bounds.Y),
							        ClipHeight = clipRectangle.Height
						        });

						    // If layout returns no lines, nothing is added for this item.
						    var layoutList = layoutResult.Strings ?? new string[] {};
							if(layoutList.Length > 0)
							{
								// Uses the average line height, which is the total laid-out height
								// divided by the line count. For example, 0.5 in over 3 lines is
								// about 0.1667 in, which truncates to 240 twips.
								int lineHeightInTwips = InchesToTwips(layoutResult.Size.Height / layoutList.Length);
								Rectangle bClipRect = InchesBoundsToTwipsBounds(clipRectangle);
								if (this.enableShapes)
								{
									// In shape mode the text-box frame is enlarged by 20 twips in
									// each direction beyond the clipped bounds.
									bClipRect.Height = bClipRect.Height + 20;
                                    bClipRect.Width += 20;
                                }
								Rectangle adjBounds = GetAdjectedRectangle(clipRectangle, page);
								int textTop;
						        // Sets the top of the first line inside the clipped bounds. For
						        // example, top 720, height 1440 and 3 lines of 240: Middle gives
						        // 720 + (1440 - 720) / 2 = 1080, and Bottom gives 720 + 720 =
						        // 1440. Unknown values fall back to Middle.
						        switch (outputContext.VerticalTextAlignment)
						        {
						            case GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top:
						                textTop = adjBounds.Top;
						                break;
						            case GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle:
						                textTop = adjBounds.Top + ((adjBounds.Height - (lineHeightInTwips * layoutList.Length)) / 2);
						                break;
						            case GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Bottom:
						                textTop = adjBounds.Top + (adjBounds.Height - (lineHeightInTwips * layoutList.Length));
						                break;
						            default:
						                textTop = adjBounds.Top + ((adjBounds.Height - (lineHeightInTwips * layoutList.Length)) / 2);
						                break;
						        }
							
						        // A single laid-out line becomes exactly one text object, in both
						        // modes.
						        if(layoutList.Length == 1)
						        {
						            PageObject pObject = new PageObject(PageObjectEnum.Text);
						            pObject.r = adjBounds;
						            pObject.r.Y = textTop;
						            pObject.r.Height = lineHeightInTwips;
						            pObject.fontIndex = rtfContext.CurrentFontIndex;
						            pObject.font = outputContext.Font;
						            pObject.foreColor = outputContext.ForeColor;
						            pObject.backColor = backColor;
						            pObject.alignment = outputContext.TextAlignment;
						            pObject.justify = outputContext.TextJustify;
						            pObject.rtl = outputContext.RightToLeft;
						            pObject.itemPtr = layoutList[0];
						            pObject.itemLen = layoutList[0].Length;
						            pObject.m_hyperlink = hyperlink;
						            pObject.charSpacing = outputContext.CharacterSpacing;
						            pObject.lineSpacing = outputContext.LineSpacing;
						            pObject.r1 = bClipRect;

						            pageList.Add(pObject);
						        }
						        else
						        {
						            int remainingLines = layoutList.Length;
						            int customTextTop = textTop;
						            int customTop = bClipRect.Top;
						            // In shape mode, all lines go into one text-box object. They
						            // are joined with newlines, or the unsplit original text is
						            // used for justified alignment so that the text box can
						            // re-wrap it itself.
						            if (this.enableShapes)
						            {
						                PageObject pObject = new PageObject(PageObjectEnum.Text);
						                pObject.r = adjBounds;
						                pObject.r.Y = customTextTop;
						                pObject.r.Height = lineHeightInTwips;
						                pObject.fontIndex = rtfContext.CurrentFontIndex;
						                pObject.font = outputContext.Font;
						                pObject.foreColor = outputContext.ForeColor;
						                pObject.backColor = backColor;
						                pObject.alignment = outputContext.TextAlignment;
						                pObject.justify = outputContext.TextJustify;
						                pObject.rtl = outputContext.RightToLeft;
						                string lstr = (outputContext.TextAlignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify) ? realText : string.Join("\n", layoutList);
						                pObject.itemPtr = lstr;
						                pObject.itemLen = lstr.Length;
						                pObject.m_hyperlink = hyperlink;
						                pObject.r1 = bClipRect;
						                pObject.charSpacing = outputContext.CharacterSpacing;
						                pObject.lineSpacing = outputContext.LineSpacing;
						                pageList.Add(pObject);
						            }
						            else
						            {
						                // Without shapes, each laid-out line becomes its own
						                // object, stacked downward by lineHeightInTwips.
						                // GenerateLines can then place each one in its own
						                // paragraph.
						                for (int i = 0; i < remainingLines; ++i)
						                {
						                    PageObject pObject = new PageObject(PageObjectEnum.Text);
						                    pObject.r = adjBounds;
						                    pObject.r.Y = customTextTop;
						                    pObject.r.Height = lineHeightInTwips;
						                    pObject.fontIndex = rtfContext.CurrentFontIndex;
						                    pObject.font = outputContext.Font;
						                    pObject.foreColor = outputContext.ForeColor;
						                    pObject.backColor = outputContext.BackColor;
						                    pObject.alignment = outputContext.TextAlignment;
						                    pObject.justify = outputContext.TextJustify;
						                    pObject.rtl = outputContext.RightToLeft;
						                    pObject.itemPtr = layoutList[i];
						                    pObject.itemLen = layoutList[i].Length;
						                    pObject.m_hyperlink = hyperlink;
						                    pObject.charSpacing = outputContext.CharacterSpacing;
						                    pObject.lineSpacing = outputContext.LineSpacing;
						                    pageList.Add(pObject);
						                    

						                    customTextTop += lineHeightInTwips;
						                    customTop += lineHeightInTwips;
						               }
						            }
						        }
						    }
						    break;
						}

					case GrapeCity.ActiveReports.Document.Section.CanvasType.LineItem:
						// Lines are emitted only in shape mode. Otherwise the item only updates
						// previousItem.
						if (this.enableShapes)
						    {
							    GrapeCity.ActiveReports.Document.Section.LineItem lineItem = canvasItem as GrapeCity.ActiveReports.Document.Section.LineItem;
							    GrapeCity.ActiveReports.Document.Section.LineItem lineItemEx = lineItem;
							    if(outputContext.IsClipActive)
							    {
								    // When ClipLine returns true the line is dropped. Otherwise
								    // lineItemEx holds the clipped line, and lineItem is replaced
								    // by it.
								    if(CanvasUtils.ClipLine(outputContext.ClipRect, out lineItemEx, lineItem))
								    {
									    break;
								    }
								    lineItem = lineItemEx;
							    }

							    if (lineItem != null)
							    {
								    PageObject pObject = new PageObject(PageObjectEnum.Line);
								    pObject.shapeType = (int)ShapeType.CrossLine;
								    pObject.foreColor = outputContext.ForeColor;

								    // The pen style enum value minus one is stored as lineStyle,
								    // and StartGenLineRTF emits it as the shape's lineDashing.
								    pObject.lineStyle = ((int)outputContext.PenStyle) - 1;

								    pObject.lineWeight = outputContext.PenThickness;

								    // Both rectangles store endpoints as (X1, Y1, X2, Y2) in the
								    // X, Y, Width and Height fields, converted to absolute twips,
								    // not as position and size.
								    pObject.r1 = new Rectangle((int)(lineItem.X1 * TWIPSPERINCH),
															    (int)(lineItem.Y1 * TWIPSPERINCH),
															    (int)(lineItem.X2 * TWIPSPERINCH),
															    (int)(lineItem.Y2 * TWIPSPERINCH));
								
								    pObject.r = new Rectangle((int)(lineItemEx.X1 * TWIPSPERINCH),
								                              (int)(lineItemEx.Y1 * TWIPSPERINCH),
								                              (int)(lineItemEx.X2 * TWIPSPERINCH),
								                              (int)(lineItemEx.Y2 * TWIPSPERINCH));
								
								    pageList.Add(pObject);
							    }
						    }
					    break;

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.Rect:
					    if (this.enableShapes)
					    {
						    GrapeCity.ActiveReports.Document.Section.Rect rectItem = canvasItem as GrapeCity.ActiveReports.Document.Section.Rect;
						    // The bounds are read separately so that ClipShapeBounds can trim this
						    // copy, while r1 keeps the unclipped rectangle.
						    RectangleF rectItemEx = (canvasItem as GrapeCity.ActiveReports.Document.Section.Rect).Bounds;
						    if(!outputContext.IsClipActive ||
							    CanvasUtils.ClipShapeBounds(ref rectItemEx, outputContext.ClipRect))
						    {
							    PageObject pObject = new PageObject(PageObjectEnum.Line);
							    pObject.shapeType = (int)ShapeType.Rectangle;
							    pObject.foreColor = outputContext.ForeColor;
							    pObject.backColor = outputContext.BackColor;
							    pObject.lineStyle = ((int)outputContext.PenStyle) - 1;
							    pObject.lineWeight = outputContext.PenThickness;

							    pObject.r1 = RectangleFromInchesToTwips(rectItem.Bounds);

							    pObject.r = GetAdjectedRectangle(rectItemEx, page);
							    
							    pageList.Add(pObject);
						    }
					    }
					    break;

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.Ellipse:
					    if (this.enableShapes)
					    {
						    GrapeCity.ActiveReports.Document.Section.Ellipse ellipseItem = canvasItem as GrapeCity.ActiveReports.Document.Section.Ellipse;
						    RectangleF ellipseBounds = (canvasItem as GrapeCity.ActiveReports.Document.Section.Ellipse).Bounds;
						    if(!outputContext.IsClipActive ||
							    CanvasUtils.ClipShapeBounds(ref ellipseBounds, outputContext.ClipRect))
						    {
							    PageObject pObject = new PageObject(PageObjectEnum.Line);
							    pObject.shapeType = (int)ShapeType.Ellisp;
							    pObject.foreColor = outputContext.ForeColor;
							    pObject.backColor = outputContext.BackColor;
							    pObject.lineStyle = ((int)outputContext.PenStyle) - 1;
							    pObject.lineWeight = outputContext.PenThickness;

							    pObject.r1 = RectangleFromInchesToTwips(ellipseItem.Bounds);

							    // Unlike the other shapes, the ellipse's r is converted without
							    // subtracting the page margins.
							    pObject.r = InchesBoundsToTwipsBounds(ellipseBounds);
							    pageList.Add(pObject);
						    }
					    }
					    break;

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.RoundRectEx:
						if (this.enableShapes)
						{
							GrapeCity.ActiveReports.Document.Section.RoundRectEx roundRectItem = canvasItem as GrapeCity.ActiveReports.Document.Section.RoundRectEx;
							RectangleF roundRectBounds = (canvasItem as GrapeCity.ActiveReports.Document.Section.RoundRectEx).Bounds;
							if(!outputContext.IsClipActive ||
								CanvasUtils.ClipShapeBounds(ref roundRectBounds, outputContext.ClipRect))
							{
								PageObject pObject = new PageObject(PageObjectEnum.Line);
								pObject.shapeType = (int)ShapeType.RoundRect;
								pObject.foreColor = outputContext.ForeColor;
								pObject.backColor = outputContext.BackColor;
								pObject.lineStyle = ((int)outputContext.PenStyle) - 1;
								pObject.lineWeight = outputContext.PenThickness;

								pObject.r1 = RectangleFromInchesToTwips(roundRectItem.Bounds);

								pObject.r = GetAdjectedRectangle(roundRectBounds, page);
								pageList.Add(pObject);
							}
						}
						break;
				    case GrapeCity.ActiveReports.Document.Section.CanvasType.RoundRect:
                        if (this.enableShapes)
                        {
                            GrapeCity.ActiveReports.Document.Section.RoundRect roundRectItem = canvasItem as GrapeCity.ActiveReports.Document.Section.RoundRect;
                            GrapeCity.ActiveReports.Document.Section.RoundRect roundRectItem2 = canvasItem as GrapeCity.ActiveReports.Document.Section.RoundRect;
                            RectangleF roundRectBounds = roundRectItem2.Bounds;
                            if (!outputContext.IsClipActive ||
                                CanvasUtils.ClipShapeBounds(ref roundRectBounds, outputContext.ClipRect))
                            {
                                PageObject pObject = new PageObject(PageObjectEnum.Line);
                                // A RoundRect with neither radius greater than zero is emitted as
                                // a plain rectangle.
                                pObject.shapeType = (roundRectItem2.R1 > 0 || roundRectItem2.R2 > 0) ? (int)ShapeType.RoundRect : (int)ShapeType.Rectangle;
                                pObject.foreColor = outputContext.ForeColor;
                                pObject.backColor = outputContext.BackColor;
                                pObject.lineStyle = ((int)outputContext.PenStyle) - 1;
                                pObject.lineWeight = outputContext.PenThickness;

                                pObject.r1 = RectangleFromInchesToTwips(roundRectItem.Bounds);

                                pObject.r = GetAdjectedRectangle(roundRectBounds, page);
                                pageList.Add(pObject);
                            }
                        }
                        break;

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.Border:
					    {
						    var item = canvasItem as GrapeCity.ActiveReports.Document.Section.BorderItem;

						    // Borders are applied only outside tables, and only when the previous
						    // canvas item was DrawText2. The border goes onto the most recently
						    // added object, where StartGenShapeRTF widens the frame for it, and it
						    // is also kept in outputContext.
						    if (!rtfContext.IsInTable && previousItem is GrapeCity.ActiveReports.Document.Section.DrawText2)
						    {
						        if (pageList != null && pageList.Count >= 1)
						        {
						            pageList[pageList.Count - 1].border = item.InternalBorder;
						        }

						        outputContext.Border = item.InternalBorder;
						    }
						    break;
					    }

				    case GrapeCity.ActiveReports.Document.Section.CanvasType.Table:
						{

							// While the table renders, PageCellFontOffSet holds the font count at
							// that point. GenerateRtf adds it to each text object's font index
							// whenever it outputs a font.
							rtfContext.PageCellFontOffSet = rtfGen.FontList.Count;
							rtfContext.IsInTable = true;
							PageObject pObject = new PageObject(PageObjectEnum.Table);
							RectangleF tableItemBounds = (canvasItem as GrapeCity.ActiveReports.Document.Section.Table).Bounds;

							pObject.r.X = (int)((tableItemBounds.X) * RtfExport.TWIPSPERINCH);			
							pObject.r.Height = (int)(tableItemBounds.Height * RtfExport.TWIPSPERINCH);
							pObject.r.Y = (int)((tableItemBounds.Y) * RtfExport.TWIPSPERINCH);
							pObject.r.Width = (int)(tableItemBounds.Width * RtfExport.TWIPSPERINCH);
							// The table writes its RTF straight into rtfGen through
							// RtfTableHelper. The table object built above is not added to
							// pageList, so the table takes no part in span and line grouping for
							// this page.
							RtfTableHelper table = new RtfTableHelper(canvasItem as GrapeCity.ActiveReports.Document.Section.Table, page, this, rtfGen, PointF.Empty);
							table.Render(rtfContext, fontNameResolver);
							// Table mode and the font offset are reset right after Render so that
							// later items on the page behave normally.
							rtfContext.IsInTable = false;
							rtfContext.PageCellFontOffSet = 0;
						}
						break;
					case GrapeCity.ActiveReports.Document.Section.CanvasType.SectionInfo:
						{
						    GrapeCity.ActiveReports.Document.Section.SectionInfo info = canvasItem as GrapeCity.ActiveReports.Document.Section.SectionInfo;
							if (info != null)
							{
						        outputContext.SectionType = info.SectionType;
							}
							break;
						}
					case GrapeCity.ActiveReports.Document.Section.CanvasType.SectionInfoEnd:
						// Leaving a section resets its type to the enum default and clears its
						// name.
						outputContext.SectionType = default(GrapeCity.ActiveReports.Document.Section.SectionType);
						outputContext.SectionName = null;
						break;
					case GrapeCity.ActiveReports.Document.Section.CanvasType.ControlInfo:
						{
						    GrapeCity.ActiveReports.Document.Section.ControlInfo info = canvasItem as GrapeCity.ActiveReports.Document.Section.ControlInfo;
							if (info != null)
							{
								RectangleF bounds = info.Bounds;
								// The barcode filter receives the live enumerator, so it may
								// consume the following canvas items itself. The state items among
								// them are still routed through ProcessContextItem, and the filter
								// may return a rasterized image.
								MemoryStream data = barcodeHandler.FilterCanvasItems(
									pageItemsEnumerator, DefaultResolution, ci => ProcessContextItem(outputContext, ci, rtfContext));

							    if (data != null)
							    {
							        // The image's pixel size comes from the control bounds at 96
							        // DPI. For example, 1.5 x 0.5 in gives 144 x 48 pixels.
							        Size size = new Size((int)(bounds.Width * DefaultResolution), (int)(bounds.Height * DefaultResolution));
							        pageList.Add(GetImagePageObject(page, info.Bounds, data, size, rtfContext));
							    }
							    else
							    {
							        // With no replacement image, only the control type and name
							        // are recorded, and the control's own drawing items are
							        // processed normally.
							        outputContext.ControlType = info.ControlType;
							        outputContext.ControlName = info.Name;
							    }
							}
							break;
						}
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.ControlInfoEnd:
				        outputContext.ControlType = GrapeCity.ActiveReports.Document.Section.ControlType.None;
					    outputContext.ControlName = null;
					    outputContext.RightToLeft = false;
                        // Ending a control also clears RTL and the remembered fill area, so
                        // neither leaks into the next control's text.
                        rtfContext.FillRect = RectangleF.Empty;
					    break;
					case GrapeCity.ActiveReports.Document.Section.CanvasType.RightToLeft:
						{
							GrapeCity.ActiveReports.Document.Section.RTL rtl = canvasItem as GrapeCity.ActiveReports.Document.Section.RTL;
							if (rtl != null)
							{
								outputContext.RightToLeft = true;
							}

							break;
						}
					case GrapeCity.ActiveReports.Document.Section.CanvasType.LeftToRight:
						{
							GrapeCity.ActiveReports.Document.Section.RTL rtl = canvasItem as GrapeCity.ActiveReports.Document.Section.RTL;
							if (rtl != null)
							{
								outputContext.RightToLeft = false;
							}
							break;
						}
					case GrapeCity.ActiveReports.Document.Section.CanvasType.SetCharacterSpacing:
						{
						    GrapeCity.ActiveReports.Document.Section.SetCharacterSpacing info = canvasItem as GrapeCity.ActiveReports.Document.Section.SetCharacterSpacing;
							outputContext.CharacterSpacing = info.CharacterSpacing;
							break;
						}
					case GrapeCity.ActiveReports.Document.Section.CanvasType.SetLineSpacing:
						{
						    GrapeCity.ActiveReports.Document.Section.SetLineSpacing info = canvasItem as GrapeCity.ActiveReports.Document.Section.SetLineSpacing;
							outputContext.LineSpacing = info.LineSpacing;
							break;
						}
				}
				// Runs for every item, including ones skipped by an early break inside a case,
				// because those breaks only leave the switch.
				previousItem = canvasItem;
			}
			return pageList;
		}

		/// <summary>
		/// Lays out the page's evaluation message with a fresh default ExportContext, in red, using
		/// the last font in rtfGen.FontList. It always adds a single text object holding the whole
		/// text, with its height set to one average line.
		/// </summary>
		private static void AddEvaluationMessage(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, RtfHelper rtfGen, ICollection<PageObject> pageList, RtfExportContext rtfContext, GrapeCity.ActiveReports.Drawing.IFontNameResolver fontNameResolver)
		{
			var context = new ExportContext(page, fontNameResolver);
            
            string realText = null;
			// Every part is prefixed with a space, so the joined text starts with a space. For
			// example, parts "A" and "B" give " A B".
			foreach (string s in page.EvaluationMessage)
			{
				realText += " " + s;
			}

			RectangleF bounds = page.EvaluationBounds;

            var layoutResult = rtfContext.TextLayout.TrimTextLines(
				realText,
				context.Font, 
				bounds.Width / context.ScaleX, bounds.Height,
                new Core.Document.TextLayoutParams()
				{
					Padding = new PaddingEx(context.Padding.Left, context.Padding.Top, context.Padding.Right, context.Padding.Bottom), 
					TextAngle = (float)context.TextAngle, 
					WrapMode = context.WrapMode,
					EnableKinsoku = context.EnableKinsoku,
					HorizontalAlignment = context.TextAlignment,
					VerticalAlignment = context.VerticalTextAlignment,
					TextJustify = context.TextJustify,
					IsRtl = context.RightToLeft,
					CharacterSpacing = context.CharacterSpacing,
					LineSpacing = context.LineSpacing,
					IsVertical = context.VerticalText,
					MultiLine = true
				}
				);

			var layoutList = layoutResult.Strings ?? new string[] {};
		    // If the layout produces no lines, no object is added.
		    if (layoutList.Length == 0)
		    {
		        return;
		    }
			int lineHeightInTwips = InchesToTwips(layoutResult.Size.Height / layoutList.Length);

			Rectangle origBounds = InchesBoundsToTwipsBounds(bounds);
			Rectangle adjBounds = GetAdjectedRectangle(bounds, page);
			int textTop = adjBounds.Top;
			int textOrigTop = origBounds.Top;

			PageObject pObject = new PageObject(PageObjectEnum.Text);
			pObject.r = adjBounds;
			pObject.r.Y = textTop;
			pObject.r.Height = lineHeightInTwips;
			// Selects the last font-table entry, which lines up with the font appended for
			// evaluation pages in CommonExport.
			pObject.fontIndex = (short)(rtfGen.FontList.Count - 1);
			context.SelectFont(pObject.fontIndex);
			context.ResolveCurrentFontFamilyName();
			pObject.font = context.Font;
			pObject.foreColor = Color.Red;
			pObject.itemPtr = realText;
			pObject.itemLen = realText.Length;
            // r1 keeps the unadjusted page bounds in twips, while r is margin-relative.
            pObject.r1 = origBounds;
            pObject.r1.Y = textOrigTop;
            pObject.r1.Height = origBounds.Height;
			pageList.Add(pObject);
		}

		/// <summary>
		/// Test if two colors are equal
		/// </summary>
		private sealed class ColorTools
		{
			/// <summary>
			/// Compares only the ARGB components. Color's own equality also compares name and
			/// state, so a named Color.Black and FromArgb(255, 0, 0, 0) differ under == but match
			/// here. Color.Empty equals any colour whose four components are all zero.
			/// </summary>
			public static bool ColorsAreEqual(Color a, Color b)
			{
				if(a.A == b.A
					&& a.R == b.R
					&& a.G == b.G
					&& a.B == b.B)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Turns each span into lines. Sorting by bottom descending leaves the object with the
		/// smallest bottom at the end, and that object starts a new line. In shape mode, every
		/// object becomes its own line.
		/// </summary>
		private List<ObjLine> GenerateLines(List<List<PageObject>> spanList)
		{
			ObjLine line = null;
			List<ObjLine> lineList = new List<ObjLine>();
			
			foreach(List<PageObject> span in spanList)
			{
				span.Sort(PageObject.SortPageObjectsByBottomDescending.Singleton);
				while(true)
				{
					int index = span.Count - 1;

					if(index < 0)
					{
						break;
					}

					line = new ObjLine();
					lineList.Add(line);
					line.objects.Add(span[index]);
					span.RemoveAt(index);
					--index;
					if(!this.enableShapes)
					{
						for(int i = index; i >= 0; --i)
						{
							PageObject pObject = span[i];
							// Joins the object when the line's maximum height is at most twice the
							// object's vertical overlap with the line's extent. For example, line
							// height 240, extent 1000, object bottom 1040 and height 240: diff =
							// 240 - 40 = 200, and 240 <= 400, so it can join.
							int canvas = line.maxExtentCanvas();
							int diff = Math.Abs(pObject.maxy() - canvas);
							diff = pObject.height() - diff;
							if(line.maxHeightTwips() <= (diff << 1))
							{
								line.objects.Sort(PageObject.SortPageObjectsByLeftAscending.Singleton);
								int j;
								for(j = 0; j < line.objects.Count; ++j)
								{
									PageObject pObjectEx = line.pObj(j);
									// The candidate is rejected if it overlaps any object already
									// on the line by more than 20 twips horizontally, so that
									// side-by-side text is never stacked onto one line.
									int overlapping = pObjectEx.r.Left > pObject.r.Left ? pObjectEx.Overlap(pObject) : pObject.Overlap(pObjectEx);
									if(20 < overlapping)
									{
										break;
									}
								}
								if(j == line.objects.Count)
								{
									// Removing at i while counting i downward keeps the indexes of
									// the objects still to be checked valid.
									line.objects.Add(span[i]);
									span.RemoveAt(i);
								}
							}
						}
					}
				}			
			}

			// calculate leading and lineheight
			foreach(ObjLine l in lineList)
			{
				int cOneLine = l.objects.Count;
				if(l.objects.Count > 1)
				{
					l.objects.Sort(PageObject.SortPageObjectsByLeftAscending.Singleton);
				}
				// A line's top is the smallest object top, and its height runs from that top to
				// maxExtentCanvas. A line with any image switches GenerateRtf to at-least spacing.
				l.top = int.MaxValue;
				for(int j = 0; j < cOneLine; ++j)
				{
					PageObject pObject = l.pObj(j);
					if(l.top > pObject.r.Top)
					{
						l.top = pObject.r.Top;
					}
					if(pObject.type == PageObjectEnum.Image)
						l.hasImageObject = true;
				}
				l.height = l.maxExtentCanvas() - l.top;
			}

			if(!this.enableShapes)
			{
				// Without shapes, lines are written in top-to-bottom order because each
				// paragraph's spacing is computed relative to the one before it.
				lineList.Sort(ObjLine.SortObjLineByTopAscending.Singleton);
			}
			
			return lineList;
		}

		/// <summary>
		/// Splits the objects into vertical bands. The list is sorted by bottom, then walked from
		/// the lowest bottom edge upward. Each added object can raise the band's top bound. An
		/// object whose bottom is no more than 40 twips below that bound starts a new band. Bands
		/// are returned bottom-most first, and an empty input gives an empty list.
		/// </summary>
		private List<List<PageObject>> GenerateSpans(List<PageObject> cList)
		{
			cList.Sort(PageObject.SortPageObjectsByBottomAscending.Singleton);
			int count = cList.Count;
			List<List<PageObject>> spanList = new List<List<PageObject>>();
			if(count == 0)
			{
				return spanList;
			}
			int i = count - 1;

			// begin algorithm
			while (true)
			{
				PageObject pObject = cList[i];
				int bound = pObject.r.Top;
				List<PageObject> span = new List<PageObject>();
				span.Add(pObject);
				bool nextSpan = false;

				for(int j = i - 1; j >= 0; --j)
				{
					PageObject nObject = cList[j];

					// For example, band top 1000: an object with bottom 1100 stays in the band,
					// while one with bottom 1030 (at most 1040) starts the next band.
					if(nObject.r.Bottom <= bound + 40)
					{
						i = j;
						spanList.Add(span);
						nextSpan = true;
						break;/// find next span
					}

					span.Add(nObject);
					if(nObject.r.Top < bound)
					{
						bound = nObject.r.Top;
					}//if
				}//for

				if (!nextSpan)
				{
					/// all in current span
					spanList.Add(span);
					break;
				}
			}//while
			
			return spanList;
		}

        /// <summary>
        /// Writes one paragraph per line. presEndPosition tracks where the previous line ended, so
        /// spacing can reproduce vertical gaps. Without shapes, objects are placed horizontally
        /// with tab stops. In shape mode each text object is an absolutely positioned text box and
        /// paragraph spacing is not used.
        /// </summary>
        private void GenerateRtf(bool isLastPage, RtfHelper rtfGen, List<ObjLine> lineList, RtfExportContext rtfContext)
		{
			// Starts at -1, so the first text object of the page always emits a font. It then
			// persists across lines so the font is re-emitted only on change.
			Int16 currentFontIndex = -1;
			int presEndPosition = 0;
			int maxFontSize = -1;
			int currFontSize = -1;
			int lineCount = lineList.Count;
			int lineLeft = lineCount;

			for(int i = 0; i < lineCount; ++i)
			{
				ObjLine line = lineList[i];
				int objsOneLine = line.objects.Count;

				maxFontSize = -1;
				if(i != 0 && !rtfContext.IsInTable)
				{
					rtfGen.ResetParagraph();
				}
				// For example, if the previous line ended at 1440 and this line's top is 1700, the
				// offset is -260. That gives 260 twips of space before the paragraph, and
				// presEndPosition moves to 1700. Overlapping lines (positive offset) get no extra
				// spacing.
				int offsetFromPrevBottom = presEndPosition - line.top;
				if(!this.enableShapes)
				{
					if (offsetFromPrevBottom <= 0 && !rtfContext.IsInTable)
					{
						rtfGen.SetBeforeParagraphSpacing(-offsetFromPrevBottom);
						presEndPosition -= offsetFromPrevBottom;
					}
					// Image lines use at-least spacing so that a taller picture can still grow the
					// line. Text lines use exact spacing.
					if(line.hasImageObject)
						rtfGen.SetLineSpacingAtLeast(line.height);
					else
						rtfGen.SetLineSpacing(line.height);
				}

                presEndPosition += line.height;

				PageObject pageObject = null;
				PageObject pre = null;
				if(!this.enableShapes)
				{
					///calculate each pageObject's bLeadingTabStop
					if(0 != objsOneLine)
					{
						pageObject = line.objects[0];
						pre = pageObject;
						pageObject.bLeadingTabStop = false;
						if(pageObject.type == PageObjectEnum.Text)
						{
							// The first object gets a tab stop that reproduces its position. Left
							// and justified text use a left tab at its left edge, unless it starts
							// at 0. Right-aligned text uses a right tab at its right edge. Centred
							// text uses a centre tab at the midpoint, for example left 1000 and
							// right 3000 give 2000.
							switch(pageObject.alignment)
							{
								case GrapeCity.ActiveReports.Document.Section.TextAlignment.Left:
								case GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify:
									if(pageObject.r.Left != 0)
									{
										pageObject.bLeadingTabStop = true;
										rtfGen.AddTabStop(pageObject.r.Left);
									}
									break;
								case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
									pageObject.bLeadingTabStop = true;
									rtfGen.AddRightTabStop(pageObject.r.Right);
									break;
								case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
									pageObject.bLeadingTabStop = true;
									rtfGen.AddCenterTabStop((pageObject.r.Left + pageObject.r.Right) / 2 );
									break;
							}
						}
						else
						{
							if(pageObject.r.Left != 0)
							{
								pageObject.bLeadingTabStop = true;
								rtfGen.AddTabStop(pageObject.r.Left);
							}
						}
					}

					for( int j = 1; j < objsOneLine; ++j )
					{
						pageObject = line.objects[j];
						pageObject.bLeadingTabStop = false;
						// Later objects get a tab stop only when TestMergeOnLine against the
						// previous object succeeds. Otherwise bLeadingTabStop stays false and no
						// tab is written before them.
						if(pageObject.TestMergeOnLine(pre))
						{
							if(pageObject.type == PageObjectEnum.Text)
							{
							    switch (pageObject.alignment)
							    {
							        case GrapeCity.ActiveReports.Document.Section.TextAlignment.Left:
							        case GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify:
							            if (pageObject.r.Left != 0)
							            {
							                pageObject.bLeadingTabStop = true;
							                if (pre != null && pageObject.r.Left - pre.r.Right < 40)
							                {
							                    // When the gap to the previous object is under 40
							                    // twips, the tab position is rounded up to a
							                    // multiple of 90. For example, left 1000 gives ((999
							                    // / 90) + 1) * 90 = 1080.
							                    rtfGen.AddTabStop(((pageObject.r.Left - 1)/90 + 1)*90);
							                }
							                else
							                    rtfGen.AddTabStop(pageObject.r.Left);
							            }
							            break;

							        case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
							            pageObject.bLeadingTabStop = true;
							            rtfGen.AddRightTabStop(pageObject.r.Right);
							            break;
							        case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
							            pageObject.bLeadingTabStop = true;
							            rtfGen.AddCenterTabStop((pageObject.r.Left + pageObject.r.Right) / 2);
							            break;
							    }
							}
							else
							{
								if(pageObject.r.Left != 0)
								{
									pageObject.bLeadingTabStop = true;
									rtfGen.AddTabStop(pageObject.r.Left);
								}
							}
						}
						pre = pageObject;
					}
				}
                
				bool isControlWord = false;
				// Tracks the emitted text direction so that the RTL control is written only when
				// it changes, and never inside tables.
				bool isRTL = false;
                for (int j = 0; j < objsOneLine; ++j)
				{
					pageObject = line.objects[j];

					if (pageObject.type == PageObjectEnum.Text)
					{
					    if (enableShapes)
						{
							StartGenShapeRTF(rtfGen, pageObject);

                            if (pageObject.rtl && !rtfContext.IsInTable)
                            {
                                rtfGen.SetRTL(pageObject.rtl);
                            }
																					
							currentFontIndex = pageObject.fontIndex;
							int fontIndexOffSet = rtfContext.PageCellFontOffSet;
							if (fontIndexOffSet < 0)
							{
								fontIndexOffSet = 0;
							}

							// A font index of -2 maps to the last font-table entry, and the table
							// cell offset is not applied in that case.
							if (currentFontIndex == -2)
							{
								currentFontIndex = (Int16)(rtfGen.FontList.Count - 1);
								fontIndexOffSet = 0;
							}
							rtfGen.OutputFont(currentFontIndex + fontIndexOffSet, false);
							// Font size in twips, which is points times 20. For example, 10 pt
							// gives 200. The largest value on the line is kept in maxFontSize.
							currFontSize = (int)(pageObject.font.SizeInPoints * 20);
							
							if (currFontSize > maxFontSize)
								maxFontSize = currFontSize;							
							
							if(!ColorTools.ColorsAreEqual(pageObject.foreColor, Color.Black) 
							    && !ColorTools.ColorsAreEqual(pageObject.foreColor, Color.Empty))
							{
							    // Non-black, non-empty text colours are wrapped in their own group
							    // with a \cf control word. The helper's colour index is shifted up
							    // by one.
							    rtfGen.OutputTextRaw("{\\cf" + (rtfGen.GetColorIndex(pageObject.foreColor) + 1));
							    rtfGen.controlWordUnDelimited();
							    isControlWord = true;
							}
							else
							    isControlWord = false;

							if (j == 0)
							{
							    if (pageObject.bLeadingTabStop)
							    {
							        bool saveCharFormatting;
							        rtfGen.PushCharFormatting(out saveCharFormatting);
							        // In shape mode the leading tab is not written, because the
							        // text box is already positioned. Only the control-word state
							        // is reset between saving and restoring the character
							        // formatting.
							        rtfGen.unsetControlWord();
							        rtfGen.PopCharFormatting(saveCharFormatting);
							    }
							}

							bool fWriteTheHyperLink = false;

                            if (pageObject.m_hyperlink != string.Empty && pageObject.m_hyperlink != null)
							{
								// Opens a hyperlink field. The three closing braces after the text
								// end the field result, the field group and the field.
								rtfGen.WriteHyperlinkRTF(pageObject.m_hyperlink);
								fWriteTheHyperLink = true;
							}
						 
							string text = (string)pageObject.itemPtr;
							int itemLength = text.Length;

							if (!line.isThereNextObjectWithbLeadingTabStopUnset(j))
							{
								for (int k = itemLength - 1; k >= 0; --k)
								{
									char c = text[k];
									if (c != ' ')
									{
										break;
									}
									itemLength--;
								}
							}

							if (fWriteTheHyperLink)
							{
								//For sure the hyperlink text is the whole text in this case
								if (text == null || text == string.Empty) text = " ";  //Avoid empty strings in hyperlinks
							}

							rtfGen.OutputText(text);
							if (fWriteTheHyperLink)
							{
								rtfGen.OutputTextRaw("}}}");
							}
							if (isControlWord)
							    rtfGen.OutputTextRaw("}");

							if(j==objsOneLine-1)
							{
							    if(GrapeCity.ActiveReports.Document.Section.TextAlignment.Right == pageObject.alignment)
							    {
							        rtfGen.AddRightTabStop(1);
							    }
							}

							// Closes the text-box groups opened by StartGenShapeRTF, so every
							// shape-mode text object is self-contained.
							EndGenShapeRTF(rtfGen);
						}
						else
						{
							// Without shapes, the font control is written only when the index
							// differs from the last one emitted on this page.
							if (currentFontIndex != pageObject.fontIndex || currentFontIndex < 0)
							{
								currentFontIndex = pageObject.fontIndex;
								int fontIndexOffSet = rtfContext.PageCellFontOffSet;
								if (fontIndexOffSet < 0)
								{
									fontIndexOffSet = 0;
								}
								rtfGen.OutputFont(currentFontIndex + fontIndexOffSet, false);
								currFontSize = (int)(pageObject.font.SizeInPoints * 20);
							}
							
							if (currFontSize > maxFontSize)
								maxFontSize = currFontSize;
							
							if(!ColorTools.ColorsAreEqual(pageObject.foreColor, Color.Black) 
							    && !ColorTools.ColorsAreEqual(pageObject.foreColor, Color.Empty))
							{
							    rtfGen.OutputTextRaw("{\\cf" + (rtfGen.GetColorIndex(pageObject.foreColor) + 1));
							    rtfGen.controlWordUnDelimited();
							    isControlWord = true;
							}
							else
							    isControlWord = false;

							if (j == 0)
							{
							    if (pageObject.bLeadingTabStop)
							    {
							        bool saveCharFormatting;
							        rtfGen.PushCharFormatting(out saveCharFormatting);
							        if (!rtfContext.IsInTable)
							        {
							            // Inside tables no tab is written for the leading
							            // position, since cell placement comes from the table.
							            rtfGen.OutputTextRaw("\t");
							        }
							        rtfGen.unsetControlWord();
							        rtfGen.PopCharFormatting(saveCharFormatting);
							    }
							}

							bool fWriteTheHyperLink = false;
                            if (pageObject.m_hyperlink != string.Empty && pageObject.m_hyperlink != null)
							{
								rtfGen.WriteHyperlinkRTF(pageObject.m_hyperlink);
								fWriteTheHyperLink = true;
							}
						 
							string text = (string)pageObject.itemPtr;
							int itemLength = text.Length;

							if (!line.isThereNextObjectWithbLeadingTabStopUnset(j))
							{
								for (int k = itemLength - 1; k >= 0; --k)
								{
									char c = text[k];
									if (c != ' ')
									{
										break;
									}
									itemLength--;
								}
							}

							if (fWriteTheHyperLink)
							{
								//For sure the hyperlink text is the whole text in this case
								if (text == null || text == string.Empty) text = " ";  //Avoid empty strings in hyperlinks							
							}

							if (isRTL != pageObject.rtl)
							{
							    if (!rtfContext.IsInTable)
							    {
							        rtfGen.SetRTL(pageObject.rtl);
							        isRTL = pageObject.rtl;
							    }
							}
							rtfGen.OutputText(text);
							if (fWriteTheHyperLink)
							{
								rtfGen.OutputTextRaw("}}}");
							}
							if (isControlWord)
							    rtfGen.OutputTextRaw("}");

							if (j == objsOneLine - 1)
					        {
                                if (GrapeCity.ActiveReports.Document.Section.TextAlignment.Right ==
                                    pageObject.alignment)
					            {
					                // A line ending with right-aligned text gets a trailing tab.
					                rtfGen.OutputText("\t");
					            }
					        }
						}
					}
						/// handle Image
                    else if (pageObject.type == PageObjectEnum.Image)
					{
						if (rtfContext.IsInTable)
						{
							// In a table, an image paragraph's space-before is set to the line's
							// top offset.
							rtfGen.SetBeforeParagraphSpacing(line.top);
						}

					    if(j == 0 && pageObject.bLeadingTabStop)
						{
							bool saveCharFormatting;
							rtfGen.PushCharFormatting(out saveCharFormatting);
						    if (!rtfContext.IsInTable)
						    {
                                rtfGen.OutputTextRaw("\t");
						    }
						    rtfGen.unsetControlWord();
							rtfGen.PopCharFormatting(saveCharFormatting);
						}

					    if (!string.IsNullOrEmpty(pageObject.m_hyperlink))
						{
							rtfGen.WriteHyperlinkRTF(pageObject.m_hyperlink);
						}
						
					    if (pageObject.imageHash != null && pageObject.imageIndex != -1)
						{
							if (this.enableShapes)
							{
							    // Generates the picture's RTF bytes for this display size before
							    // its splice position is recorded.
							    rtfContext.ImageCache.GenerateImageInfo(pageObject.imageHash, pageObject.imageIndex, pageObject.r.Size);
									
								rtfGen.OutputTextRaw(StartGenImageRTF(rtfGen, pageObject, (int)ShapeType.Line));
							
							    // The splice position is the ASCII byte count of everything
							    // generated so far. In shape mode this falls between the shape
							    // prologue and EndGenImageRTF, so the picture lands inside the
							    // shape.
							    int curPos = Encoding.ASCII.GetByteCount(rtfGen.ToStringBuilder().ToString());
								
								rtfGen.OutputTextRaw(EndGenImageRTF());
								
								SetImageOffSets(curPos, -1, pageObject.imageIndex, pageObject.r.Size, rtfContext);
							}
							else
							{
							    rtfContext.ImageCache.GenerateImageInfo(pageObject.imageHash, pageObject.imageIndex, pageObject.r.Size);
							
							    // Without shapes, the picture is spliced inline at the current end
							    // of the buffer.
							    int curPos = Encoding.ASCII.GetByteCount(rtfGen.ToStringBuilder().ToString());
								
							    SetImageOffSets(curPos, -1, pageObject.imageIndex, pageObject.r.Size, rtfContext);
							}
						}

					    if (pageObject.m_hyperlink != string.Empty && pageObject.m_hyperlink != null)
						{
							rtfGen.OutputTextRaw("}}}");
						}
					    // An image line's height also counts towards maxFontSize.
					    if(line.height > maxFontSize)
							maxFontSize = line.height;
					}
						/// handle Lines/Shapes
                    else if (pageObject.type == PageObjectEnum.Line)
					{
						if (this.enableShapes)
						{
							// Line and shape objects produce output only in shape mode. Otherwise
							// they are skipped here.
							StartGenLineRTF(rtfGen, pageObject, pageObject.shapeType);
						}
					}

					if(j != objsOneLine-1)
					{
						// A tab is written before the next object only when that object was given
						// a leading tab stop.
						if(line.objects[j+1].bLeadingTabStop)
							{
								bool saveCharFormatting;
								rtfGen.PushCharFormatting(out saveCharFormatting);
								rtfGen.unsetControlWord();
								rtfGen.OutputTextRaw("\t");
								rtfGen.PopCharFormatting(saveCharFormatting);
							}
					}

				}

				if (maxFontSize == -1)
				{
					// 200 twips (10 pt) is the fallback when the line has no text.
					maxFontSize = 200;
				}

				if (!rtfContext.IsInTable)
				{
					if (!this.enableShapes)
					{
						rtfGen.EndParagraph();
					}
				}
				else if (lineCount != 1 && lineLeft > 1)
				{
					rtfGen.EndParagraph();
					lineLeft--;
				}
			}

			if (!isLastPage && !rtfContext.IsInTable)
			{
				// Every page except the last ends with an end-of-page marker, but only outside
				// table rendering.
				rtfGen.EndOfPage();
			}
		}

		private static int InchesToTwips(float inches)
		{
			// Truncates toward zero. For example, 0.3333 in gives 479.95, which becomes 479 twips.
			return (int)(inches * TWIPSPERINCH);
		}

		private static float TwipsToInches(int twips)
		{
			return twips / TWIPSPERINCH;
		}

		private static Rectangle InchesBoundsToTwipsBounds(RectangleF boundsInInches)
		{
			// Unlike RectangleFromInchesToTwips, this keeps a true width and height.
			return new Rectangle(InchesToTwips(boundsInInches.X), InchesToTwips(boundsInInches.Y), InchesToTwips(boundsInInches.Width), InchesToTwips(boundsInInches.Height));
		}

		private static RectangleF TwipsBoundsToInchesBounds(Rectangle boundsInInches)
		{
			float X = TwipsToInches(boundsInInches.X);
			float Y = TwipsToInches(boundsInInches.Y);
			float Width = TwipsToInches(boundsInInches.Width);
			float Height = TwipsToInches(boundsInInches.Height);
			return new RectangleF(X, Y, Width, Height);
		}

		/// <summary>
		/// Sets the RTF margins from the page margins, then calls rtfGen.Init once all four are
		/// known.
		/// </summary>
		private void InitPageMargins(RtfHelper rtfGen, GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page)
		{
			rtfGen.marginRect.Top = InchesToTwips(page.Margins.Top);
			rtfGen.marginRect.Left = InchesToTwips(page.Margins.Left);
			rtfGen.marginRect.Right = InchesToTwips(page.Margins.Right);
			
			float pageBottomMargin = page.Margins.Bottom;
			foreach (GrapeCity.ActiveReports.Document.Section.CanvasItem ci in page.CanvasItems)
			{
				// When a DrawText2 item starts with the evaluation text prefix, the bottom margin
				// is reduced to the distance from that text's bottom to the page bottom, so the
				// text fits in the body. For example, page height 11 and text at 10.6 + 0.2 leave
				// 0.2 in, which replaces a 0.5 in margin (288 twips).
				if (ci is GrapeCity.ActiveReports.Document.Section.DrawText2 && ((GrapeCity.ActiveReports.Document.Section.DrawText2)(ci)).Text.StartsWith(@"ActiveReports Evaluation."))
				{
					float textBottomDistance = page.Height - (((GrapeCity.ActiveReports.Document.Section.DrawText2)(ci)).Bounds.Location.Y + ((GrapeCity.ActiveReports.Document.Section.DrawText2)(ci)).Bounds.Height);
					if (textBottomDistance < pageBottomMargin)
					{
						pageBottomMargin = textBottomDistance;
					}
				}

			}
			

			rtfGen.marginRect.Bottom = InchesToTwips(pageBottomMargin);
			rtfGen.Init();
		}

		private static ExportedImageType GetExportedImageType(MemoryStream image)
		{
			// The reader leaves the stream open, and the position is reset afterwards so the
			// caller can still hash and copy the data.
			var dataRdr = new BinaryReader(image, System.Text.Encoding.ASCII, true);
			Guid format = ImageHelper.GetImageFormat(dataRdr).Guid;
			image.Position = 0;

		    // WMF and EMF are both exported as Emf, JPEG stays JPEG, and every other format is
		    // exported as PNG.
		    if (format == ImageFormat.Wmf.Guid || format == ImageFormat.Emf.Guid)
		    {
		        return ExportedImageType.Emf;
		    }

		    if (format == ImageFormat.Jpeg.Guid)
		    {
		        return ExportedImageType.Jpeg;
		    }

		    // should be Bmp or Gif or Tiff... Save as PNG
		    return ExportedImageType.Png;
		}

		/// <summary>
		/// Registers image bytes in the context's image cache and returns the cache index and hash.
		/// The first call creates ImagePosList, which makes Export take the splicing path.
		/// </summary>
		private void BuildImageInfo(MemoryStream data, Size size, out string hashValue, out int pictIndex, RtfExportContext rtfContext, Size goalSize)
		{
		    if (rtfContext.ImagePosList == null)
		    {
		        rtfContext.ImagePosList = new List<PosOffSets>();
		    }
		    ExportedImageType imageType = GetExportedImageType(data);
		    string hash = GrapeCity.ActiveReports.Rendering.Tools.HashCalculator.ComputeSimpleStringHash(data);
		    // Hashing reads the stream, so it is rewound before ToArray copies the data for the
		    // cache entry.
		    data.Position = 0;

		    var imageInfo = new ImageInfo(hash, data.ToArray(), -1, imageType);
		    imageInfo.imageWidth = size.Width;
		    imageInfo.imageHeight = size.Height;
		    // The goal size is the display size in twips, the margin-relative bounds' size passed
		    // by GetImagePageObject.
		    imageInfo.goalSizeInTwips = goalSize;
		    int index = rtfContext.ImageCache.Add(imageInfo);

		    hashValue = hash;
		    pictIndex = index;
		}

		/// <summary>
		/// Appends a splice position for an image. For later entries it first makes sure the
		/// previously recorded image has its RTF bytes generated (ByteLength of -1 triggers
		/// GenerateImageInfo). It then takes the last entry's value with a new index and start
		/// position, and appends it.
		/// </summary>
		private void SetImageOffSets(int curPos, int picOffSet, int imageIndex, Size pictSize, RtfExportContext rtfContext)
		{
		    if (rtfContext.ImagePosList.Count == 0)
		    {
		        rtfContext.ImagePosList.Add(new PosOffSets(curPos, imageIndex));
		    }
		    else
		    {
		        PosOffSets posOffSets = rtfContext.ImagePosList[rtfContext.ImagePosList.Count - 1];

		        int oldForegroundIndex = posOffSets.imageIndex;

		        ImageInfo info = rtfContext.ImageCache[oldForegroundIndex];
		        int thisByteLen = -1;
		        if (info != null)
		        {
		            thisByteLen = info.ByteLength;
		        }

		        if (thisByteLen == -1)
		        {
		            rtfContext.ImageCache.GenerateImageInfo(info?.ImageHash, oldForegroundIndex, pictSize);
		        }

		        posOffSets.imageIndex = imageIndex;
		        posOffSets.startPos = curPos;
		        rtfContext.ImagePosList.Add(posOffSets);
		    }
		}

		/// <summary>
		/// Update the output stream with binary picture content to compose RTF document
		/// </summary>
		/// <param name="rtfBytes">original RTF docoment</param>
		/// <param name="mms">RtfFile output stream</param>
		private void UpdateStreamWithBytes(byte[] rtfBytes, Stream mms, RtfExportContext rtfContext)
		{
			if(rtfContext.ImagePosList == null)
			{
				return;
			}
			int totalItems = rtfContext.ImagePosList.Count;
			int start = 0;
			int end = 0;
			for(int i = 0; i < totalItems; i++)
			{
				PosOffSets nextPo = rtfContext.ImagePosList[i];
				PosOffSets currentOffset = GetPosOffSetsAt(i + 1, rtfContext);
				int imageIndex = nextPo.imageIndex;
				end = nextPo.startPos + rtfContext.ColorTableInsertOffSet;
				byte[] subBytes = null;
				subBytes = new byte[end - start];
				Array.Copy(rtfBytes, start, subBytes, 0, subBytes.Length);
				mms.Write(subBytes, 0, subBytes.Length);
				
				start = end;
				byte[] imgBytes = null;
				imgBytes = rtfContext.ImageCache[imageIndex].rtfImageStringBytes;
				mms.Write(imgBytes, 0, imgBytes.Length);

				// After the last recorded image, GetPosOffSetsAt returns a -1 start, and the rest
				// of the body is written.
				if(currentOffset.startPos == -1)
				{
					subBytes = new byte[rtfBytes.Length - end];
					Array.Copy(rtfBytes, end, subBytes, 0, subBytes.Length);
					mms.Write(subBytes, 0, subBytes.Length);
				}
				else
				{
					subBytes = new byte[currentOffset.startPos + rtfContext.ColorTableInsertOffSet - end];
					Array.Copy(rtfBytes, end, subBytes, 0, subBytes.Length);
				}
			}
		}

		/// <summary>
		/// Returns a (-1, -1) sentinel past the end of the list, which marks the last image in
		/// UpdateStreamWithBytes.
		/// </summary>
		private PosOffSets GetPosOffSetsAt(int i, RtfExportContext rtfContext)
		{
		    if (i >= rtfContext.ImagePosList.Count)
		    {
		        return new PosOffSets(-1,-1);
		    }
		    return rtfContext.ImagePosList[i];
		}
		
		/// <summary>
		/// Maps border style ordinals to widths in points: 1 to 6 give 0.25, 7 to 12 give 0.5, 13
		/// gives 0.75, and anything else gives -1.
		/// </summary>
		static float GetBorderWidth(BorderLineStyle style)
		{
			if (1 <= Convert.ToInt32(style) && Convert.ToInt32(style) <= 6)
			{
				return 0.25f;
			}

			if (7 <= Convert.ToInt32(style) && Convert.ToInt32(style) <= 12)
			{
				return 0.5f;
			}

			if (Convert.ToInt32(style) == 13)
			{
				return 0.75f;
			}

			return -1f;
		}

		/// <summary>
		/// Opens a text-box shape and leaves its text group open for the caller's text.
		/// EndGenShapeRTF closes the three groups. The frame's left and top come from r, and its
		/// right and bottom add r1's size plus a border allowance.
		/// </summary>
		private void StartGenShapeRTF(RtfHelper rtfGen, PageObject pObject)
		{
			const int equivalence = 1;
			rtfGen.OutputTextRaw("{\\shp ");		
			rtfGen.OutputTextRaw("{\\shpinst");
			Shpinst shp;
			shp.shpleft = pObject.r.Left;
			shp.shptop = pObject.r.Top;
			float borderWidth = -1;
			float borderHeight = -1;
			Border border = pObject.border;
			if (border != null)
			{
				borderWidth = GetBorderWidth(border.LeftStyle) + GetBorderWidth(border.RightStyle);
				borderHeight = GetBorderWidth(border.TopStyle) + GetBorderWidth(border.BottomStyle);
			}
			// The sum of the two side widths, in points, is converted via /72 to inches and then
			// to twips, plus 1. For example, two 0.5 pt sides give 1 pt, which is 20 + 1 = 21
			// twips. With no border, -1 gives -20 + 1 = -19.
			int adjustBorderWidth = InchesToTwips(borderWidth/72) + equivalence;
			int adjustBorderHeight = InchesToTwips(borderHeight/72) + equivalence;
			shp.shpright = pObject.r1.Width + pObject.r.Left + adjustBorderWidth;
			shp.shpbottom = pObject.r1.Height + pObject.r.Top + adjustBorderHeight;

			int color = 0;
			// Packs the colour with blue in the high byte and red in the low byte. For example,
			// R=255, G=128, B=0 gives 0x0080FF.
			color = pObject.backColor.B << 16;
			color |= pObject.backColor.G << 8;
			color |= pObject.backColor.R;
			if(pObject.backColor == Color.Empty) 
			{
				color = -1;
			}
			SpDetail sp;
			sp.shapeType = (int)ShapeType.TextBox;
			sp.fillColor = color;
			sp.fFilled = 1;
			if(pObject.backColor == Color.Empty)
			{
				sp.fFilled = 0;
			}
			sp.fFlipH = 0;
			sp.fFlipV = 0;
			sp.fRecolorFillAsPicture = 0;
			sp.fUseShapeAnchor = 0;
			sp.fLayoutInCell = 0;
			sp.lineColor = -1;
			sp.lineWidth = -1;
			sp.fLine = 0;
			sp.rotation = -1;
			sp.lineDashing = pObject.lineStyle;
			if(pObject.border != null && pObject.border.Color != Color.Empty) 
			{
				if(pObject.border.Color.R != 0 && pObject.border.Color.G != 0 && pObject.border.Color.B != 0)
				{
					int bordercolor = pObject.border.Color.B << 16;
					bordercolor |= pObject.border.Color.G << 8;
					bordercolor |= pObject.border.Color.R;
					sp.lineColor = bordercolor;
					sp.lineWidth = 12700; // 1 pt
					sp.fLine = 1;
				}
			}
			var justifyAlignment = string.Empty;
			// Left-aligned RTL text is written right-aligned, and right-aligned RTL text is
			// written left-aligned. Justify becomes \qd for DistributeAllLines and \qj otherwise.
			// Left-aligned text that is not RTL gets no alignment control word.
			switch (pObject.alignment)
			{
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Left:
					if(true == pObject.rtl)
						justifyAlignment = @"\qr";
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify:
					if(pObject.justify == GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines)
						justifyAlignment = @"\qd";
					else
                        justifyAlignment = @"\qj";
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
                    // by bidi option affect the text alignment
					justifyAlignment = pObject.rtl ? @"\ql" : @"\qr";
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
					justifyAlignment = @"\qc";
					break;
			}				
			rtfGen.OutputTextRaw(rtfGen.GenSHPINSTValue(shp, sp));

			rtfGen.OutputTextRaw("{\\shptxt \\nosnaplinegrid ");
			rtfGen.OutputTextRaw(justifyAlignment);
		}

		/// <summary>
		/// The closing braces end the shape text, the shape instance and the shape, in that order.
		/// </summary>
		private void EndGenShapeRTF(RtfHelper rtfGen)
		{								
			rtfGen.OutputTextRaw(" }");
			rtfGen.OutputTextRaw("}");
			rtfGen.OutputTextRaw("}");
		}

		/// <summary>
		/// Writes a complete line or outline shape. r1 holds right and bottom edges in its Width
		/// and Height fields, so subtracting the margins from all four gives a frame relative to
		/// the margin origin.
		/// </summary>
		private void StartGenLineRTF(RtfHelper rtfGen, PageObject pObject, int shapeType)
		{
			rtfGen.OutputTextRaw("{\\shp ");		
			rtfGen.OutputTextRaw("{\\shpinst");
			Shpinst shp;
			shp.shpleft = pObject.r1.X - rtfGen.marginRect.Left;
			shp.shptop = pObject.r1.Y - rtfGen.marginRect.Top;
			shp.shpright = pObject.r1.Width - rtfGen.marginRect.Left;
			shp.shpbottom = pObject.r1.Height - rtfGen.marginRect.Top;
			int color = 0, fillcolor = 0;
			color = pObject.foreColor.B << 16;
			color |= pObject.foreColor.G << 8;
			color |= pObject.foreColor.R;
			fillcolor = pObject.backColor.B << 16;
			fillcolor |= pObject.backColor.G << 8;
			fillcolor |= pObject.backColor.R;
			if (pObject.backColor == Color.Empty) 
			{
				fillcolor = -1;
			}
			SpDetail sp;
			sp.shapeType = shapeType;
			sp.fFilled = 1;
			sp.fFlipH = 0;
			sp.fFlipV = 0;
			sp.fRecolorFillAsPicture = 0;
			sp.fUseShapeAnchor = 0;
			sp.fLayoutInCell = 0;
			sp.rotation = -1;
			sp.lineColor = -1;
			sp.fillColor = -1;
			// Cross lines only get a line colour. Rectangles, rounded rectangles and ellipses also
			// get a fill colour, and fill is turned off when the background alpha is zero.
			if(shapeType == (int)ShapeType.CrossLine)
			{
				sp.lineColor = color;
				sp.fillColor = -1;
			}
			else if(shapeType == (int)ShapeType.Rectangle||
				shapeType == (int)ShapeType.RoundRect ||
				shapeType == (int)ShapeType.Ellisp)
			{
				sp.lineColor = color;
				sp.fillColor = fillcolor;
				if (pObject.backColor.A == 0 /*transparency*/)
				{
					sp.fFilled = 0;
				}
			}
			sp.lineWidth = pObject.lineWeight * 12700 / 2; // one point
			sp.fLine = 1;
			sp.lineDashing = pObject.lineStyle;
			
			rtfGen.OutputTextRaw(rtfGen.GenSHPINSTValue(shp, sp));
			rtfGen.OutputTextRaw("}");
			rtfGen.OutputTextRaw("}");
		}

		/// <summary>
		/// Builds the shape prologue for a picture as a string. The caller appends it, records the
		/// splice position, then appends EndGenImageRTF. The frame comes from r1 with its real
		/// right and bottom edges.
		/// </summary>
		private string StartGenImageRTF(RtfHelper rtfGen, PageObject pObject, int shapeType)
		{
			var output = new StringBuilder();
			output.Append(@"{\shp ");		
			output.Append("{\\shpinst");
			Shpinst shp;
		    shp.shpleft = pObject.r1.X;
		    shp.shptop = pObject.r1.Y;
		    shp.shpright = pObject.r1.Right;
		    shp.shpbottom = pObject.r1.Bottom;
			SpDetail sp;
			sp.shapeType = shapeType;
			sp.fFilled = 1;
			sp.fFlipH = 0;
			sp.fFlipV = 0;
			sp.fRecolorFillAsPicture = 0;
			sp.fUseShapeAnchor = 0;
			sp.fLayoutInCell = 0;
			sp.rotation = -1;
			sp.lineColor = -1;
			sp.fillColor = -1;
			sp.lineWidth = -1;
			sp.fLine = 1;
			sp.lineDashing = pObject.lineStyle;
			
			output.Append(rtfGen.GenSHPINSTValue(shp, sp));
			return output.ToString();
		}

		private string EndGenImageRTF()
		{
			// Closes the shape instance groups and sets the picture shape's properties after the
			// spliced picture data.
			return "}}{\\sp{\\sn pibFlags}{\\sv 2}}{\\sp{\\sn fLine}{\\sv 0}}{\\sp{\\sn fLayoutInCell}{\\sv 1}}}}";
		}

		private void GenerateSpacingControlWords(RtfHelper rtfGen, PageObject pageObject)
		{
			// Writes character and line spacing control words only when the helper returns a
			// non-empty string.
			string szControlWords = rtfGen.GenSpacingControlWords(pageObject.charSpacing, pageObject.lineSpacing);
			if (szControlWords == null || szControlWords.Length == 0)
				return;

			rtfGen.OutputTextRaw(szControlWords);
			return;
		}
		#endregion

		void IDocumentExport.Export(GrapeCity.ActiveReports.Document.SectionDocument document, GrapeCity.ActiveReports.Export.Html.IOutputHtml outputHandler, string pageRange)
		{
			// RTF export does not support the HTML output handler form of the interface. It always
			// throws.
			throw new NotImplementedException("Can only be called from HtmlExport");
		}
		#region public properties

		/// <summary>  
        /// Sets whether to enable the export of shapes. Enable this to export in DOC 2003 format; disable to export in DOC 97 format.  
        /// </summary>  
        [LocalizedDescription("Description_RtfExport_EnableShapes")]  
        public bool EnableShapes
        { 
            get 
            { 
                return this.enableShapes;  
            }  
            set 
            { 
                this.enableShapes = value; 
            } 
        }

        /// <summary>  
        /// Gets or sets the value indicating whether to produce each document page as a separate RTF document, with Page Break control words applied at the end of the page part.  
        /// </summary>  
        [PageReportModel.CplOnlyAttribute]
        [LocalizedDescription("Description_RtfExport_Pagination")]
        public bool Pagination
        { 
            get 
            { 
                return this._pagination; 
            } 
            set 
            { 
                this._pagination = value; 
            } 
        }
		#endregion

		/// <summary>
		/// Applies one state item to outputContext. The horizontal alignment items reset
		/// TextJustify to Auto, while the distribute items set Justify alignment together with
		/// their distribute mode.
		/// </summary>
		private void ProcessContextItem(ExportContext outputContext, GrapeCity.ActiveReports.Document.Section.CanvasItem canvasItem, RtfExportContext rtfContext)
		{
			switch (canvasItem.Type)
			{
				case GrapeCity.ActiveReports.Document.Section.CanvasType.ResetContext:
					outputContext.Reset();
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.IntersectClip:
					GrapeCity.ActiveReports.Document.Section.IntersectClip intersectClip = canvasItem as GrapeCity.ActiveReports.Document.Section.IntersectClip;
						outputContext.IntersectClipRect(intersectClip.Rectangle);
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.PushClipRect:
					outputContext.PushClipRect();
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.PopClipRect:
					outputContext.PopClipRect();
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.SelectFont:
					GrapeCity.ActiveReports.Document.Section.SelectFont selectFont = canvasItem as GrapeCity.ActiveReports.Document.Section.SelectFont;
					// The index is stored in the shared context too, because each new text object
					// copies rtfContext.CurrentFontIndex as its fontIndex.
					rtfContext.CurrentFontIndex = selectFont.FontIndex;
					outputContext.SelectFont(rtfContext.CurrentFontIndex);
					outputContext.ResolveCurrentFontFamilyName();
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignLeft:
					outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
					outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignRight:
					outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
					outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignCenter:
					outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
					outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignJustify:
					outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify;
					outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignTop:
					outputContext.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignMiddle:
					outputContext.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Middle;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.AlignBottom:
					outputContext.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Bottom;
					break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.JustifyDistribute:
				    outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify;
				    outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute;
                    break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.JustifyDistributeAllLines:
				    outputContext.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify;
				    outputContext.TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines;
                    break;

				case GrapeCity.ActiveReports.Document.Section.CanvasType.PenWidth:
                    GrapeCity.ActiveReports.Document.Section.PenWidth penWidth = canvasItem as GrapeCity.ActiveReports.Document.Section.PenWidth;
                    outputContext.PenThickness = penWidth.PenThickness;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.PenStyle:
                    GrapeCity.ActiveReports.Document.Section.PenStyle penStyle = canvasItem as GrapeCity.ActiveReports.Document.Section.PenStyle;
                    outputContext.PenStyle = penStyle.Style;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.ForeColor:
                    GrapeCity.ActiveReports.Document.Section.ForeColor foreColor = canvasItem as GrapeCity.ActiveReports.Document.Section.ForeColor;
                    outputContext.ForeColor = foreColor.Color;
					break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.BackColor:
                    GrapeCity.ActiveReports.Document.Section.BackColor backColor = canvasItem as GrapeCity.ActiveReports.Document.Section.BackColor;
                    outputContext.BackColor = backColor.Color;
                    break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.TextAngle:
                    GrapeCity.ActiveReports.Document.Section.TextAngle textAngle = canvasItem as GrapeCity.ActiveReports.Document.Section.TextAngle;
                    outputContext.TextAngle = textAngle.Angle;
                    break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.BackStyleTransparent:
					outputContext.BackStyleTransparent = true;
                    // A transparent back style also forces a transparent BackColor, which stops
                    // later fills from becoming shapes until a new BackColor item arrives.
                    outputContext.BackColor = Color.Transparent;
                    break;
				case GrapeCity.ActiveReports.Document.Section.CanvasType.BackStyleOpaque:
					outputContext.BackStyleTransparent = false;
					break;
			}
		}

		/// <summary>
		/// Rasterizes an SVG item to a transparent PNG at 96 DPI and adds it as an image object.
		/// Items fully outside the active clip are skipped.
		/// </summary>
		private void ProcessSvgItem(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, 
			ExportContext outputContext, ICollection<PageObject> pageObjects, GrapeCity.ActiveReports.Document.Section.SVG svg, RtfExportContext rtfContext)
		{
			RectangleF bounds = svg.Bounds;
			if (outputContext.IsClipActive &&
				CanvasUtils.OutsideRect(outputContext.ClipRect, 
					bounds.X, bounds.Y, 
					bounds.Width, bounds.Height))
			{
				return;
			}

			MemoryStream data = new MemoryStream();
			// Pixel size is rounded up. For example, 1.01 in gives ceil(96.96) = 97 pixels.
			var size = new Rectangle(0, 0, (int)Math.Ceiling(svg.Bounds.Width * DefaultResolution), (int)(Math.Ceiling(svg.Bounds.Height * DefaultResolution)));
            using (var output = new GrapeCity.Documents.Imaging.GcBitmap(size.Width, size.Height, false, DefaultResolution, DefaultResolution))
			{
				output.ApplyLicenseKey("YOUR_LICENSE_KEY");
				using (var og = output.CreateGraphics(Color.Transparent))
				{
					using (var doc = GcSvgDocument.FromString(svg.SvgData))
					{
						// When the context provides document fonts, the SVG renderer is limited to
						// that collection so text resolves the same way as in the rest of the
						// report.
						GrapeCity.Documents.Text.FontCollection fonts = ((rtfContext.Fonts as GrapeCity.ActiveReports.Core.Document.Drawing.Gc.IDocumentGlobalFontsProvider)?.GetFonts());
						if (fonts != null && fonts.Count > 0)
						{
							doc.FontCollection = fonts;
							doc.FontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope.First;
							doc.RestrictedFontLookup = true;
						}

						og.DrawSvg(doc, size);
					}
				}
				output.SaveAsPng(data);
			}

			// The PNG stream is rewound, because BuildImageInfo reads it from the current
			// position.
			data.Position = 0;
			PageObject pObject = GetImagePageObject(page, bounds, data, size.Size, rtfContext);
			pObject.m_hyperlink = string.Empty;
			pageObjects.Add(pObject);
		}

		private void ProcessImageItem(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, 
			ExportContext outputContext, ICollection<PageObject> pageObjects, GrapeCity.ActiveReports.Document.Section.CanvasItem canvasItem, RtfExportContext rtfContext)
		{
		    // Skips images fully outside the clip. With a clip active, the decoded image is
		    // clipped: None drops it, and Partial uses the cropped bitmap and its pixel size. Any
		    // other result falls through to the cached resource data, which is also used when no
		    // clip is active.
		    var imageItem = (GrapeCity.ActiveReports.Document.Section.ResourcedCanvasItem) canvasItem;
		    if (outputContext.IsClipActive)
			{
				if (CanvasUtils.OutsideRect(outputContext.ClipRect, 
					imageItem.Bounds.X, imageItem.Bounds.Y, 
					imageItem.Bounds.Width, imageItem.Bounds.Height))
				{
					return;
				}
			}


			var link = canvasItem as GrapeCity.ActiveReports.Document.Section.ILinkItem;
		    // Linked image types supply a hyperlink through ILinkItem. Other images get an empty
		    // link.
		    var hyperlink = (link != null ? link.Link : string.Empty);

		    RectangleF bounds = imageItem.Bounds;
		    MemoryStream data = null;
		    Size size = Size.Empty;
            if (outputContext.IsClipActive)
            {
                var gdiImage = GetGraphicsSupportedImage(imageItem);
                if (gdiImage == null)
                {
                    return;
                }

			    switch (CanvasUtils.ClipImage(ref gdiImage, ref bounds, outputContext.ClipRect))
				{
					case CanvasUtils.ClipResult.None:
						return;
					case CanvasUtils.ClipResult.Partial:
						data = new MemoryStream(gdiImage.Data) { Position = 0 };
						size = new Size(gdiImage.Width, gdiImage.Height);
						break;
				}
		    }

            if (data == null)
            {
                rtfContext.ImageCache.GetCachedResource(imageItem, out data, out size);
            }

		    if (data == null)
			{
				return;
			}

			PageObject pObject = GetImagePageObject(page, bounds, data, size, rtfContext);
			pObject.m_hyperlink = hyperlink;
			pageObjects.Add(pObject);
		}

		private GrapeCity.ActiveReports.Document.Drawing.Image GetGraphicsSupportedImage(GrapeCity.ActiveReports.Document.Section.ResourcedCanvasItem imageItem)
		{
            // Metafiles are converted to PNG before decoding, so that the clipping code gets a
            // bitmap. Null is returned when the conversion yields no stream.
            if (imageItem is GrapeCity.ActiveReports.Document.Section.EnhMeta || imageItem is GrapeCity.ActiveReports.Document.Section.EnhMetaLink)
			{
                var imageData = imageItem.ConvertImageData(new[] { ImageFormat.Png }, false);
                if (imageData.MemoryStream == null)
				{
					return null;
				}

                return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(imageData.MemoryStream);
			}

            return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(imageItem.GetImageStream());
		}

		/// <summary>
		/// Creates an image object whose r and r1 are both margin-relative twips bounds, and
		/// registers its bytes with the image cache using that size as the display goal.
		/// </summary>
		private PageObject GetImagePageObject(GrapeCity.ActiveReports.Document.Section.Document.Filters.IFilteredPage page, RectangleF boundsInches, MemoryStream data, Size size, RtfExportContext rtfContext)
		{
			PageObject pObject = new PageObject(PageObjectEnum.Image);
			pObject.r = GetAdjectedRectangle(boundsInches, page); //Converting to rtf specific Bounds
			pObject.r1 = pObject.r;
			string imageHash;
			int index;
			BuildImageInfo(data, size, out imageHash, out index, rtfContext, pObject.r.Size);
	        pObject.imageHash = imageHash;
	        pObject.imageIndex = index;
	        return pObject;
		}
	}
}
