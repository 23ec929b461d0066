using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using CalroRenamics.ZLib;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PdfVersion;
using ImageInterpolation = GrapeCity.ActiveReports.Export.Pdf.Enums.ImageInterpolation;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its callers (PsPages, PdfPath, PdfPatternCache, PdfBookmarks, PdfExport):
	/// one PDF page. Drawing calls record content-stream operators (coordinates in inches from the top-left
	/// corner, turned into points from the bottom-left corner); the records can be saved to and reloaded from
	/// a temp stream (PsPages' memory optimization). PsPages then writes the page in two steps:
	/// WritePageInfo writes the /Page object and numbers the page's own objects (content stream, resources)
	/// and the image objects it is first to use; WriteContent writes those objects with exactly those numbers.
	/// </summary>
	internal sealed class PsPage : IDisposable
	{
		// PDF viewers limit a page side to 14400 default units (200 inches); bigger pages need /UserUnit (PDF 1.6).
		private const float MaxPageUnits = 14400f;

		private readonly Guid _id;
		private readonly bool _isTagged;
		private List<string> _items = new List<string>();
		private List<int> _images = new List<int>();
		private bool _hasMarkedContent;
		private List<Link> _links = new List<Link>();

		public PsPage(Guid id, bool isTagged)
		{
			_id = id;
			_isTagged = isTagged;
			UserUnit = 1f;
		}

		public Guid ID
		{
			get { return _id; }
		}

		/// <summary>Page size in inches.</summary>
		public SizeF Size { get; private set; }

		/// <summary>Size of one PDF unit in points (1 unless the page is too big for plain units).</summary>
		public float UserUnit { get; private set; }

		/// <summary>Offset of the saved records in the PsPages temp stream.</summary>
		public long TempFilePosition { get; set; }

		/// <summary>Size in bytes of the saved records in the PsPages temp stream.</summary>
		public int TempFileSize { get; set; }

		public void SetPageSize(SizeF size, PdfVersion version)
		{
			Size = size;
			float largest = Math.Max(size.Width, size.Height) * 72f;
			UserUnit = largest > MaxPageUnits && version >= PdfVersion.Pdf16 ? largest / MaxPageUnits : 1f;
		}

		#region drawing

		public void SaveState()
		{
			_items.Add("q");
		}

		public void RestoreState()
		{
			_items.Add("Q");
		}

		/// <summary>Opens a marked-content sequence that a structure element refers to by <paramref name="mcid"/>.</summary>
		public void BeginMarkedContent(string tag, int mcid)
		{
			_hasMarkedContent = true;
			_items.Add(string.Format(CultureInfo.InvariantCulture, "/{0} <</MCID {1}>> BDC", tag, mcid));
		}

		public void EndMarkedContent()
		{
			_items.Add("EMC");
		}

		public void IntersectClip(RectangleF rect)
		{
			_items.Add(Rectangle(rect) + " re W n");
		}

		public void FillRect(Color color, RectangleF rect)
		{
			if (color.A == 0) return;
			_items.Add("q " + FillColor(color) + " " + Rectangle(rect) + " re f Q");
		}

		public void FillEllipse(Color color, RectangleF rect)
		{
			if (color.A == 0) return;
			_items.Add("q " + FillColor(color) + " " + Ellipse(rect) + " f Q");
		}

		public void DrawLine(Color color, float x1, float y1, float x2, float y2, float width)
		{
			DrawLine(color, x1, y1, x2, y2, DashStyle.Solid, width);
		}

		/// <summary>Draws a line; <paramref name="width"/> is the pen width in inches.</summary>
		public void DrawLine(Color color, float x1, float y1, float x2, float y2, DashStyle style, float width)
		{
			if (color.A == 0) return;
			_items.Add("q " + Stroke(color, style, width) + " " + Point(x1, y1) + " m " + Point(x2, y2) + " l S Q");
		}

		/// <summary>Draws a rectangle outline; the coordinates and <paramref name="width"/> are in inches.</summary>
		public void DrawRect(Color color, float x, float y, float width, float height, DashStyle style, float penWidth)
		{
			if (color.A == 0) return;
			_items.Add("q " + Stroke(color, style, penWidth) + " " + Rectangle(new RectangleF(x, y, width, height)) + " re S Q");
		}

		public void DrawEllipse(Color color, float x, float y, float width, float height, DashStyle style, float penWidth)
		{
			if (color.A == 0) return;
			_items.Add("q " + Stroke(color, style, penWidth) + " " + Ellipse(new RectangleF(x, y, width, height)) + " S Q");
		}

		/// <summary>
		/// Fills a rounded rectangle; <paramref name="cornerWidth"/> and <paramref name="cornerHeight"/> are the size of
		/// the corner ellipse (equal to the rectangle's size, the shape is an ellipse).
		/// </summary>
		public void FillRoundRect(Color color, RectangleF rect, float cornerWidth, float cornerHeight)
		{
			if (color.A == 0) return;
			float rx = cornerWidth / 2, ry = cornerHeight / 2;
			_items.Add("q " + FillColor(color) + " " + RoundRect(rect, rx, ry, rx, ry, rx, ry, rx, ry) + " f Q");
		}

		public void DrawRoundRect(Color color, RectangleF rect, float cornerWidth, float cornerHeight, DashStyle style, float penWidth)
		{
			if (color.A == 0) return;
			float rx = cornerWidth / 2, ry = cornerHeight / 2;
			_items.Add("q " + Stroke(color, style, penWidth) + " " + RoundRect(rect, rx, ry, rx, ry, rx, ry, rx, ry) + " S Q");
		}

		/// <summary>Fills a rectangle whose corners have their own radii (vertical, then horizontal radius of each corner).</summary>
		public void DrawFillRoundRectEx(Color color, RectangleF rect, float yTopLeft, float xTopLeft, float yTopRight, float xTopRight,
			float yBottomRight, float xBottomRight, float yBottomLeft, float xBottomLeft)
		{
			if (color.A == 0) return;
			_items.Add("q " + FillColor(color) + " " + RoundRect(rect, xTopLeft, yTopLeft, xTopRight, yTopRight, xBottomRight, yBottomRight, xBottomLeft, yBottomLeft) + " f Q");
		}

		public void DrawRoundRectEx(Color color, RectangleF rect, float yTopLeft, float xTopLeft, float yTopRight, float xTopRight,
			float yBottomRight, float xBottomRight, float yBottomLeft, float xBottomLeft, DashStyle style, float penWidth)
		{
			if (color.A == 0) return;
			_items.Add("q " + Stroke(color, style, penWidth) + " " + RoundRect(rect, xTopLeft, yTopLeft, xTopRight, yTopRight, xBottomRight, yBottomRight, xBottomLeft, yBottomLeft) + " S Q");
		}

		/// <summary>
		/// Places a link over <paramref name="rect"/>: to the output page <paramref name="pageIndex"/> when it is not
		/// negative, else to the URI <paramref name="link"/>. <paramref name="structItem"/> is the Link element of
		/// the structure tree (null when the document is not tagged).
		/// </summary>
		public void PlaceHyperlink(object structItem, RectangleF rect, string link, int pageIndex)
		{
			_links.Add(new Link { Rect = rect, Uri = link, PageIndex = pageIndex, StructItem = structItem });
		}

		/// <summary>
		/// Draws an image scaled into <paramref name="rect"/>; <paramref name="key"/> lets the image cache reuse
		/// the entry of an image that was already added under that key.
		/// </summary>
		public void DrawImage(PdfRender render, Image image, int key, RectangleF rect)
		{
			AddImage(render.ImageCache.Add(image, render.ImageQuality, key), rect);
		}

		private void AddImage(int cacheIndex, RectangleF rect)
		{
			if (!_images.Contains(cacheIndex))
				_images.Add(cacheIndex);
			_items.Add(string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} {2} cm /Im{3} Do Q",
				Units(rect.Width), Units(rect.Height), Point(rect.Left, rect.Bottom), cacheIndex));
		}

		private string Units(float inches)
		{
			return (inches * 72f / UserUnit).ToString("0.###", CultureInfo.InvariantCulture);
		}

		private string Point(float x, float y)
		{
			return Units(x) + " " + Units(Size.Height - y);
		}

		private string Rectangle(RectangleF rect)
		{
			return Point(rect.Left, rect.Bottom) + " " + Units(rect.Width) + " " + Units(rect.Height);
		}

		private static string FillColor(Color color)
		{
			return ColorComponents(color) + " rg";
		}

		private string Stroke(Color color, DashStyle style, float width)
		{
			var result = new StringBuilder(ColorComponents(color)).Append(" RG ").Append(Units(width)).Append(" w");
			// Dash lengths are multiples of the line width, as in GDI+.
			string w = Units(Math.Max(width, 1f / 72f));
			switch (style)
			{
				case DashStyle.Dash:
					result.AppendFormat(" [{0} {1}] 0 d", Multiply(w, 3), w);
					break;
				case DashStyle.Dot:
					result.AppendFormat(" [{0} {0}] 0 d", w);
					break;
				case DashStyle.DashDot:
					result.AppendFormat(" [{0} {1} {1} {1}] 0 d", Multiply(w, 3), w);
					break;
				case DashStyle.DashDotDot:
					result.AppendFormat(" [{0} {1} {1} {1} {1} {1}] 0 d", Multiply(w, 3), w);
					break;
			}
			return result.ToString();
		}

		private static string Multiply(string number, float factor)
		{
			return (float.Parse(number, CultureInfo.InvariantCulture) * factor).ToString("0.###", CultureInfo.InvariantCulture);
		}

		private static string ColorComponents(Color color)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###}", color.R / 255f, color.G / 255f, color.B / 255f);
		}

		/// <summary>A rectangle with elliptic corners (each radius at most half the side) as a closed path.</summary>
		private string RoundRect(RectangleF r, float xTL, float yTL, float xTR, float yTR, float xBR, float yBR, float xBL, float yBL)
		{
			const float k = 0.5522848f;
			float hw = r.Width / 2, hh = r.Height / 2;
			xTL = Math.Min(xTL, hw); yTL = Math.Min(yTL, hh); xTR = Math.Min(xTR, hw); yTR = Math.Min(yTR, hh);
			xBR = Math.Min(xBR, hw); yBR = Math.Min(yBR, hh); xBL = Math.Min(xBL, hw); yBL = Math.Min(yBL, hh);
			float l = r.Left, t = r.Top, ri = r.Right, b = r.Bottom;
			var sb = new StringBuilder();
			sb.Append(Point(l + xTL, t)).Append(" m ");
			sb.Append(Point(ri - xTR, t)).Append(" l ");
			sb.Append(Point(ri - xTR + xTR * k, t)).Append(' ').Append(Point(ri, t + yTR - yTR * k)).Append(' ').Append(Point(ri, t + yTR)).Append(" c ");
			sb.Append(Point(ri, b - yBR)).Append(" l ");
			sb.Append(Point(ri, b - yBR + yBR * k)).Append(' ').Append(Point(ri - xBR + xBR * k, b)).Append(' ').Append(Point(ri - xBR, b)).Append(" c ");
			sb.Append(Point(l + xBL, b)).Append(" l ");
			sb.Append(Point(l + xBL - xBL * k, b)).Append(' ').Append(Point(l, b - yBL + yBL * k)).Append(' ').Append(Point(l, b - yBL)).Append(" c ");
			sb.Append(Point(l, t + yTL)).Append(" l ");
			sb.Append(Point(l, t + yTL - yTL * k)).Append(' ').Append(Point(l + xTL - xTL * k, t)).Append(' ').Append(Point(l + xTL, t)).Append(" c h");
			return sb.ToString();
		}

		/// <summary>The ellipse inside <paramref name="rect"/> as four Bézier arcs.</summary>
		private string Ellipse(RectangleF rect)
		{
			const float k = 0.5522848f;
			float rx = rect.Width / 2, ry = rect.Height / 2;
			float cx = rect.Left + rx, cy = rect.Top + ry;
			float ox = rx * k, oy = ry * k;
			var sb = new StringBuilder();
			sb.Append(Point(cx + rx, cy)).Append(" m ");
			sb.Append(Point(cx + rx, cy - oy)).Append(' ').Append(Point(cx + ox, cy - ry)).Append(' ').Append(Point(cx, cy - ry)).Append(" c ");
			sb.Append(Point(cx - ox, cy - ry)).Append(' ').Append(Point(cx - rx, cy - oy)).Append(' ').Append(Point(cx - rx, cy)).Append(" c ");
			sb.Append(Point(cx - rx, cy + oy)).Append(' ').Append(Point(cx - ox, cy + ry)).Append(' ').Append(Point(cx, cy + ry)).Append(" c ");
			sb.Append(Point(cx + ox, cy + ry)).Append(' ').Append(Point(cx + rx, cy + oy)).Append(' ').Append(Point(cx + rx, cy)).Append(" c h");
			return sb.ToString();
		}

		#endregion

		#region records

		/// <summary>Saves the recorded content to a new stream (see CreatePdfRecords).</summary>
		public Stream CreatePdfItemsStream()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(_items.Count);
			foreach (string item in _items)
				writer.Write(item);
			writer.Write(_images.Count);
			foreach (int image in _images)
				writer.Write(image);
			// Links keep their structure item in memory; only their geometry and target are saved.
			writer.Write(_links.Count);
			foreach (Link link in _links)
			{
				writer.Write(link.Rect.X);
				writer.Write(link.Rect.Y);
				writer.Write(link.Rect.Width);
				writer.Write(link.Rect.Height);
				writer.Write(link.Uri ?? string.Empty);
				writer.Write(link.PageIndex);
			}
			writer.Flush();
			return stream;
		}

		/// <summary>Reloads the content that was saved at TempFilePosition in <paramref name="storage"/>.</summary>
		public void CreatePdfRecords(Stream storage)
		{
			// A page that was never saved to the temp stream still holds its records.
			if (storage == null || TempFileSize == 0)
				return;
			var data = new byte[TempFileSize];
			storage.Position = TempFilePosition;
			int read = 0;
			while (read < data.Length)
			{
				int n = storage.Read(data, read, data.Length - read);
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}
			using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
			{
				int count = reader.ReadInt32();
				_items = new List<string>(count);
				for (int i = 0; i < count; i++)
					_items.Add(reader.ReadString());
				count = reader.ReadInt32();
				_images = new List<int>(count);
				for (int i = 0; i < count; i++)
					_images.Add(reader.ReadInt32());
				count = reader.ReadInt32();
				var structItems = _linkStructItems;
				_links = new List<Link>(count);
				for (int i = 0; i < count; i++)
				{
					var rect = new RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
					_links.Add(new Link { Rect = rect, Uri = reader.ReadString(), PageIndex = reader.ReadInt32(),
						StructItem = structItems != null && i < structItems.Count ? structItems[i] : null });
				}
			}
		}

		public void ClearPdfItems()
		{
			// Structure items cannot be saved to the temp stream, so they stay for the reload.
			if (_links.Count > 0)
				_linkStructItems = _links.ConvertAll(link => link.StructItem);
			_items = new List<string>();
			_images = new List<int>();
			_links = new List<Link>();
		}

		private List<object> _linkStructItems;

		private sealed class Link
		{
			public RectangleF Rect;
			public string Uri;
			public int PageIndex;
			public object StructItem;
		}

		#endregion

		#region writing

		/// <summary>Object numbers that WritePageInfo gave out and WriteContent fills.</summary>
		internal sealed class WriteState
		{
			public int PageId;
			public int ContentId;
			public int ResourcesId;
			/// <summary>Image cache indexes whose objects this page writes, with their first object number.</summary>
			public readonly List<KeyValuePair<int, int>> NewImages = new List<KeyValuePair<int, int>>();
			/// <summary>The /StructParent key of each link annotation (-1: none); kept here because the records may be reloaded.</summary>
			public readonly List<int> LinkStructParents = new List<int>();
		}

		/// <summary>
		/// Writes the /Page object. The page's own objects are numbered from <paramref name="objectId"/>:
		/// the content stream, the resources, the objects of images no earlier page wrote and the link annotations;
		/// <paramref name="extraObjectsCount"/> grows by the number of the image and annotation objects.
		/// </summary>
		public WriteState WritePageInfo(PdfStreamWriter writer, int pagesObjectId, int procSetObjectId, int firstFontObjectId,
			int firstPageId, int objectId, int pageIndex, Func<int, int> pageIdByIndex, PdfRenderContext context, ref int extraObjectsCount)
		{
			var state = new WriteState { ContentId = objectId, ResourcesId = objectId + 1 };
			int next = objectId + 2;
			foreach (int cacheIndex in _images)
			{
				if (context.GetImageResourceID(cacheIndex) != -1)
					continue;
				context.SetImageResourceID(cacheIndex, next);
				state.NewImages.Add(new KeyValuePair<int, int>(cacheIndex, next));
				int count = context.ImageCache[cacheIndex].ObjectCount;
				next += count;
				extraObjectsCount += count;
			}
			var linkIds = new List<int>();
			foreach (Link link in _links)
			{
				linkIds.Add(next++);
				extraObjectsCount++;
			}

			state.PageId = writer.StartObj();
			context.CurrentPageId = state.PageId;
			context.CurrentPageIndex = pageIndex;
			if (context.StructureTreeRoot != null)
				context.StructureTreeRoot.SetPageObjectId(pageIndex, state.PageId);
			writer.WriteLine("<<");
			writer.WriteLine("/Type /Page");
			writer.WriteLine("/Parent {0} 0 R", pagesObjectId);
			writer.WriteLine("/MediaBox [0 0 {0} {1}]", Units(Size.Width), Units(Size.Height));
			if (UserUnit != 1f)
				writer.WriteLine("/UserUnit {0}", UserUnit.ToString("0.####", CultureInfo.InvariantCulture));
			writer.WriteLine("/Contents {0} 0 R", state.ContentId);
			writer.WriteLine("/Resources {0} 0 R", state.ResourcesId);
			if (_links.Count > 0)
			{
				writer.Write("/Annots [");
				foreach (int linkId in linkIds)
					writer.Write(" {0} 0 R", linkId);
				writer.WriteLine(" ]");
				for (int i = 0; i < _links.Count; i++)
				{
					object structItem = _links[i].StructItem;
					state.LinkStructParents.Add(structItem != null && context.StructureTreeRoot != null
						? context.StructureTreeRoot.AddLinkAnnotation(structItem, linkIds[i], pageIndex) : -1);
				}
			}
			if (_isTagged)
				writer.WriteLine("/Tabs /S");
			// The structure tree's parent tree has one entry per page, keyed by the page index.
			if (_hasMarkedContent && context.StructureTreeRoot != null)
				writer.WriteLine("/StructParents {0}", pageIndex);
			writer.WriteLine(">>");
			writer.EndObj();
			return state;
		}

		/// <summary>Writes the objects that WritePageInfo numbered, in the same order.</summary>
		public void WriteContent(PdfStreamWriter writer, WriteState state, bool firstPage, int procSetObjectId, int firstFontObjectId,
			Func<int, int> pageIdByIndex, PdfRenderContext context)
		{
			if (writer.GetCurrentObjectID() != state.ContentId)
				throw new InvalidOperationException("Page objects are out of step with their numbers.");

			// content stream
			var content = new StringBuilder();
			foreach (string item in _items)
				content.Append(item).Append('\n');
			WriteStream(writer, Encoding.ASCII.GetBytes(content.ToString()), "", context.Compress);

			// resources
			writer.StartObj();
			writer.WriteLine("<<");
			writer.WriteLine("/ProcSet {0} 0 R", procSetObjectId);
			var fonts = new StringBuilder();
			foreach (PdfFonts.BaseFontId fontId in context.FontPool.BaseFontIds)
			{
				// Fonts that no text used write no objects.
				if (context.FontPool.GetBaseFont(fontId).GetDescriptorCount(context.WithCIDset) == 0)
					continue;
				fonts.AppendFormat(CultureInfo.InvariantCulture, "/F{0} {1} 0 R ", fontId.Id + 1,
					firstFontObjectId + context.FontPool.GetFontObjectId(fontId, context.WithCIDset));
			}
			if (fonts.Length > 0)
				writer.WriteLine("/Font << {0}>>", fonts.ToString());
			if (_images.Count > 0)
			{
				writer.Write("/XObject << ");
				foreach (int cacheIndex in _images)
					writer.Write("/Im{0} {1} 0 R ", cacheIndex, context.GetImageResourceID(cacheIndex));
				writer.WriteLine(">>");
			}
			writer.WriteLine(">>");
			writer.EndObj();

			foreach (KeyValuePair<int, int> image in state.NewImages)
				WriteImage(writer, context.ImageCache[image.Key], image.Value, context);

			for (int i = 0; i < _links.Count; i++)
				WriteLink(writer, _links[i], state.LinkStructParents[i], state.PageId, pageIdByIndex, context);
		}

		/// <summary>Writes a link annotation: a jump to another page, or a URI action.</summary>
		private void WriteLink(PdfStreamWriter writer, Link link, int structParent, int pageId, Func<int, int> pageIdByIndex, PdfRenderContext context)
		{
			writer.StartObj();
			writer.WriteLine("<<");
			writer.WriteLine("/Type /Annot /Subtype /Link");
			writer.WriteLine("/Rect [{0} {1}]", Point(link.Rect.Left, link.Rect.Bottom), Point(link.Rect.Right, link.Rect.Top));
			writer.WriteLine("/Border [0 0 0]");
			writer.WriteLine("/P {0} 0 R", pageId);
			// PDF/A wants annotations to print (flag 4).
			if (context.IsPdfA)
				writer.WriteLine("/F 4");
			if (structParent >= 0)
				writer.WriteLine("/StructParent {0}", structParent);
			if (context.IsPdfUA && !string.IsNullOrEmpty(link.Uri))
			{
				writer.Write("/Contents ");
				writer.WriteLiteralString(link.Uri, true);
			}
			if (link.PageIndex >= 0)
			{
				writer.WriteLine("/Dest [{0} 0 R /Fit]", pageIdByIndex(link.PageIndex));
			}
			else
			{
				writer.Write("/A << /S /URI /URI ");
				writer.WriteLiteralString(link.Uri ?? string.Empty, false, false);
				writer.WriteLine(" >>");
			}
			writer.WriteLine(">>");
			writer.EndObj();
		}

		/// <summary>Writes an image XObject, then its soft mask and its palette (objects id, id+1, ...).</summary>
		private static void WriteImage(PdfStreamWriter writer, PdfImageCache.ImageInfo info, int id, PdfRenderContext context)
		{
			int next = id + 1;
			int softMaskId = info.SoftMask != null ? next++ : -1;
			int paletteId = info.HasPalete ? next : -1;
			// The cache keeps JPEG bytes for everything it does not store as raw indexed rows.
			bool isJpeg = info.Data.Length > 1 && info.Data[0] == 0xFF && info.Data[1] == 0xD8;

			var dict = new StringBuilder();
			dict.AppendFormat(CultureInfo.InvariantCulture, "/Type /XObject /Subtype /Image /Width {0} /Height {1} ", (int)info.Size.Width, (int)info.Size.Height);
			if (info.IsMask)
			{
				dict.Append("/ImageMask true /BitsPerComponent 1 ");
			}
			else if (paletteId != -1 && !isJpeg)
			{
				dict.AppendFormat(CultureInfo.InvariantCulture, "/ColorSpace [/Indexed /DeviceRGB {0} {1} 0 R] /BitsPerComponent {2} ",
					info.Palette.Entries.Length - 1, paletteId, PdfImageCache.BitsPerSampleFromPixelFormat(info.PixelFormat));
			}
			else
			{
				dict.Append("/ColorSpace /DeviceRGB /BitsPerComponent 8 ");
			}
			if (softMaskId != -1)
				dict.AppendFormat(CultureInfo.InvariantCulture, "/SMask {0} 0 R ", softMaskId);
			if (context.ImageInterpolation != ImageInterpolation.None)
				dict.Append("/Interpolate true ");
			if (isJpeg)
				WriteStream(writer, info.Data, dict.Append("/Filter /DCTDecode").ToString(), false);
			else
				WriteStream(writer, info.Data, dict.ToString(), context.Compress);

			if (softMaskId != -1)
			{
				WriteStream(writer, info.SoftMask, string.Format(CultureInfo.InvariantCulture,
					"/Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceGray /BitsPerComponent 8 ",
					info.SoftMaskSize.Width, info.SoftMaskSize.Height), context.Compress);
			}

			if (paletteId != -1)
			{
				Color[] entries = info.Palette.Entries;
				var palette = new byte[entries.Length * 3];
				for (int i = 0; i < entries.Length; i++)
				{
					palette[i * 3] = entries[i].R;
					palette[i * 3 + 1] = entries[i].G;
					palette[i * 3 + 2] = entries[i].B;
				}
				WriteStream(writer, palette, "", false);
			}
		}

		/// <summary>Writes one stream object; <paramref name="dictionary"/> holds the entries besides /Length and the flate filter.</summary>
		private static void WriteStream(PdfStreamWriter writer, byte[] data, string dictionary, bool compress)
		{
			if (compress && data.Length > 0)
			{
				data = data.Compress();
				dictionary += (dictionary.Length > 0 && !dictionary.EndsWith(" ") ? " " : "") + "/Filter /FlateDecode";
			}
			writer.StartObj();
			writer.WriteLine("<<");
			if (dictionary.Length > 0)
				writer.WriteLine(dictionary.TrimEnd());
			writer.WriteLine("/Length {0}", data.Length);
			writer.WriteLine(">>");
			writer.WriteLine("stream");
			writer.Write(data);
			writer.WriteEndStreamLine();
			writer.EndObj();
		}

		#endregion

		public void Dispose()
		{
			ClearPdfItems();
		}
	}
}
