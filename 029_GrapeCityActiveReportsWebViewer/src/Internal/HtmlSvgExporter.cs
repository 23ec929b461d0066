/*
 * Exports a section document as one SVG file per page plus a JSON table of contents, writing each
 * through a caller-supplied stream factory. Export first maps every bookmark label to a base64
 * key, then renders the pages in the chosen range. Each page's links become invisible clickable
 * rectangles carrying a JSON action, and its images are swapped for data URIs at save time through
 * a registry shared with the custom renderer. Image resources gathered during rendering are shared
 * across pages and disposed once every page is written. ExportToc runs last and reuses the same
 * bookmark map to tag tree nodes with ids.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Svg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class HtmlSvgExporter
	{
		/// <summary>
		/// Prefix that marks an internal table-of-contents link. It is compared case-insensitively
		/// and stripped before a label is encoded.
		/// </summary>
		private const string ToCScheme = "toc://";
		/// <summary>
		/// Optional rewriter for external link targets; when it is null, ResolveHyperlink falls
		/// back to rejecting javascript URIs.
		/// </summary>
		private readonly Func<string, string> hyperlinkHandler;

		public HtmlSvgExporter(Func<string, string> onHyperlink)
		{
			this.hyperlinkHandler = onHyperlink;
		}

		public void Export(SectionDocument document, hs settings, Func<HtmlStreamInfo, HtmlStream> getOutStreamFn, Action<ht> progress)
		{
			// The map must exist before pages are exported, because page links are resolved
			// against it, and ExportToc reuses it afterwards.
			var bookmarksMap = HtmlSvgExporter.BuildBookmarksMap(document);
			this.ExportPages(document, settings, getOutStreamFn, progress, bookmarksMap);
			HtmlSvgExporter.ExportToc(document, getOutStreamFn, bookmarksMap);
		}

		/// <summary>
		/// Keys every bookmark by its '#'-prefixed encoded label; when two bookmarks share a label,
		/// the later one overwrites the earlier.
		/// </summary>
		private static Dictionary<string, Bookmark> BuildBookmarksMap(SectionDocument document)
		{
			var map = new Dictionary<string, Bookmark>();
			foreach (Bookmark bookmark in document.Bookmarks)
			{
				var key = HtmlSvgExporter.GetBookmarkKey(bookmark.Label);
				map[key] = bookmark;
			}

			return map;
		}

		private void ExportPages(SectionDocument document, hs settings, Func<HtmlStreamInfo, HtmlStream> getOutStream, Action<ht> progress, Dictionary<string, Bookmark> bookmarksMap)
		{
			// Image resources created by the renderer, kept across all pages and disposed only
			// after the last page is written.
			var resources = new Dictionary<int, IDisposable>();
			// One registry serves the whole export, so an image that appears on several pages
			// keeps a single placeholder id and data URI.
			var embeddedImages = new HtmlSvgExporter.EmbeddedImageRegistry();
			// pageIndex is 0-based and feeds the metadata comment and the file name. pageNumber is
			// the 1-based ordinal within the exported range, not the page's number in the full
			// document.
			int pageIndex = 0;
			int pageNumber = 1;
			
			
			foreach (IFilteredPage page in FilteredDocumentFactory.FilterByPageRange(FilteredDocumentFactory.ConvertToFilteredDocument(document), settings.PageRange).Pages)
			{
								
				// The page's SyncObj stays locked through rendering, link processing and writing,
				// so code that locks the same object never sees the page part-way through export.
				lock (page.SyncObj)
				{
					// Page dimensions are scaled by 96 to get pixels: a page 8.5 wide and 11 tall
					// becomes 816 by 1056.
					var pageSize = new SizeF(page.Width * 96, page.Height * 96);
					var links = new List<KeyValuePair<string, RectangleF>>();
					var dataUris = new Dictionary<string, string>();
					GcSvgDocument svgDocument;

					using (var gcSvgGraphics = new GcSvgGraphics(pageSize.Width, pageSize.Height))
					{
						// A per-page suffix keeps generated element ids distinct between pages;
						// the third exported page gets "_3".
						gcSvgGraphics.IDSuffix = $"_{pageNumber}";
						gcSvgGraphics.ApplyLicenseKey("YOUR_LICENSE_KEY");
						// Text must stay as text elements rather than paths, because bookmark ids
						// are attached to SvgTextElement children below.
						gcSvgGraphics.DrawTextAsPath = false;
						gcSvgGraphics.PreciseCharPositions = true;
						gcSvgGraphics.EmbedFonts = settings.EmbedFonts;

						// Rendering collects links through OnLink, fills resources, and records
						// image bytes in the registry through the custom renderer.
						page.Render(
							new HtmlSvgExporter.EmbeddedImageRenderer(
								graphics: gcSvgGraphics,
								fontCache: document.FontResolver != null ? new CustomDocumentFontsFactory(document.FontResolver) : null,
								settings: new GcCanvasItemRenderer.RendererSettings
								{
									Resources = resources,
									OnLink = (href, bounds) => links.Add(new KeyValuePair<string, RectangleF>(href, bounds)),
									LineBreaking = document.LineBreaking
								},
								embeddedImages: embeddedImages));
						svgDocument = gcSvgGraphics.ToSvgDocument();
						// Must run on the finished SVG tree before saving, so that SaveSvg knows
						// which placeholders to swap for data URIs.
						HtmlSvgExporter.ReplaceEmbeddedImages(svgDocument.RootSvg, embeddedImages, dataUris);
						// Each page bookmark takes the first direct child text element that has no
						// ID yet. Once assigned, that element no longer matches, so the next
						// bookmark gets the next one. When text elements run out, the remaining
						// bookmarks get no anchor. The ID is the encoded label without the '#'.
						foreach (Bookmark bookmark in page.Bookmarks)
						{
							var textElement = svgDocument.RootSvg.Children.OfType<SvgTextElement>().FirstOrDefault(element => string.IsNullOrEmpty(element.ID));
							if (textElement != null) textElement.ID = HtmlSvgExporter.GetBookmarkKey(bookmark.Label, false);
						}
					}

					if (links.Count > 0)
					{
						foreach (var pair in links)
						{
							var target = pair.Key;
							string action;
							// Table-of-contents targets become bookmark actions; links to labels
							// that are absent from the map are dropped.
							if (target.StartsWith(ToCScheme, StringComparison.InvariantCultureIgnoreCase))
							{
								var bookmarkKey = HtmlSvgExporter.GetBookmarkKey(target);
								Bookmark targetBookmark;
								if (!bookmarksMap.TryGetValue(bookmarkKey, out targetBookmark))
								{
									continue;
								}

								// Drops the '#' that GetBookmarkKey added, so the action carries
								// the bare encoded id.
								var bookmarkId = bookmarkKey.Substring(1);
								action = $"{{\"Type\":\"bookmark\",\"Target\":{{\"bookmark\":\"{HtmlSvgExporter.EscapeJsonString(bookmarkId)}\",\"pageNumber\":\"{targetBookmark.PageNumber}\"}}}}";
							}
							else
							{
								// An empty result drops the link. That happens for an empty
								// target, for a rejected URL, or when the handler returns nothing.
								var url = this.ResolveHyperlink(target);
								if (string.IsNullOrEmpty(url))
								{
									continue;
								}

								action = $"{{\"Type\":\"hyperlink\",\"Target\":\"{HtmlSvgExporter.EscapeJsonString(url)}\"}}";
							}

							var rectangle = pair.Value;
							var children = svgDocument.RootSvg.Children;
							// An invisible rectangle over the link area, appended after the drawn
							// content so it sits on top. The page's click target carries its
							// action in data-action.
							var svgRectElement = new SvgRectElement
							{
								X = new SvgLength(rectangle.X, SvgLengthUnits.Pixels),
								Y = new SvgLength(rectangle.Y, SvgLengthUnits.Pixels),
								Width = new SvgLength(rectangle.Width, SvgLengthUnits.Pixels),
								Height = new SvgLength(rectangle.Height, SvgLengthUnits.Pixels),
								FillOpacity = 0f,
								StrokeOpacity = 0f,
								StrokeWidth = SvgLength.Zero,
								CustomAttributes = new List<SvgCustomAttribute>
								{
									new SvgCustomAttribute("data-action", action),
									new SvgCustomAttribute("style", "cursor:pointer;")
								}
							};
							children.Add(svgRectElement);
						}
					}

					var children2 = svgDocument.RootSvg.Children;
					{
						var svgCommentElement = new SvgCommentElement();
						// The metadata uses the 0-based index before it is incremented, so the
						// first page gets pageindex 0 and is written as _page1.svg.
						svgCommentElement.Comment =
							"@ar.page.metadata { " + $"pageindex: {pageIndex}, " + $"width:\"{(int)pageSize.Width}px\", " +
							$"height:\"{(int)pageSize.Height}px\", " + "updateType: \"reload\", " + "delayedContent: true }";
						children2.Add(svgCommentElement);
						string uniqueName = $"_page{++pageIndex}.svg";
						var htmlStreamInfo = new HtmlStreamInfo(uniqueName, "image/svg+xml");
						// The stream returned by the factory is disposed after each page.
						using (var stream = getOutStream(htmlStreamInfo).Stream)
						{
							HtmlSvgExporter.SaveSvg(svgDocument, dataUris, stream);
						}
					}
					if (progress != null)
					{
						// Reports the 1-based ordinal of the page just written.
						progress(new ht(pageNumber));
					}
					pageNumber++;
				}
			}
			// Disposal waits until here because the same resource dictionary is handed to the
			// renderer for every page.
			foreach (IDisposable resource in resources.Values)
			{
				resource.Dispose();
			}
		}

		/// <summary>
		/// Writes the bookmark tree as .toc.json. It does nothing when the document has no
		/// bookmarks or the extracted tree has no children.
		/// </summary>
		private static void ExportToc(SectionDocument document, Func<HtmlStreamInfo, HtmlStream> getOutStream, Dictionary<string, Bookmark> bookmarksMap)
		{
			if (bookmarksMap.Count == 0)
			{
				return;
			}
			var root = co.ExtractBookmarks(document);
			if (root.Kids.Count == 0)
			{
				return;
			}
			foreach (var pair in bookmarksMap)
			{
				// Labels are backslash-separated paths: "Sales\East" walks to child "Sales" and
				// then to its child "East". A label whose path is not in the tree is skipped.
				var parts = pair.Value.Label.Split('\\');
				TocTreeNode node = root;
				bool notFound = false;
				string id;
				foreach (var t in parts)
				{
					var part = t;
					var kid = node.Kids.Where(k => k.Name == part).FirstOrDefault();
					if (kid == null)
					{
						notFound = true;
						break;
					}

					node = kid;
				}

				if (notFound)
				{
					continue;
				}

				// A leading '#' is stripped before encoding, so the node id is the encoded label
				// with no '#' prefix.
				id = pair.Value.Label;
				if (!string.IsNullOrEmpty(id) && id.StartsWith("#"))
				{
					id = id.Substring(1);
				}

				node.Id = HtmlSvgExporter.EncodeId(id);
			}
			
			using (var stream = getOutStream(new HtmlStreamInfo(".toc.json", "application/json")).Stream)
			using (var writer = new Utf8JsonWriter(stream))
			{
				// Serializes the whole tree, including nodes whose Id was never set.
				JsonSerializer.Serialize(writer, root);
			}
		}

		/// <summary>
		/// Returns the URL to place in a hyperlink action, or null or empty to drop the link.
		/// </summary>
		private string ResolveHyperlink(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}
			// In-document anchors are returned unchanged and bypass both the handler and the final
			// encoding.
			if (url.StartsWith("#"))
			{
				return url;
			}
			if (this.hyperlinkHandler != null)
			{
				url = this.hyperlinkHandler(url);
			}
			else
			{
				Uri uri;
				// Without a handler, absolute javascript-scheme URIs yield an empty string.
				// Uri.Scheme is lowercase, so any casing is caught. Relative or unparsable URLs
				// pass through.
				if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri)
				    && uri.IsAbsoluteUri
				    && uri.Scheme == "javascript")
				{
					return string.Empty;
				}
			}
			// A handler may return null or empty to suppress the link.
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}
			return hl.TryEncodeUrl(url);
		}

		private static bool IsTocLink(string link)
		{
			return link.StartsWith(HtmlSvgExporter.ToCScheme, StringComparison.InvariantCultureIgnoreCase);
		}

		private static string GetBookmarkKey(string label, bool withHash = true)
		{
			if (HtmlSvgExporter.IsTocLink(label))
			{
				label = label.Substring(HtmlSvgExporter.ToCScheme.Length);
			}
			var id = HtmlSvgExporter.EncodeId(label);
			if (!withHash)
			{
				return id;
			}
			return "#" + id;
		}

		private static string EncodeId(string value)
		{
			// Base64 of the label's bytes in Encoding.Default, so the id holds only base64
			// characters whatever the label contains.
			var id = Convert.ToBase64String(Encoding.Default.GetBytes(value));
			return id;
		}

		/// <summary>
		/// Walks the tree depth-first, pointing each bitmap-backed image at its placeholder id and
		/// recording that placeholder's data URI for SaveSvg. Images the registry cannot resolve
		/// keep their original reference.
		/// </summary>
		private static void ReplaceEmbeddedImages(SvgGraphicsElement element, EmbeddedImageRegistry registry, Dictionary<string, string> dataUris)
		{
			foreach (var child in element.Children)
			{
				var image = child as SvgImageElement;
				string placeholderId, dataUri;
				if (image != null && image.Href.ReferenceType == SvgReferenceType.Image && registry.TryGet(image.Href.Bitmap, out placeholderId, out dataUri))
				{
					image.Href = new SvgReference(placeholderId);
					dataUris[placeholderId] = dataUri;
				}
				var group = child as SvgGraphicsElement;
				if (group != null)
				{
					HtmlSvgExporter.ReplaceEmbeddedImages(group, registry, dataUris);
				}
			}
		}

		/// <summary>
		/// Writes the SVG straight to the stream when there are no placeholders. Otherwise it
		/// renders the SVG to a string and replaces each quoted, '#'-prefixed placeholder id with
		/// its data URI. Disposing the StreamWriter also disposes the output stream.
		/// </summary>
		private static void SaveSvg(GcSvgDocument document, Dictionary<string, string> dataUris, Stream output)
		{
			using (var streamWriter = new StreamWriter(output))
			{
				if (dataUris.Count == 0)
				{
					document.Save(streamWriter);
					return;
				}
				string text;
				using (var stringWriter = new HtmlSvgExporter.Utf8StringWriter())
				{
					document.Save(stringWriter);
					text = stringWriter.ToString();
				}
				foreach (var keyValuePair in dataUris)
				{
					text = text.Replace("\"#" + keyValuePair.Key + "\"", "\"" + keyValuePair.Value + "\"");
				}
				streamWriter.Write(text);
			}
		}

		/// <summary>
		/// Returns the JSON-escaped content without surrounding quotes, which is why callers place
		/// it between their own quotes.
		/// </summary>
		internal static string EscapeJsonString(string value)
		{
			return JsonEncodedText.Encode(value, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
		}

		/// <summary>
		/// A StringWriter that reports UTF-8 instead of its default UTF-16. Anything written from
		/// its Encoding, such as an XML declaration, then matches the UTF-8 StreamWriter the text
		/// ends up in.
		/// </summary>
		private sealed class Utf8StringWriter : StringWriter
		{
			public override Encoding Encoding
			{
				get
				{
					return Encoding.UTF8;
				}
			}
		}

		private sealed class EmbeddedImageRegistry
		{
			/// <summary>
			/// Raw bytes for each image the renderer produced, filled as pages render.
			/// </summary>
			private readonly Dictionary<IImage, byte[]> imageBytes = new Dictionary<IImage, byte[]>();

			/// <summary>
			/// Placeholder id and data URI for each image, created on the first lookup.
			/// </summary>
			private readonly Dictionary<IImage, KeyValuePair<string, string>> placeholders = new Dictionary<IImage, KeyValuePair<string, string>>();

			/// <summary>
			/// A fresh GUID for each registry keeps ids unlikely to collide with other ids in the
			/// SVG. Ids are this prefix plus 0, 1, 2 in order of first lookup.
			/// </summary>
			private readonly string idPrefix = "ar-image-" + Guid.NewGuid().ToString("N") + "-";

			public void Add(IImage image, byte[] bytes)
			{
				this.imageBytes[image] = bytes;
			}

			/// <summary>
			/// Returns false for a null image, an image with no recorded bytes, or bytes in an
			/// unrecognised format. Otherwise it creates the placeholder on the first call and
			/// returns the cached pair on later calls.
			/// </summary>
			public bool TryGet(IImage image, out string placeholderId, out string dataUri)
			{
				placeholderId = dataUri = null;
				if (image == null)
				{
					return false;
				}
				KeyValuePair<string, string> keyValuePair;
				if (!this.placeholders.TryGetValue(image, out keyValuePair))
				{
					byte[] bytes;
					if (!this.imageBytes.TryGetValue(image, out bytes))
					{
						return false;
					}
					var mimeType = HtmlSvgExporter.EmbeddedImageRegistry.DetectMimeType(bytes);
					if (mimeType == null)
					{
						return false;
					}
					keyValuePair = new KeyValuePair<string, string>(
						this.idPrefix + this.placeholders.Count.ToString(),
						"data:" + mimeType + ";base64," + Convert.ToBase64String(bytes));
					this.placeholders.Add(image, keyValuePair);
				}
				placeholderId = keyValuePair.Key;
				dataUri = keyValuePair.Value;
				return true;
			}

			/// <summary>
			/// Matches the leading bytes against the PNG, JPEG and GIF signatures and returns null
			/// for anything else, which leaves such images unembedded.
			/// </summary>
			private static string DetectMimeType(byte[] bytes)
			{
				if (bytes.Length > 3
				    && bytes[0] == 137
				    && bytes[1] == 80
				    && bytes[2] == 78
				    && bytes[3] == 71)
				{
					return "image/png";
				}
				if (bytes.Length > 2
				    && bytes[0] == 255
				    && bytes[1] == 216
				    && bytes[2] == 255)
				{
					return "image/jpeg";
				}
				if (bytes.Length > 2
				    && bytes[0] == 71
				    && bytes[1] == 73
				    && bytes[2] == 70)
				{
					return "image/gif";
				}
				return null;
			}
		}

		private sealed class EmbeddedImageRenderer : GcCanvasItemRenderer
		{
			/// <summary>
			/// The formats GetImageStream asks the converter for; they are the same three that
			/// DetectMimeType recognises.
			/// </summary>
			private static readonly ImageFormat[] AllowedFormats = new ImageFormat[]
			{
				ImageFormat.Png,
				ImageFormat.Jpeg,
				ImageFormat.Gif
			};

			private readonly GrapeCity.ActiveReports.Core.Document.IImageConverterService imageConverter;
			private readonly EmbeddedImageRegistry embeddedImages;

			public EmbeddedImageRenderer(GcGraphics graphics, IDocumentFontsFactory fontCache, GcCanvasItemRenderer.RendererSettings settings, EmbeddedImageRegistry embeddedImages)
				: base(graphics, fontCache, settings)
			{
				this.imageConverter = new GrapeCity.ActiveReports.Core.Document.Drawing.Gc.GcImageConverterService(fontCache);
				this.embeddedImages = embeddedImages;
			}

			/// <summary>
			/// Converts the image to an allowed format when possible. If the converter yields no
			/// stream, the original stream is used unchanged.
			/// </summary>
			protected override MemoryStream GetImageStream(ResourcedCanvasItem item)
			{
				var base2 = base.GetImageStream(item);
				var imageData = this.imageConverter.Convert(base2, HtmlSvgExporter.EmbeddedImageRenderer.AllowedFormats, false);
				if (imageData.MemoryStream == null)
				{
					return base2;
				}
				return imageData.MemoryStream;
			}

			/// <summary>
			/// Records the bytes of each image created, keyed by the image object, so
			/// ReplaceEmbeddedImages can find them later. Null images are not recorded.
			/// </summary>
			protected override IImage ToGcImage(MemoryStream stream)
			{
				var base2 = base.ToGcImage(stream);
				if (base2 != null)
				{
					this.embeddedImages.Add(base2, stream.ToArray());
				}
				return base2;
			}
		}
	}
}
