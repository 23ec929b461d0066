/*
 * Converts a sequence of rendered report pages into a GcPdf document and writes it to a stream or
 * file, signing it when a certificate is given. The public Export overloads fill in default
 * settings and call the private Export. That method builds the document through CreatePdfDocument,
 * then renders each page with GcCanvasItemRenderer. The renderer's callbacks collect hyperlinks,
 * input fields (ordered by tab index), shared SVG keys and, for tagged versions, structure
 * elements held in a per-page TagsContext. After the last page, bookmarks become outline nodes and
 * named destinations, and per-font embedding exclusions are applied. Image and other resources
 * gathered during rendering are disposed by the public overloads once saving or signing finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Common;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.AcroForms;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.Graphics;
using GrapeCity.Documents.Pdf.MarkedContent;
using GrapeCity.Documents.Pdf.Security;
using GrapeCity.Documents.Pdf.Spec;
using GrapeCity.Documents.Pdf.Structure;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using Page = GrapeCity.Documents.Pdf.Page;
using StructElement = GrapeCity.Documents.Pdf.Structure.StructElement;
using static GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal.ExportConstants;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section
{
    /// <summary>
    /// Holds only the font factory and the line-breaking choice between calls; every other piece of
    /// state is local to one Export call.
    /// </summary>
    public sealed class PdfExport
	{
		internal const string LicenseKey = "LICENSE_KEY_PLACEHOLDER";
		/// <summary>
		/// Fallback document title for PDF/UA and PDF/A-4 output when neither Title nor Application
		/// is set in the options.
		/// </summary>
		private const string DefaultUaTitle = "ActiveReports Pdf Export";

		/// <summary>
		/// Taken from ExportSettings at construction and handed to the renderer of every page.
		/// </summary>
		private readonly LineBreakingAlgorithm _lineBreaking;

		public PdfExport(IDocumentFontsFactory fonts, ExportSettings settings)
		{
			Fonts = fonts;
			_lineBreaking = settings.LineBreaking;
		}

		/// <summary>
		/// Used for page rendering, the annotation watermark and the signature text. The signature
		/// path tolerates null through ?. checks.
		/// </summary>
		public IDocumentFontsFactory Fonts { get; set; }

		public void Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks,
			IDictionary<int, int> pagesMap, Stream stream, PdfSettings settings = null)
		{
			// The renderer adds disposable resources keyed by an int while drawing. The finally
			// block disposes them all, even when rendering, saving or signing throws.
			var resources = new Dictionary<int, IDisposable>();
            try
            {
                settings = settings ?? new PdfSettings();

                var pdf = Export(pages, bookmarks, pagesMap, resources, settings);

                // With a certificate present, Sign writes the signed document to the stream
                // itself, so Save is not called as well.
                if (settings.Signature.Certificate != null)
                {
                    Sign(pdf, settings, stream);
                }
                else
                {
                    pdf.Save(stream);
				}
			}
            finally
            {
                foreach (var resource in resources.Values)
                {
                    resource.Dispose();
                }
            }
        }

		public void Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks,
			IDictionary<int, int> pagesMap, string path, PdfSettings settings = null)
		{
			var resources = new Dictionary<int, IDisposable>();
			try
			{
				settings = settings ?? new PdfSettings();

				var pdf = Export(pages, bookmarks, pagesMap, resources, settings);

				if (settings.Signature.Certificate != null)
				{
					// Signing writes through a stream, so the file is created or truncated here;
					// other readers may open it while it is written.
					using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
					{
						Sign(pdf, settings, stream);
					}
				}
				else
				{
					pdf.Save(path);
				}
			}
			finally
			{
				foreach (var resource in resources.Values)
				{
					resource.Dispose();
				}
			}
		}
		/// <summary>
		/// Adds a signature field to the finished document and lets GcPdf sign it while writing to
		/// output. It must run after all pages exist, because the stamp is placed on an existing
		/// page. For PDF/A-1 targets, the stamp image is made opaque.
		/// </summary>
		private void Sign(GcPdfDocument doc, PdfSettings settings, Stream output)
		{
			SignatureField signatureField = CreateSignatureField(doc, settings.Signature.Stamp, settings.Version == PdfVersion.PDFA1a || settings.Version == PdfVersion.PDFA1b);
			doc.AcroForm.Fields.Add(signatureField);
			SignatureProperties properties = CreateSignatureProperties(settings.Signature);
			properties.SignatureField = signatureField;
			doc.Sign(properties, output);
		}
		private bool IsPdfA(PdfVersion version)
		{
			return version == PdfVersion.PDFA1a
				   || version == PdfVersion.PDFA1b
				   || version == PdfVersion.PDFA2a
				   || version == PdfVersion.PDFA2u
				   || version == PdfVersion.PDFA2b
				   || version == PdfVersion.PDFA3a
				   || version == PdfVersion.PDFA3u
				   || version == PdfVersion.PDFA3b
				   || IsPdfA4Variant(version);
		}

		/// <summary>
		/// Builds the whole document in memory without writing it. Pages are created in the order
		/// given, and bookmarks are resolved only after every page exists, because named
		/// destinations index into pdf.Pages. Callers own writing the result and disposing
		/// resources.
		/// </summary>
		private GcPdfDocument Export(IEnumerable<Core.Document.Page> pages, BookmarksCollection bookmarks,
				IDictionary<int, int> pagesMap, IDictionary<int, IDisposable> resources, PdfSettings settings)
		{
			var pdfVersion = settings.Version;
			// Tagged output covers the accessible PDF/A levels (1a, 2a, 2u, 3a, 3u), every PDF/A-4
			// variant and both PDF/UA versions. The b levels of PDF/A are not tagged.
			var isTagged = pdfVersion == PdfVersion.PDFA1a || pdfVersion == PdfVersion.PDFA2a ||
						   pdfVersion == PdfVersion.PDFA2u || pdfVersion == PdfVersion.PDFA3a ||
						   pdfVersion == PdfVersion.PDFA3u || IsPdfA4Variant(pdfVersion) ||
						   pdfVersion == PdfVersion.PDFUA1 || pdfVersion == PdfVersion.PDFUA2;

			var pdf = CreatePdfDocument(settings, isTagged);

			bool showBleedRegionsAsCutMarks = pdfVersion == PdfVersion.PDFA1a ||
											  pdfVersion == PdfVersion.PDFA1b;

			// Uses the PdfVersion enum order. Every version from PDFA2a onward counts, except the
			// PDF/A-1 pair.
			bool showNonPrintArea = pdfVersion >= PdfVersion.PDFA2a && false == showBleedRegionsAsCutMarks;

			// PDF 2.0 pages tab through annotations in structure order. InputFieldRenderer reads
			// this setting when it assigns field tab sides.
			bool setAnnotationsTabsOrderToStructure =
				pdfVersion == PdfVersion.Pdf20;

			StructElement docStruct = null;
			if (isTagged)
			{
				// Root structure element. Each page adds a "Page" child to it, and sections,
				// controls and links hang below those.
				docStruct = new StructElement("Document")
				{
					Title = "Document"
				};

				// PDF/UA-2 places the document element in the namespace registered on the
				// structure tree.
				if (pdfVersion == PdfVersion.PDFUA2)
				{
					var ns = new Namespace("http://iso.org/pdf2/ssn");
					pdf.StructTreeRoot.Namespaces.Add(ns);
					docStruct.NS = ns;
				}

				pdf.StructTreeRoot.Children.Add(docStruct);

				// Maps the custom tag names used below to standard structure types.
				// CreateControlElement adds any further control type names as Figure, and checks
				// ContainsKey first so these entries are not added twice.
				pdf.StructTreeRoot.RoleMap.Add("Page", "Part");
				pdf.StructTreeRoot.RoleMap.Add("Section", "Sect");
				pdf.StructTreeRoot.RoleMap.Add(ControlType.TextBox.ToString(), "Caption");
				pdf.StructTreeRoot.RoleMap.Add(ControlType.Picture.ToString(), "Art");
				pdf.StructTreeRoot.RoleMap.Add(ControlType.Shape.ToString(), "P");
				pdf.StructTreeRoot.RoleMap.Add(ControlType.InputField.ToString(), "P");
			}

			var hasWatermark = HasWatermark(settings);

			// bookmarks are added at the end of the export because bookmarks placement order is unknown yet
			var bookmarkToKeyMap = new Dictionary<ActiveReports.Document.Section.Bookmark, string>();
			// keyToBookmarkMap keeps every generated destination key unique. bookmarkToKeyMap lets
			// a bookmark that is linked several times, or also appears in the outline, reuse one
			// key.
			var keyToBookmarkMap = new Dictionary<string, ActiveReports.Document.Section.Bookmark>();

			// Counts pages only on tagged output, where it numbers the page structure titles.
			var pagesCount = 0;
			var inputRenderer = new InputFieldRenderer(pdf, Fonts);
			// Maps SVG source text to a key so identical SVG content on any page shares one key.
			var svgData = new Dictionary<string, int>();
			foreach (var page in pages)
			{
				var pdfPage = pdf.NewPage();
				if (setAnnotationsTabsOrderToStructure)
				{
					pdfPage.AnnotationsTabsOrder = AnnotationsTabsOrder.RowsStructureOrder;
				}
				pdfPage.Landscape = page.Orientation == ActiveReports.Document.Section.PageOrientation.Landscape;
				// Page sizes are in inches; 72 points per inch turns 8.5 x 11 into 612 x 792.
				pdfPage.Size = new SizeF(page.Size.Width * 72, page.Size.Height * 72);

				// The watermark annotation is added before any content, so it is the first
				// annotation on the page.
				this.AddWatermark(settings, pdfPage);

				TagsContext context = null;
				if (isTagged)
				{
					// A new TagsContext per page, so marked-content ids restart at 0 on every
					// page.
					context = new TagsContext();
					var pageStructTitle = "Page" + (pagesCount + 1);
					++pagesCount;
					context.PageStruct = CreateStructElement(pdfPage, "Page", pageStructTitle, new RectangleF(PointF.Empty, pdfPage.Size), pageStructTitle);
					docStruct.Children.Add(context.PageStruct);

					// Tagged pages that show the non-print area tab through annotations by
					// structure. Input fields on them are later given RowsStructureOrder.
					if (showNonPrintArea)
						pdfPage.AnnotationsTabsOrder = AnnotationsTabsOrder.TabsStructureOrder;
				}

				using (var graphics = pdfPage.Graphics)
				{
					// Called by the renderer for each hyperlink, with the link text and its bounds
					// in device units.
					Action<string, RectangleF> onLink = (link, bounds) =>
					{
						// Adds the annotation to the page. When tagged, it also adds a Link
						// structure element that references the annotation. The element goes under
						// the innermost open section, recorded with its bounds for the later Y/X
						// sort, or else under the page, recorded by its top.
						Action<LinkAnnotation, string, string> createLinkAnnotation =
							(annotation, name, destination) =>
							{
								pdfPage.Annotations.Add(annotation);
								if (isTagged)
								{
									var struc = CreateStructElement(pdfPage, "Link", name, bounds, link);

									struc.ContentItems.Add(new ObjrContentItemLink(annotation));

									if (context.CurrentSectionStruct.Count > 0)
									{
										var parent = context.CurrentSectionStruct.Peek();
										parent.Children.Add(struc);
										context.ControlSectionStructs[parent][struc] = bounds;
									}
									else if (context.PageStruct != null)
									{
										context.PageStruct.Children.Add(struc);
										context.PageStructs[struc] = bounds.Top;
									}
								}
							};

						if (false == link.StartsWith("toc://", StringComparison.InvariantCultureIgnoreCase))
						{
							link = EncodeUrl(link);
							createLinkAnnotation(
							new LinkAnnotation(bounds, new ActionURI(link))
							{
								Flags = settings.Version == PdfVersion.Pdf11
									? AnnotationFlags.None
									: AnnotationFlags.Print
							}, link, null);
						}
						else
						{
							if (bookmarks == null)
							{
								return;
							}
							var strBookmark = link.Remove(0, 6);
							var bookmark = bookmarks.Cast<ActiveReports.Document.Section.Bookmark>().FirstOrDefault(bm => bm != null && bm.Label == strBookmark);
							if (bookmark == null)
							{
								return;
							}

							string bookmarkName;
							// Keys are made on first use with an empty suffix, such as
							// "bookmark_1". The named destination itself is added after all pages
							// are rendered.
							if (false == bookmarkToKeyMap.TryGetValue(bookmark, out bookmarkName))
							{
								bookmarkName = BuildBookmarkKey(keyToBookmarkMap, bookmark, string.Empty);
								bookmarkToKeyMap[bookmark] = bookmarkName;
							}
							createLinkAnnotation(
								new LinkAnnotation(bounds, new DestinationRef(bookmarkName))
								{
									Flags = settings.Version == PdfVersion.Pdf11
										? AnnotationFlags.None
										: AnnotationFlags.Print
								}, strBookmark, bookmarkName);
						}
					};
					var renderer = new GcCanvasItemRenderer(graphics, Fonts, new GcCanvasItemRenderer.RendererSettings
					{
						Resources = resources,
						OnLink = onLink,
						LineBreaking = _lineBreaking
					})
					{
						UseHyperLinkSettings = false,
						FontStyleEmulation = AllowInputFields,
						AllowIvs = AllowInputFields,
						WithEudc = AllowInputFields
					};

					// PDF/A-1 output makes images opaque, the same rule CreateSignatureField
					// applies to the stamp image.
					renderer.ConvertToOpaque = settings.Version == PdfVersion.PDFA1a ||
											   settings.Version == PdfVersion.PDFA1b;

					// This is used to order the input fields in accordance with tab indexes

					IDictionary<int, List<KeyValuePair<InputFieldItem, RenderState>>> inputFields = null;

					var currentTabIndex = 0;

					// Runs before each item is drawn. Tagging runs first for every item. The
					// callback returns true for tab-index markers and input fields, which become
					// form fields after Render, and false for everything else.
					renderer.BeforeItemStart = (item, state) =>
					{
						if (isTagged)
						{
							AddTags(context, renderer, pdfPage, item, state);
						}
						if (AllowInputFields)
						{
							if (item is InputFieldTabIndexItem tabIndexItem)
							{
								// Every input that follows is grouped under this index until the
								// next marker; inputs before any marker fall under 0.
								currentTabIndex = tabIndexItem.TabIndex;
								return true;
							}
							if (item is InputFieldItem input)
							{
								if (inputFields == null)
								{
									inputFields = new Dictionary<int, List<KeyValuePair<InputFieldItem, RenderState>>>();
								}

								List<KeyValuePair<InputFieldItem, RenderState>> list = null;

								if (!inputFields.ContainsKey(currentTabIndex))
								{
									inputFields[currentTabIndex] = list = new List<KeyValuePair<InputFieldItem, RenderState>>();
								}
								else
								{
									list = inputFields[currentTabIndex];
								}

								// The state is cloned because fields are built only after Render
								// completes and must use the state from this moment.
								list.Add(new KeyValuePair<InputFieldItem, RenderState>(input, state.Clone()));

								return true;
							}
						}
						if (item is SVG svg)
						{
							// Keys count down from int.MaxValue by the number of distinct SVGs
							// seen so far: the first gets int.MaxValue, the second int.MaxValue -
							// 1.
							if (!svgData.TryGetValue(svg.SvgData, out var key))
								key = svgData[svg.SvgData] = int.MaxValue - svgData.Count;
							svg.InnerKey = key;
						}
						return false;
					};

					if (isTagged)
					{
						// Closes the "Figure" marked-content sequence that AddTags opens for
						// drawing outside any control. Its id is linked to the innermost open
						// section (a Stack enumerates top first) or to the page. Structure marker
						// items are skipped, so they never close it.
						renderer.OnItemEnd = item =>
						{
							if (item is SectionInfo || item is SectionInfoEnd || item is ControlInfo || item is ControlInfoEnd)
							{
								return;
							}

							if (context.CurrentControlStruct.Count == 0 && context.RequiredEndMarkedContent)
							{
								pdfPage.Graphics.EndMarkedContent();
								(context.CurrentSectionStruct.FirstOrDefault() ?? context.PageStruct).ContentItems
									.Add(new McidContentItemLink(context.Mcid++));
								context.RequiredEndMarkedContent = false;
							}
						};
					}

					// Drives both callbacks for every item of the page in drawing order.
					page.Render(renderer);

					if (inputFields != null)
					{
						// Fields are added in ascending tab index, and in rendering order within
						// one index. For example, inputs under indices 2, 0, 2 are added as the 0
						// input first, then the two 2 inputs.
						var keys = new List<int>(inputFields.Keys);

						keys.Sort();

						foreach (var key in keys)
						{
							var items = inputFields[key];
							foreach (var input in items)
							{
								inputRenderer.AddInputToPage(input.Key, input.Value, pdfPage);
							}
						}
					}
					// graphics generated from clip/intersect-clip markups can use another scting level,
					// so sort back the page struct elements
					if (isTagged && context.PageStructs.Count > 0)
					{
						// Rebuilds the page's children in order of recorded top. Entries with no
						// top sort last through float.MaxValue, and OrderBy keeps insertion order
						// on ties. Sections nested under a control are skipped because they
						// already belong to that control.
						context.PageStruct.Children.Clear();
						foreach (
							var pageStruct in context.PageStructs.OrderBy(key => key.Value.GetValueOrDefault(float.MaxValue)))
						{
							if (false == context.NestedSections.Contains(pageStruct.Key))
							{
								context.PageStruct.Children.Add(pageStruct.Key);
							}
							IDictionary<StructElement, RectangleF> controlSections;
							// A section's children are replaced by its recorded controls and
							// links, sorted by Y and then X of their bounds.
							if (context.ControlSectionStructs.TryGetValue(pageStruct.Key, out controlSections) && controlSections.Count > 0)
							{
								pageStruct.Key.Children.Clear();

								foreach (var controlSection in controlSections.OrderBy(key => key.Value.Y).ThenBy(key => key.Value.X))
								{
									pageStruct.Key.Children.Add(controlSection.Key);
								}
							}

						}
					}

					if (hasWatermark && false == AllowInputFields)
					{
						RenderWatermark(context, pdfPage, pagesCount);
					}
				}
			}

			if (bookmarks != null)
			{
				ExportBookmarks(bookmarks, pdf, bookmarkToKeyMap, keyToBookmarkMap);
			}

			foreach (var nameToBookmark in keyToBookmarkMap)
			{
				var bookmark = nameToBookmark.Value;
				// A pagesMap value is used directly as the zero-based page index. Without a
				// mapping, the 1-based PageNumber is shifted down by one.
				if (pagesMap == null || false == pagesMap.TryGetValue(bookmark.PageNumber, out int newIndex))
				{
					newIndex = bookmark.PageNumber - 1;
				}
				// The destination's top is the page height minus the offset in points: a 792-point
				// page with a 1-inch offset gives 720.
				pdf.NamedDestinations.Add(nameToBookmark.Key,
					new DestinationXYZ(newIndex, (pdf.Pages[newIndex].Size.Height - (bookmark.Offset * 72))));
			}
			// Runs after rendering so every font handler created while drawing can be switched to
			// non-embedded.
			ApplyFontsEmbedding(pdf, settings);
			return pdf;
		}

		/// <summary>
		/// Keeps the smallest non-negative top seen for a section; a null top takes the first
		/// candidate. For example, null then 2.5 gives 2.5, and a later 1.0 lowers it to 1.0. The
		/// section must already be in PageStructs.
		/// </summary>
		private static void UpdateSectionTop(TagsContext context, StructElement sectionStruct, float candidateTop)
		{
			if (candidateTop < 0)
			{
				return;
			}
			var top = context.PageStructs[sectionStruct];
			context.PageStructs[sectionStruct] = top == null ? candidateTop : Math.Min(top.Value, candidateTop);
		}

		/// <summary>
		/// Turns one render item into structure tree changes for the current page. Section, control
		/// and subreport markers push and pop the context stacks. Clip items track visible regions
		/// so a section's top reflects what is actually shown. Any other drawing outside a control
		/// opens a "Figure" marked-content sequence, which OnItemEnd closes.
		/// </summary>
		private void AddTags(TagsContext context, GcCanvasItemRenderer renderer, Page pdfPage, CanvasItem item, RenderState state)
		{
			if (item is ClipRect)
			{
				var clip = (ClipRect)item;
				if (clip.Type == CanvasType.Push)
				{
					// Remembers how many clip regions existed at the push, so the matching pop can
					// drop everything added since. A pop with no saved state is ignored.
					context.ClipStates.Push(context.ClipRegions.Count);
				}
				else if (context.ClipStates.Count > 0)
				{
					var regionsCount = context.ClipStates.Pop();
					while (context.ClipRegions.Count > regionsCount)
					{
						context.ClipRegions.Pop();
					}
				}
			}
			else if (item is IntersectClip)
			{
				var clip = (IntersectClip)item;
				// The region is converted to device units and pushed. While a section is open, the
				// intersection of all active regions supplies a candidate top for the innermost
				// section.
				var newClip = renderer.InchesToDevice(clip.Bounds, state);
				context.ClipRegions.Push(newClip);
				if (context.CurrentSectionStruct.Count > 0)
				{
					var cumulativeClip = context.ClipRegions.Peek();
					if (context.ClipRegions.Count > 1)
					{
						foreach (var region in context.ClipRegions.Skip(1))
						{
							cumulativeClip = RectangleF.Intersect(cumulativeClip, region);
						}
					}

					var currentSection = context.CurrentSectionStruct.FirstOrDefault();
					UpdateSectionTop(context, currentSection, cumulativeClip.Top);
				}
			}
			else if (item is SectionInfo)
			{
				var section = (SectionInfo)item;
				// Uses the section's name, or its type name when unnamed. Empty bounds give a zero
				// BBox.
				var sectionTitle = string.IsNullOrEmpty(section.Name) ? section.SectionType.ToString() : section.Name;
				var sectionStruct = CreateStructElement(pdfPage, "Section", sectionTitle, RectangleF.Empty, sectionTitle);
				context.CurrentSectionStruct.Push(sectionStruct);
				// Registered with no top yet and an empty child map, ready for UpdateSectionTop
				// and for controls placed inside it.
				context.PageStructs[sectionStruct] = null;
				context.ControlSectionStructs[sectionStruct] = new Dictionary<StructElement, RectangleF>();
				// Inside subreport content, the section hangs under the subreport's control and is
				// marked nested, so the page-level sort does not add it to the page again.
				var parentControll = context.CurrentControlStruct.FirstOrDefault();
				if (parentControll != null)
				{
					parentControll.Children.Add(sectionStruct);
					context.NestedSections.Add(sectionStruct);
				}
				else
				{
					context.PageStruct.Children.Add(sectionStruct);
				}
			}
			else if (item is SectionInfoEnd)
			{
				if (context.CurrentSectionStruct.Count > 0)
				{
					context.CurrentSectionStruct.Pop();
				}
			}
			else if (item is ControlInfo)
			{
				var control = (ControlInfo)item;
				var parentSection = context.CurrentSectionStruct.FirstOrDefault();
				var controlRect = renderer.InchesToDevice(control.Bounds, state);
				// Zero-size lines produce no structure element, but they still count toward the
				// section's top. The null push keeps the matching ControlInfoEnd pop balanced.
				if ((control.ControlType == ControlType.Line || control.ControlType == ControlType.HorizontalLine)
					&& (control.Bounds.Width == 0 && control.Bounds.Height == 0))
				{
					if (parentSection != null)
					{
						UpdateSectionTop(context, parentSection, controlRect.Top);
					}
					context.CurrentControlStruct.Push(null);
					return;
				}
				// Opens a marked-content sequence with the current id. The matching ControlInfoEnd
				// closes it and advances the id.
				var controlStruct = CreateControlElement(pdfPage, control, context.Mcid);
				context.CurrentControlStruct.Push(controlStruct);
				if (parentSection != null)
				{
					context.ControlSectionStructs[parentSection][controlStruct] = controlRect;
					UpdateSectionTop(context, parentSection, controlRect.Top);
					parentSection.Children.Add(controlStruct);
				}
				else
				{
					context.PageStructs[controlStruct] = controlRect.Top;
					context.PageStruct.Children.Add(controlStruct);
				}

				if (control.ControlType == ControlType.SubReport)
				{
					// Keyed by name and bounds, so the later SubReportContentInfo with the same
					// key can make this element the parent of the subreport's sections.
					context.SubReportControlsByKey[(control.Name, control.Bounds)] = controlStruct;
				}
			}
			else if (item is ControlInfoEnd)
			{
				if (context.CurrentControlStruct.Count > 0)
				{
					var controlStruct = context.CurrentControlStruct.Pop();
					if (controlStruct != null)
					{
						pdfPage.Graphics.EndMarkedContent();
						controlStruct.ContentItems.Add(new McidContentItemLink(context.Mcid++));
					}
				}
			}
			else if (item is SubReportContentInfo)
			{
				var content = (SubReportContentInfo)item;
				// When no subreport matches, null is pushed, and sections inside the content then
				// attach to the page.
				context.SubReportControlsByKey.TryGetValue((content.Name, content.Bounds), out var structElement);
				context.CurrentControlStruct.Push(structElement);
			}
			else if (item is SubReportContentInfoEnd)
			{
				if (context.CurrentControlStruct.Count > 0)
				{
					context.CurrentControlStruct.Pop();
				}
			}
			else if (context.CurrentControlStruct.Count == 0 && false == context.RequiredEndMarkedContent)
			{
				pdfPage.Graphics.BeginMarkedContent(new TagMcid("Figure", context.Mcid));
				context.RequiredEndMarkedContent = true;
			}
		}

		/// <summary>
		/// Per-page tagging state shared by AddTags, the link callback, OnItemEnd and the final
		/// sort.
		/// </summary>
		private sealed class TagsContext
		{
			/// <summary>
			/// Next marked-content id on this page. It is incremented each time a sequence is
			/// closed and linked.
			/// </summary>
			public int Mcid;
			public bool RequiredEndMarkedContent;
			/// <summary>
			/// Active clip regions in device units; ClipStates holds the region count saved at each
			/// clip push.
			/// </summary>
			public readonly Stack<RectangleF> ClipRegions = new Stack<RectangleF>();
			public readonly Stack<int> ClipStates = new Stack<int>();
			/// <summary>
			/// May contain null entries for zero-size lines and unmatched subreport content.
			/// </summary>
			public readonly Stack<StructElement> CurrentControlStruct = new Stack<StructElement>();
			public readonly Stack<StructElement> CurrentSectionStruct = new Stack<StructElement>();
			/// <summary>
			/// For each section, its controls and links with their device bounds, used to reorder
			/// the section's children.
			/// </summary>
			public readonly IDictionary<StructElement, IDictionary<StructElement, RectangleF>> ControlSectionStructs = new Dictionary<StructElement, IDictionary<StructElement, RectangleF>>();
			/// <summary>
			/// Top-level candidates for the page's children and their top position. Null means no
			/// top is known yet, and such entries are sorted last.
			/// </summary>
			public readonly IDictionary<StructElement, float?> PageStructs = new Dictionary<StructElement, float?>();
			public readonly IDictionary<(string Name, RectangleF Rect), StructElement> SubReportControlsByKey = new Dictionary<(string Name, RectangleF Rect), StructElement>();
			/// <summary>
			/// Sections placed under a subreport control, which the page-level rebuild must not
			/// re-add.
			/// </summary>
			public readonly HashSet<StructElement> NestedSections = new HashSet<StructElement>();
			public StructElement PageStruct { get; set; }
		}

		/// <summary>
		/// Adds a page-sized watermark annotation with a prebuilt appearance stream. Nothing is
		/// added when the text is empty or settings is null. A font from the factory is preferred,
		/// with the font name as fallback. PrintOnly watermarks are printed but hidden on screen.
		/// </summary>
		private void AddWatermark(PdfSettings settings, Page page)
		{
			if (string.IsNullOrEmpty(settings?.Watermark.Text))
			{
				return;
			}

			var watermarkBounds = new RectangleF(PointF.Empty, page.Size);
			var watermarkTextFormat = new TextFormat
			{
				ForeColor = settings.Watermark.Color,
				FontSize = settings.Watermark.FontSize,
				FontBold = settings.Watermark.FontStyle.HasFlag(FontStyle.Bold),
				Underline = settings.Watermark.FontStyle.HasFlag(FontStyle.Underline),
				Strikethrough = settings.Watermark.FontStyle.HasFlag(FontStyle.Strikeout),
				FontItalic = settings.Watermark.FontStyle.HasFlag(FontStyle.Italic)
			};
			var watermarkFontCollection = Fonts.GetFonts(new ActiveReports.Document.Drawing.Font(settings.Watermark.FontName,
																				   settings.Watermark.FontSize,
																				   settings.Watermark.FontStyle));
			if (watermarkFontCollection.Count > 0)
			{
				watermarkTextFormat.Font = watermarkFontCollection[0];
			}
			else
			{
				watermarkTextFormat.FontName = settings.Watermark.FontName;
			}
			var watermarkAnnotation = new WatermarkAnnotation
			{
				Name = "Watermark",
				Contents = settings.Watermark.Text,
				Text = settings.Watermark.Text,
				TextFormat = watermarkTextFormat,
				Rect = watermarkBounds,
				LockedContents = true,
				Locked = true
			};
			if (settings.Watermark.PrintOnly)
			{
				watermarkAnnotation.Flags = AnnotationFlags.Print | AnnotationFlags.NoView;
			}
			page.Annotations.Add(watermarkAnnotation);

			// The rotation is around the page centre by 2π minus the angle in radians, which
			// equals turning by -Angle degrees: an angle of 45 gives 7π/4.
			var matrix = Matrix3x2.CreateRotation((float)(2 * Math.PI - settings.Watermark.Angle * Math.PI / 180), new Vector2(page.Size.Width / 2, page.Size.Height / 2));
			var watermarkContent = watermarkAnnotation.CreateAppearanceContentStream();

			var pdfGraphics = watermarkContent.Graphics;

			var textLayout = new TextLayout(watermarkContent.Graphics.Resolution)
			{
				FontCollection = watermarkFontCollection,
				ParagraphAlignment = ParagraphAlignment.Center,
				TextAlignment = GrapeCity.Documents.Text.TextAlignment.Center,
				MaxWidth = watermarkBounds.Width,
				MaxHeight = watermarkBounds.Height
			};
			// When the factory found a font, fallback is limited to current-culture system fonts;
			// otherwise any system font may be used.
			textLayout.FontFallbackScope = watermarkFontCollection.Count > 0 ? FontFallbackScope.CurrentCultureSystemFonts : FontFallbackScope.AllSystemFonts;
			textLayout.Append(watermarkAnnotation.Text, watermarkAnnotation.TextFormat);
			textLayout.PerformLayout(false);
			// The transform is restored after drawing so the rotation does not leak into anything
			// drawn later on this appearance.
			var prevMatrix = pdfGraphics.Transform;
			pdfGraphics.Transform = matrix;
			pdfGraphics.DrawTextLayout(textLayout, new PointF());
			pdfGraphics.Transform = prevMatrix;

			watermarkAnnotation.AppearanceStreams.Normal.Default = watermarkContent;
		}

		private static bool IsPdfAorUA(PdfVersion version)
		{
			// Relies on the PdfVersion enum order: every value from PDFA1a through PDFUA2 counts.
			return version >= PdfVersion.PDFA1a && version <= PdfVersion.PDFUA2;
		}

		private static bool IsPdfA4Variant(PdfVersion version)
		{
			return version == PdfVersion.PDFA4 ||
				   version == PdfVersion.PDFA4e ||
				   version == PdfVersion.PDFA4f;
		}

		private static string EncodeUrl(string link)
		{
			if (Uri.IsWellFormedUriString(link, UriKind.RelativeOrAbsolute))
			{
				return link;
			}
			if (!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri))
			{
				return link;
			}
			var uriString = uri.ToString();
			if (!uri.UserEscaped && !Uri.IsWellFormedUriString(uriString, UriKind.RelativeOrAbsolute))
			{
				uriString = Uri.EscapeUriString(uriString);
			}
			return uriString;
		}

		/// <summary>
		/// Builds the outline tree from backslash-separated labels, reusing existing nodes with the
		/// same title at each level. Missing levels are created pointing at the same bookmark's
		/// key. The key is made once per bookmark, with the first missing segment as its suffix.
		/// "Sales\North" with no "Sales" node gets key "bookmark_Sales1" for both new nodes. A
		/// bookmark whose full path already exists adds no node.
		/// </summary>
		private static void ExportBookmarks(BookmarksCollection bookmarks, GcPdfDocument pdf,
			Dictionary<ActiveReports.Document.Section.Bookmark, string> bookmarkToKeyMap, Dictionary<string, ActiveReports.Document.Section.Bookmark> keyToBookmarkMap)
		{
			foreach (ActiveReports.Document.Section.Bookmark item in bookmarks)
			{
				OutlineNodeCollection parent = pdf.Outlines;

				var pathItems = item.Label.Split('\\');
				for (var i = 0; i < pathItems.Length; i++)
				{
					var bName = pathItems[i];
					var node = parent.Cast<OutlineNode>().FirstOrDefault(n => n.Title == bName);
					if (node != null)
					{
						parent = node.Children;
						continue;
					}

					if (i < pathItems.Length - 1)
					{
						string bookmarkName;
						if (false == bookmarkToKeyMap.TryGetValue(item, out bookmarkName))
						{
							bookmarkName = BuildBookmarkKey(keyToBookmarkMap, item, bName);
							bookmarkToKeyMap[item] = bookmarkName;
						}
						node = new OutlineNode(bName, new DestinationRef(bookmarkName));
						parent.Add(node);
						parent = node.Children;
						continue;
					}
					else
					{
						string bookmarkName;
						if (false == bookmarkToKeyMap.TryGetValue(item, out bookmarkName))
						{
							bookmarkName = BuildBookmarkKey(keyToBookmarkMap, item, bName);
							bookmarkToKeyMap[item] = bookmarkName;
						}
						node = new OutlineNode(bName, new DestinationRef(bookmarkName));
						parent.Add(node);
					}
				}
			}
		}

		/// <summary>
		/// Appends a counter starting at 1 until the name is unused, then registers it. This gives
		/// "bookmark_1", "bookmark_2", or "bookmark_North1" with a suffix.
		/// </summary>
		private static string BuildBookmarkKey(Dictionary<string, ActiveReports.Document.Section.Bookmark> keyToBookmarkMap,
			ActiveReports.Document.Section.Bookmark bookmark, string bookMarkSuffix)
		{
			string name;
			var prefix = "bookmark";
			var j = 1;
			do
			{
				name = $"{prefix}_{bookMarkSuffix}{j++}";
			} while (keyToBookmarkMap.ContainsKey(name));
			keyToBookmarkMap[name] = bookmark;
			return name;
		}

		/// <summary>
		/// Marks fonts listed in NeverEmbedFonts as non-embedded, matching family names
		/// case-insensitively. Entries are not trimmed, so "Arial, Tahoma" yields " Tahoma", which
		/// matches no family. "*" is skipped here because CreatePdfDocument already disabled
		/// embedding for the whole document. PDF/A and PDF/UA output always keeps embedding.
		/// </summary>
		private void ApplyFontsEmbedding(GcPdfDocument pdf, PdfSettings settings)
		{
			if (false == AllowInputFields || IsPdfAorUA(settings.Version))
			{
				return;
			}
			var fonts = settings.NeverEmbedFonts.Split(',', ';').ToList();
			if (fonts.Count > 0 && false == fonts.Contains("*"))
			{
				foreach (var font in pdf.FontHandlers)
				{
					if (fonts.Contains(font.Font.FontFamilyName, StringComparer.InvariantCultureIgnoreCase))
					{
						font.EmbedMode = FontEmbedMode.NonEmbedded;
					}
				}
			}
		}

		private void RenderWatermark(TagsContext context, Page pdfPage, int pageIndex)
		{
			StructElement trailer = null;
			if (context?.PageStruct != null)
			{
				trailer = CreateStructElement(pdfPage, ControlType.Shape.ToString(),
					"Watermark" + pageIndex, new RectangleF(PointF.Empty, pdfPage.Size), "Watermark");
				context.PageStruct.Children.Add(trailer);
				context.PageStructs[trailer] = null;
				pdfPage.Graphics.BeginMarkedContent(new TagMcid(ControlType.Shape.ToString(), context.Mcid));
			}
			pdfPage.Graphics.Transform = Matrix3x2.CreateRotation((float)(-Math.PI / 4),
				new Vector2(pdfPage.Size.Width / 2, pdfPage.Size.Height / 2));
			var textFormat = new TextFormat { FontSize = 20, FontSizeInGraphicUnits = false, ForeColor = Color.Black };
			var fonts = Fonts?.GetFonts(new ActiveReports.Document.Drawing.Font(WatermarkFont, 20f));
			if (fonts != null && fonts.Count > 0)
			{
				textFormat.Font = fonts[0];
			}
			else
			{
				textFormat.FontName = WatermarkFont;
			}
			var textLayout = new TextLayout(pdfPage.Graphics.Resolution)
			{
				FontCollection = fonts,
				ParagraphAlignment = ParagraphAlignment.Center,
				TextAlignment = GrapeCity.Documents.Text.TextAlignment.Center,
				WrapMode = WrapMode.NoWrap,
				MaxWidth = pdfPage.Size.Width,
				MaxHeight = pdfPage.Size.Height
			};
			if (Fonts != null)
			{
				textLayout.FontFallbackScope = Fonts.Scope;
			}
			textLayout.Append(InnerWatermarkText, textFormat);
			pdfPage.Graphics.DrawTextLayout(textLayout, new PointF());
			if (context?.PageStruct != null)
			{
				pdfPage.Graphics.EndMarkedContent();
				trailer.ContentItems.Add(new McidContentItemLink(context.Mcid++));
			}
		}

		/// <summary>
		/// Starts a marked-content sequence tagged with the control type and builds its structure
		/// element with bounds in points. A 1 x 0.5 inch control gives a 72 x 36 BBox. Table and
		/// SubReport use the standard Div type. Any other type name not yet role-mapped is mapped
		/// to Figure.
		/// </summary>
		private static StructElement CreateControlElement(Page pdfPage, ControlInfo control, int mcid)
		{
			var type = control.ControlType.ToString();
			switch (type)
			{
				case "Table":
				case "SubReport":
					type = "Div";
					break;
				default:
					if (false == pdfPage.Doc.StructTreeRoot.RoleMap.ContainsKey(type))
					{
						pdfPage.Doc.StructTreeRoot.RoleMap.Add(type.ToString(), "Figure");
					}
					break;
			}

			pdfPage.Graphics.BeginMarkedContent(new TagMcid(type, mcid));
			var b = control.Bounds;
			string title, altText;
			GetTitle(control, out title, out altText);
			var boundsCoords = new RectangleF(b.X * 72, b.Y * 72, b.Width * 72, b.Height * 72);
			return CreateStructElement(pdfPage, type, title, boundsCoords, altText);
		}

		/// <summary>
		/// The title is the control's name and the description its type name, giving alt text such
		/// as "Total (TextBox)". For barcodes, the first resourced item between the control and its
		/// end marker overrides either part when its value is not blank. Shapes get empty alt text,
		/// so no alternate description is set.
		/// </summary>
		private static void GetTitle(ControlInfo control, out string title, out string altText)
		{
			title = control.Name;
			var description = control.ControlType.ToString();
			if (control.ControlType == ControlType.BarCode)
			{
				foreach (var item in ((CanvasItem)control).Page.CanvasItems.SkipWhile(i => i != control).TakeWhile(i => false == (i is ControlInfoEnd)).OfType<ResourcedCanvasItem>())
				{
					title = string.IsNullOrWhiteSpace(item.Title) ? title : item.Title;
					description = string.IsNullOrWhiteSpace(item.Desc) ? description : item.Desc;
					break;
				}
			}
			if (control.ControlType == ControlType.Shape)
			{
				altText = string.Empty;
			}
			else
			{
				altText = $"{title} ({description})";
			}
		}

		private static bool HasWatermark(PdfSettings settings)
		{
			return IsPdfAorUA(settings.Version)
					|| settings.Signature.Certificate != null
					|| (settings.Version == PdfVersion.Pdf16
						 && settings.PrintPresets.PageScaling != PageScaling.None)
					|| ((settings.Version == PdfVersion.Pdf17
						 || settings.Version >= PdfVersion.Pdf13)
						&& (settings.PrintPresets.PageScaling != PageScaling.None
							|| settings.PrintPresets.DuplexMode != DuplexMode.Unspecified
							|| settings.PrintPresets.NumberOfCopies != NumberOfCopies.Default
							|| settings.PrintPresets.PaperSourceByPageSize
							|| (string.IsNullOrEmpty(settings.PrintPresets.PrintPageRange) == false)))
					|| settings.Attachments.Count > 0
					|| settings.AdditionalMetadata.Count > 0;
		}

		/// <summary>
		/// Adds a Layout attribute set with block placement and a bounding box rounded outward.
		/// Left and top are floored and right and bottom ceiled, so a left of 10.4 becomes 10 and a
		/// right of 30.2 becomes 31. Alt text is set only when non-empty.
		/// </summary>
		private static StructElement CreateStructElement(Page page, string type, string name, RectangleF rect, string alt)
		{
			var structElement = new StructElement(type)
			{
				Title = name,
				DefaultPage = page
			};

			var attrs = structElement.Attrs.Add();
			attrs.Attr.Set(new PdfName("O"), new PdfName("Layout"));
			attrs.Attr.Set(new PdfName("Placement"), new PdfName("Block"));
			attrs.Attr.Set(new PdfName("BBox"), new PdfArray(RectangleF.FromLTRB((float)Math.Floor(rect.Left), (float)Math.Floor(rect.Top), (float)Math.Ceiling(rect.Right), (float)Math.Ceiling(rect.Bottom))));

			if (string.IsNullOrEmpty(alt) == false)
			{
				structElement.AlternateDescription = alt;
			}

			return structElement;
		}

		/// <summary>
		/// Creates the document and applies every document-level setting: embedding, compression,
		/// JPEG quality, version and conformance, metadata and info dictionary, viewer preferences,
		/// print presets, encryption, extra metadata, and attachments.
		/// </summary>
		private static GcPdfDocument CreatePdfDocument(PdfSettings settings, bool isTagged)
		{
			// The exclusion list is read only when not targeting PDF/A or PDF/UA. A "*" entry
			// turns off embedding for all fonts; individual names are handled later by
			// ApplyFontsEmbedding.
			var fonts = AllowInputFields && false == IsPdfAorUA(settings.Version) ? settings.NeverEmbedFonts.Split(',', ';').ToList() : new List<string>();

			var pdfDocument = new GcPdfDocument(LicenseKey)
			{
				PdfFontFormat = PdfFontFormat.TrueType,
				FontEmbedMode = fonts.Contains("*") ? FontEmbedMode.NonEmbedded : FontEmbedMode.AllFonts,
				CompressionLevel = CompressionLevel.Optimal,
				ImageOptions =
				{
					JpegQuality = settings.ImageQuality
				},
				PdfVersion = GetPdfVersion(settings.Version),
				ConformanceLevel = GetConformanceLevel(settings.Version)
			};

			var pdfUa2 = settings.Version == PdfVersion.PDFUA2;
			var pdfA4 = IsPdfA4Variant(settings.Version);
			// PDF/UA output is always marked, records its part number, uses a fixed default
			// revision when none is given, and gets a title from Title, then Application, then
			// DefaultUaTitle. The document language comes from the current thread culture.
			if (settings.Version == PdfVersion.PDFUA1 || pdfUa2)
			{
				pdfDocument.MarkInfo.Marked = true;
				pdfDocument.Metadata.PdfUa = pdfUa2 ? 2 : 1;
				if (pdfUa2)
				{
					pdfDocument.Metadata.PdfUaRev = string.IsNullOrEmpty(settings.Options.RevisionDate)
						? "2024"
						: settings.Options.RevisionDate;
				}
				else if (false == string.IsNullOrEmpty(settings.Options.RevisionDate))
				{
					pdfDocument.Metadata.PdfUaRev = settings.Options.RevisionDate;
				}

				var title = settings.Options.Title;
				if (string.IsNullOrEmpty(title))
				{
					title = false == string.IsNullOrEmpty(settings.Options.Application)
						? settings.Options.Application
						: DefaultUaTitle;
				}
				pdfDocument.Metadata.Title = title;
				pdfDocument.ViewerPreferences.DisplayDocTitle = true;
				pdfDocument.Lang = Thread.CurrentThread.CurrentCulture?.Name ?? "en-US";
			}
			else if (pdfA4)
			{
				// PDF/A-4 uses the same title fallback and marking as PDF/UA, but records a PDF
				// revision instead of a UA part and sets no language.
				pdfDocument.MarkInfo.Marked = true;
				pdfDocument.Metadata.PdfRev = string.IsNullOrEmpty(settings.Options.RevisionDate)
					? "2020"
					: settings.Options.RevisionDate;
				var title = settings.Options.Title;
				if (string.IsNullOrEmpty(title))
				{
					title = false == string.IsNullOrEmpty(settings.Options.Application)
						? settings.Options.Application
						: DefaultUaTitle;
				}
				pdfDocument.Metadata.Title = title;
				pdfDocument.ViewerPreferences.DisplayDocTitle = true;
			}
			else
			{
				// Other versions are marked only when tagged, and they show the title only if the
				// options ask for it.
				pdfDocument.MarkInfo.Marked = isTagged;
				pdfDocument.DocumentInfo.Title = settings.Options.Title ?? string.Empty;
				pdfDocument.ViewerPreferences.DisplayDocTitle = settings.Options.DisplayTitle;
			}

			// PDF/A and PDF/UA output never gets the print-on-open action.
			if (settings.PrintOnOpen && false == IsPdfAorUA(settings.Version))
			{
				pdfDocument.OpenAction = new ActionNamed("Print");
			}

			pdfDocument.Metadata.Creators.Add(settings.Options.Author ?? string.Empty);

			foreach (var keyword in ParseKeywords(settings.Options.Keywords))
			{
				pdfDocument.Metadata.Keywords.Add(keyword);
			}

			pdfDocument.Metadata.CreatorTool = pdfDocument.Metadata.Producer = settings.Options.Application ?? string.Empty;

			// PDF/A-4 drops the info dictionary entirely, so its values live only in the XMP
			// metadata. For PDF/UA, the info title is copied from the metadata title.
			if (pdfA4)
			{
				pdfDocument.DocumentInfo = null;
			}
			else
			{
				pdfDocument.DocumentInfo.Author = settings.Options.Author ?? string.Empty;
				pdfDocument.DocumentInfo.Creator = settings.Options.Application ?? string.Empty;
				pdfDocument.DocumentInfo.Producer = settings.Options.Application ?? string.Empty;
				pdfDocument.DocumentInfo.Subject = settings.Options.Subject ?? string.Empty;
				if (settings.Version == PdfVersion.PDFUA1 || pdfUa2)
				{
					pdfDocument.DocumentInfo.Title = pdfDocument.Metadata.Title;
				}
			}

			pdfDocument.ViewerPreferences.CenterWindow = settings.Options.CenterWindow;
			pdfDocument.ViewerPreferences.FitWindow = settings.Options.FitWindow;
			pdfDocument.ViewerPreferences.HideMenubar = settings.Options.HideMenubar;
			pdfDocument.ViewerPreferences.HideToolbar = settings.Options.HideToolbar;
			pdfDocument.ViewerPreferences.HideWindowUI = settings.Options.HideWindowUI;
			pdfDocument.PageMode = GetPageMode(settings.Options.DisplayMode);

			// PDF 1.6 gets only the scaling preference. Because that branch is checked first, PDF
			// 1.6 never reaches the fuller preset branch, which covers versions at or after Pdf13
			// in enum order.
			if (settings.Version == PdfVersion.Pdf16)
			{
				pdfDocument.ViewerPreferences.PrintScaling = settings.PrintPresets.PageScaling == PageScaling.None
					? PrintScaling.None
					: PrintScaling.AppDefault;
			}
			else if (settings.Version >= PdfVersion.Pdf13
					 || settings.Version == PdfVersion.Pdf17
					 || settings.Version == PdfVersion.Pdf20)
			{
				// Unspecified maps to simplex, long-edge flip keeps its value, and any other mode
				// becomes short-edge flip.
				pdfDocument.ViewerPreferences.Duplex = settings.PrintPresets.DuplexMode == DuplexMode.Unspecified ? Duplex.Simplex :
					settings.PrintPresets.DuplexMode == DuplexMode.DuplexFlipLongEdge ? Duplex.DuplexFlipLongEdge :
					Duplex.DuplexFlipShortEdge;
				pdfDocument.ViewerPreferences.NumCopies = (int)settings.PrintPresets.NumberOfCopies;
				pdfDocument.ViewerPreferences.PrintScaling = settings.PrintPresets.PageScaling == PageScaling.None ?
					PrintScaling.None :
					PrintScaling.AppDefault;
				pdfDocument.ViewerPreferences.PickTrayByPDFSize = settings.PrintPresets.PaperSourceByPageSize;
				if (!string.IsNullOrWhiteSpace(settings.PrintPresets.PrintPageRange))
				{
					pdfDocument.ViewerPreferences.PrintPageRange = new OutputRange(settings.PrintPresets.PrintPageRange);
				}
			}

			if (settings.Security.Encrypt)
			{
				// AES encryption with revision-6 security. A null password becomes an empty
				// string, and the permission flags are mapped one by one.
				pdfDocument.Security.EncryptHandler = new StandardSecurityHandlerRev6
				{
					EncryptMetadata = settings.Security.Encrypt,
					EncryptStreams = settings.Security.Encrypt,
					EncryptStrings = settings.Security.Encrypt,
					EncryptionAlgorithm = EncryptionAlgorithm.AES,
					OwnerPassword = settings.Security.OwnerPassword ?? string.Empty,
					UserPassword = settings.Security.UserPassword ?? string.Empty,
					PrintingPermissions = GetPrintingPermissions(settings.Security.Permissions),
					EditingPermissions = GetEditingPermissions(settings.Security.Permissions),
					CopyContent = (settings.Security.Permissions & PdfPermissions.AllowCopy) != 0,
					CopyContentAccessibility = (settings.Security.Permissions & PdfPermissions.AllowAccessibleReaders) != 0
				};
			}

			if (settings.AdditionalMetadata.Count > 0)
			{
				foreach (var info in settings.AdditionalMetadata)
				{
					// Entries in the pdfx namespace become document custom properties. All other
					// entries are written as XMP properties under their namespace URI.
					if (info.Namespace == AdditionalMetadataNamespace.NsAdobeComPdfx && AllowInputFields)
					{
						pdfDocument.SetCustomProperty(info.Key, info.Value);
					}
					else
					{
						pdfDocument.Metadata.AddProperty(GetAdditionalMetadataNamespace(info.Namespace),
							info.Key, info.Value);
					}
				}
			}

			if (settings.Attachments.Count > 0)
			{
				foreach (var item in settings.Attachments)
				{
					var pdfA4F = settings.Version == PdfVersion.PDFA4f;
					var embeddedStream = EmbeddedFileStream.FromBytes(pdfDocument, item.Content);
					// Without an explicit MIME type, the type is derived from the attachment's
					// file name extension.
					embeddedStream.MimeType = string.IsNullOrWhiteSpace(item.MIMEType)
						? item.Name.GetMimeType()
						: item.MIMEType;
					embeddedStream.CreationDate = item.CreationDate.HasValue
						? new PdfDateTime(item.CreationDate.Value)
						: (PdfDateTime?)null;
					embeddedStream.ModificationDate = item.ModificationDate.HasValue
						? new PdfDateTime(item.ModificationDate.Value)
						: (PdfDateTime?)null;
					var file = FileSpecification.FromEmbeddedFile(embeddedStream, item.Description);
					// For PDF/A-4f, an attachment with no relationship is recorded as Unspecified.
					// A relationship value of 0 leaves the entry unset.
					var relationship = item.Relationship == Relationship.None & pdfA4F
						? Relationship.Unspecified
						: item.Relationship;
					file.File.Owner.Relationship = relationship == 0 ? null : relationship.ToString();
					file.File.FileName = item.Name;
					file.UnicodeFile.FileName = item.Name;
					pdfDocument.EmbeddedFiles.Add(item.Name, file);
					// PDF/A-4f attachments are also listed as associated files of the document.
					if (pdfA4F)
					{
						pdfDocument.AssociatedFiles.Add(file);
					}
				}
			}

			if (settings.Version == PdfVersion.PDFA4f && pdfDocument.EmbeddedFiles.Count == 0)
			{
				// PDF/A-4f output with no attachments still gets an empty embedded-files name
				// tree.
				EnsureEmbeddedFilesNamesEntry(pdfDocument);
			}

			return pdfDocument;
		}

		private static void EnsureEmbeddedFilesNamesEntry(GcPdfDocument document)
		{
			// Replaces any existing Names entry in the catalog with one that holds only an empty
			// EmbeddedFiles array.
			document.CatalogDictionary.Dict[new PdfName("Names")] = new PdfDict
			{
				[new PdfName("EmbeddedFiles")] = new PdfDict
				{
					[new PdfName("Names")] = new PdfArray()
				}
			};
		}

		private static string GetAdditionalMetadataNamespace(AdditionalMetadataNamespace value)
		{
			switch (value)
			{
				case AdditionalMetadataNamespace.PurlOrg:
					return "http://purl.org/dc/elements/1.1/";
				case AdditionalMetadataNamespace.NsAdobeComXap:
					return "http://ns.adobe.com/xap/1.0/";
				case AdditionalMetadataNamespace.NsAdobeComPdf:
					return "http://ns.adobe.com/pdf/1.3/";
				case AdditionalMetadataNamespace.NsAdobeComPdfx:
					return "http://ns.adobe.com/pdfx/1.3/";
				default:
					// Any value outside the four known namespaces throws, with the numeric value
					// as the message.
					throw new ArgumentException(((int)value).ToString());
			}
		}

		/// <summary>
		/// Flags are checked in priority order: FullScreen, then Outlines, then Thumbs, then None.
		/// Outlines combined with Thumbs therefore opens with outlines.
		/// </summary>
		private static PageMode GetPageMode(DisplayMode displayMode)
		{
			if ((displayMode & DisplayMode.FullScreen) != 0)
			{
				return PageMode.FullScreen;
			}
			if ((displayMode & DisplayMode.Outlines) != 0)
			{
				return PageMode.UseOutlines;
			}
			if ((displayMode & DisplayMode.Thumbs) != 0)
			{
				return PageMode.UseThumbnail;
			}
			if ((displayMode & DisplayMode.None) != 0)
			{
				return PageMode.UseNone;
			}
			else
				return PageMode.Default;
		}

		/// <summary>
		/// PDF/A-1 maps to 1.4, PDF/A-2, PDF/A-3 and PDF/UA-1 to 1.7, and PDF/A-4 and PDF/UA-2 to
		/// 2.0. Unknown values fall back to 1.4.
		/// </summary>
		private static string GetPdfVersion(PdfVersion pdfVersion)
		{
			switch (pdfVersion)
			{
				case PdfVersion.Pdf11:
					return "1.1";
				case PdfVersion.Pdf12:
					return "1.2";
				case PdfVersion.Pdf13:
					return "1.3";
				case PdfVersion.Pdf14:
				case PdfVersion.PDFA1b:
				case PdfVersion.PDFA1a:
					return "1.4";
				case PdfVersion.Pdf15:
					return "1.5";
				case PdfVersion.Pdf16:
					return "1.6";
				case PdfVersion.Pdf17:
				case PdfVersion.PDFA2b:
				case PdfVersion.PDFA2u:
				case PdfVersion.PDFA2a:
				case PdfVersion.PDFA3b:
				case PdfVersion.PDFA3u:
				case PdfVersion.PDFA3a:
				case PdfVersion.PDFUA1:
					return "1.7";
				case PdfVersion.Pdf20:
				case PdfVersion.PDFA4:
				case PdfVersion.PDFA4e:
				case PdfVersion.PDFA4f:
				case PdfVersion.PDFUA2:
					return "2.0";
				default:
					return "1.4";
			}
		}

		/// <summary>
		/// Non-PDF/A versions, including both PDF/UA versions, get no PDF/A conformance level.
		/// </summary>
		private static PdfAConformanceLevel GetConformanceLevel(PdfVersion pdfVersion)
		{
			switch (pdfVersion)
			{
				case PdfVersion.PDFA1a:
					return PdfAConformanceLevel.A1a;
				case PdfVersion.PDFA1b:
					return PdfAConformanceLevel.A1b;
				case PdfVersion.PDFA2a:
					return PdfAConformanceLevel.A2a;
				case PdfVersion.PDFA2b:
					return PdfAConformanceLevel.A2b;
				case PdfVersion.PDFA2u:
					return PdfAConformanceLevel.A2u;
				case PdfVersion.PDFA3a:
					return PdfAConformanceLevel.A3a;
				case PdfVersion.PDFA3b:
					return PdfAConformanceLevel.A3b;
				case PdfVersion.PDFA3u:
					return PdfAConformanceLevel.A3u;
				case PdfVersion.PDFA4:
					return PdfAConformanceLevel.A4;
				case PdfVersion.PDFA4e:
					return PdfAConformanceLevel.A4e;
				case PdfVersion.PDFA4f:
					return PdfAConformanceLevel.A4f;
				default:
					return PdfAConformanceLevel.None;
			}
		}

		/// <summary>
		/// Each allowed flag adds one editing right; a value with none of these flags gives
		/// EditingPermissions.None.
		/// </summary>
		private static EditingPermissions GetEditingPermissions(PdfPermissions permissions)
		{
			var result = EditingPermissions.None;

			if ((permissions & PdfPermissions.AllowAssembly) != 0)
			{
				result |= EditingPermissions.Documents;
			}

			if ((permissions & PdfPermissions.AllowFillIn) != 0)
			{
				result |= EditingPermissions.Forms;
			}

			if ((permissions & PdfPermissions.AllowModifyAnnotations) != 0)
			{
				result |= EditingPermissions.Annotations;
			}

			if ((permissions & PdfPermissions.AllowModifyContents) != 0)
			{
				result |= EditingPermissions.ModifyContent;
			}

			return result;
		}

		private static PrintingPermissions GetPrintingPermissions(PdfPermissions permissions)
		{
			return (permissions & PdfPermissions.AllowPrint) != 0
				? PrintingPermissions.Print
				: PrintingPermissions.NotAllowed;
		}

		/// <summary>
		/// Splits keywords on commas or semicolons, keeps double-quoted groups whole, trims each
		/// keyword, and strips one pair of surrounding quotes. For example, red; "x, y" gives "red"
		/// and "x, y". Input of blanks or separators only gives no keywords.
		/// </summary>
		private static IEnumerable<string> ParseKeywords(string keywords)
		{
			if (string.IsNullOrWhiteSpace(keywords))
			{
				return Enumerable.Empty<string>();
			}
			Regex regex = new Regex("(?:^|[,;]\\s*)(?<keyword>(?:[\"][^\"]+[\"])+|(?:[^,;])+)|(?:[^,;])(?:[,;]|$)",
				RegexOptions.Compiled);
			// When the pattern finds nothing, the whole string, trimmed of separators and spaces,
			// is used as a single keyword if anything is left.
			if (false == regex.IsMatch(keywords))
			{
				var value = keywords.Trim(',', ';', ' ');
				return string.IsNullOrWhiteSpace(value) ? Enumerable.Empty<string>() : new[] { value };
			}

			return regex.Matches(keywords)
						.Cast<Match>()
						.Select(x => x.Groups["keyword"].Value)
						.Select(x => x.Trim())
						.Select(x => x.IndexOf('"') == 0 && x.LastIndexOf('"') == x.Length - 1 ? x.Substring(1, x.Length - 2) : x);

		}

		/// <summary>
		/// Builds the signature field and its visible stamp. The page index is 1-based and clamped:
		/// 0 or less picks the first page, and 7 on a 5-page document picks index 4. Hidden stamps
		/// get an empty rectangle. Visible ones get an appearance in field-local points, with the
		/// image drawn best-fit in its rectangle and the text aligned to the bottom of its own
		/// rectangle.
		/// </summary>
		private SignatureField CreateSignatureField(GcPdfDocument doc, SignatureStamp stamp, bool convertToOpaque)
		{
			var signatureField = new SignatureField();
			var pageIndex = stamp.PageIndex >= 1 ? stamp.PageIndex - 1 : 0;
			pageIndex = pageIndex > doc.Pages.Count - 1 ? doc.Pages.Count - 1 : pageIndex;

			signatureField.Widget.Page = doc.Pages[pageIndex];

			if (stamp.VisibilityType == VisibilityType.Hidden)
			{
				signatureField.Widget.Rect = new RectangleF(0, 0, 0, 0);
			}
			else
			{
				signatureField.Widget.Rect = new RectangleF(
					stamp.Bounds.X * 72f,
					stamp.Bounds.Y * 72f,
					stamp.Bounds.Width * 72f,
					stamp.Bounds.Height * 72f);

				// Create appearance stream
				var signatureBounds = new RectangleF(0, 0, signatureField.Widget.Rect.Width, signatureField.Widget.Rect.Height);
				var signatureAppearance = new FormXObject(doc, signatureBounds);

				if (stamp.VisibilityType == VisibilityType.ImageText ||
					stamp.VisibilityType == VisibilityType.Image)
				{
					if ((stamp.ImageBytes?.Length ?? 0) > 0)
					{
						var signatureImageBounds = new RectangleF(
							stamp.ImageRectangle.X * 72f,
							stamp.ImageRectangle.Y * 72f,
							stamp.ImageRectangle.Width * 72f,
							stamp.ImageRectangle.Height * 72f);

						var image = ToGcImage(stamp.ImageBytes, convertToOpaque);
						if (image != null)
						{
							var align = new ImageAlign
							{
								AlignHorz = ConvertImageAlignment(stamp.ImageAlignment),
								AlignVert = ImageAlignVert.Center,
								BestFit = true,
							};
							signatureAppearance.Graphics.DrawImage(image, signatureImageBounds, signatureImageBounds, align);
						}
					}
				}

				// The appearance is assigned before the text is drawn; the text is drawn into the
				// same object and still ends up in the stamp.
				signatureField.Widget.AppearanceStreams.Normal.Default = signatureAppearance;

				if (stamp.VisibilityType == VisibilityType.ImageText ||
					stamp.VisibilityType == VisibilityType.Text)
				{
					var signatureTextBounds = new RectangleF(
						stamp.TextRectangle.X * 72f,
						stamp.TextRectangle.Y * 72f,
						stamp.TextRectangle.Width * 72f,
						stamp.TextRectangle.Height * 72f);

					var textFormat = new TextFormat
					{
						ForeColor = stamp.TextColor,
						FontSize = stamp.Font.Size,
						FontBold = stamp.Font.Bold,
						Underline = stamp.Font.Underline,
						Strikethrough = stamp.Font.Strikeout,
						FontItalic = stamp.Font.Italic
					};
					var fonts = Fonts?.GetFonts(stamp.Font);
					if (fonts != null && fonts.Count > 0)
					{
						textFormat.Font = fonts[0];
					}
					else
					{
						// Without a factory font, the font's original name is preferred over its
						// display name.
						textFormat.FontName = string.IsNullOrEmpty(stamp.Font.OriginalFontName) ? stamp.Font.Name : stamp.Font.OriginalFontName;
					}
					var textLayout = new TextLayout(signatureAppearance.Graphics.Resolution)
					{
						FontCollection = fonts,
						ParagraphAlignment = ParagraphAlignment.Far,
						TextAlignment = ConvertTextAlignment(stamp.TextAlignment),
						MaxWidth = signatureTextBounds.Width,
						MaxHeight = signatureTextBounds.Height
					};
					if (Fonts != null)
					{
						textLayout.FontFallbackScope = Fonts.Scope;
					}
					textLayout.Append(stamp.Text, textFormat);
					signatureAppearance.Graphics.DrawTextLayout(textLayout, signatureTextBounds.Location);
				}
			}

			return signatureField;
		}

		/// <summary>
		/// Normalises the bytes to one of the four listed formats before loading them into a
		/// licensed GcBitmap. When conversion yields no stream, null is returned and no image is
		/// drawn. The stream is rewound before loading. PDF/A-1 images are flattened onto white.
		/// </summary>
		private static GrapeCity.Documents.Drawing.IImage ToGcImage(byte[] imageBytes, bool convertToOpaque)
		{
			var imageConverter = new GcImageConverterService(null);
			var imageData = imageConverter.Convert(new MemoryStream(imageBytes), new[]
			{
				ImageFormat.Png,
				ImageFormat.Bmp,
				ImageFormat.Gif,
				ImageFormat.Jpeg
			}, true);
			if (imageData.MemoryStream == null)
			{
				return null;
			}
			imageData.MemoryStream.Position = 0;
			var bitmap = new GcBitmap();
			bitmap.ApplyLicenseKey(LicenseKey);
			bitmap.Load(imageData.MemoryStream);
			if (convertToOpaque)
			{
				bitmap.ConvertToOpaque(Color.White);
			}
			return bitmap;
		}

		/// <summary>
		/// Right and any unrecognised alignment both map to right.
		/// </summary>
		private static ImageAlignHorz ConvertImageAlignment(Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.Center:
					return ImageAlignHorz.Center;
				case Alignment.Left:
					return ImageAlignHorz.Left;
				case Alignment.Right:
				default:
					return ImageAlignHorz.Right;
			}
		}

		/// <summary>
		/// Left maps to Leading; Right and any unrecognised value map to Trailing.
		/// </summary>
		private static GrapeCity.Documents.Text.TextAlignment ConvertTextAlignment(Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.Center:
					return GrapeCity.Documents.Text.TextAlignment.Center;
				case Alignment.Left:
					return GrapeCity.Documents.Text.TextAlignment.Leading;
				case Alignment.Right:
				default:
					return GrapeCity.Documents.Text.TextAlignment.Trailing;
			}
		}

		/// <summary>
		/// Collects the signer details, optional timestamp server and digest algorithm into GcPdf
		/// signature properties. Unlisted digest values keep SHA-1. SignatureAppearance stays null
		/// because the visible stamp is already on the field's widget. A signing time that fails
		/// invariant-culture parsing is ignored, and parsed times without a zone are taken as
		/// local.
		/// </summary>
		private static SignatureProperties CreateSignatureProperties(PdfSignature signingInfo)
		{
			var tsaUrl = signingInfo.TimeStamp.ServerUrl == null ? null : signingInfo.TimeStamp.ServerUrl.ToString();
			var tsaPassword = signingInfo.TimeStamp.Password ?? string.Empty;
			var tsaUserName = signingInfo.TimeStamp.UserName ?? string.Empty;
			var hashOid = OID.HashAlgorithms.SHA1;
			switch (signingInfo.SignatureDigestAlgorithm)
			{
				case SignatureDigestAlgorithm.Sha256:
					hashOid = OID.HashAlgorithms.SHA256;
					break;
				case SignatureDigestAlgorithm.Sha384:
					hashOid = OID.HashAlgorithms.SHA384;
					break;
				case SignatureDigestAlgorithm.Sha512:
					hashOid = OID.HashAlgorithms.SHA512;
					break;
			}

			var signatureBuilder = new Pkcs7SignatureBuilder(signingInfo.Certificate,
				Pkcs7SignatureBuilder.SignatureFormat.SignatureWithContentPkcs7,
				null)
			{
				Format = signingInfo.SignatureFormat,
				HashAlgorithm = hashOid,
			};
			// On runtimes with a major version below 5, non-SHA-1 digests are computed through
			// HashGenerator.
			if (hashOid.ID != OID.HashAlgorithms.SHA1.ID && Environment.Version.Major < 5)
			{
				signatureBuilder.SignatureGenerator = GetSignatureGenerator(signatureBuilder);
			}
			var result = new SignatureProperties
			{
				ContactInfo = signingInfo.ContactInfo ?? string.Empty,
				Location = signingInfo.Location ?? string.Empty,
				Reason = signingInfo.Reason ?? string.Empty,
				TimeStamp = tsaUrl == null ? null : new TimeStamp(tsaUrl, tsaUserName, tsaPassword,
					null),
				DocumentAccessPermissions =
					ConvertCertificationLevel(signingInfo.SignatureCertificationLevel),
				SignatureBuilder = signatureBuilder,
				SignatureAppearance = null
			};

			if (!string.IsNullOrEmpty(signingInfo.SignerName))
			{
				result.SignerName = signingInfo.SignerName;
			}
			if (!string.IsNullOrEmpty(signingInfo.SigningDateTime) &&
				DateTime.TryParse(signingInfo.SigningDateTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal,
					out var dt))
			{
				result.SigningDateTime = dt;
			}
			return result;
		}

		/// <summary>
		/// A separate non-inlined method means HashGenerator is referenced only when this branch
		/// actually runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IPkcs7SignatureGenerator GetSignatureGenerator(Pkcs7SignatureBuilder builder)
		{
			return new HashGenerator(builder);
		}

		/// <summary>
		/// A null or unlisted level returns null, which leaves no access permissions on the
		/// signature.
		/// </summary>
		private static AccessPermissions? ConvertCertificationLevel(CertificationLevel? permissions)
		{
			switch (permissions)
			{
				case CertificationLevel.FormFilling:
					return AccessPermissions.FillForms;

				case CertificationLevel.FormFillingAnnotations:
					return AccessPermissions.FillVisibleFormFields;

				case CertificationLevel.NoChangesAllowed:
					return AccessPermissions.AppendOnly;

				default:
					return null;
			}
		}

		/// <summary>
		/// Settings fixed for the lifetime of an exporter; only the line-breaking algorithm is
		/// read, by the constructor.
		/// </summary>
		public struct ExportSettings
		{
			public LineBreakingAlgorithm LineBreaking;
		}
    }
}
