using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PdfVersion;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its callers (PdfRender, PdfRender.PdfOutlines, PsPages, PdfExport): the
	/// document outline. Every bookmark is a top-level outline item, written as consecutive objects right
	/// after the /Outlines dictionary (PdfOutlines gives /First and /Last from that run).
	/// </summary>
	internal sealed class PdfBookmarks
	{
		private readonly List<Entry> _entries = new List<Entry>();

		/// <summary>Number of bookmarks added.</summary>
		public int Count
		{
			get { return _entries.Count; }
		}

		/// <summary>Number of outline item objects that Write emits.</summary>
		public int ObjectCount
		{
			get { return _entries.Count; }
		}

		/// <summary>
		/// Adds a bookmark to the page with the zero-based output index <paramref name="pageIndex"/>;
		/// <paramref name="offset"/> is the distance from the page top in inches.
		/// </summary>
		public void Add(string label, int pageIndex, float offset)
		{
			_entries.Add(new Entry(label ?? string.Empty, pageIndex, offset, _entries.Count));
		}

		/// <summary>
		/// Puts the bookmarks in reading order (page, then offset, then the order they were added), so the
		/// outline lists them as they appear in the document.
		/// </summary>
		public void Prepare()
		{
			_entries.Sort((a, b) =>
			{
				int result = a.PageIndex.CompareTo(b.PageIndex);
				if (result == 0) result = a.Offset.CompareTo(b.Offset);
				return result != 0 ? result : a.Order.CompareTo(b.Order);
			});
		}

		/// <summary>
		/// Writes the outline items. <paramref name="pageIds"/> holds the object id of each output page;
		/// the destination is the bookmark's offset on that page.
		/// </summary>
		public void Write(PdfStreamWriter writer, int outlinesObjectId, PsPages pages, int[] pageIds, PdfVersion version)
		{
			int count = _entries.Count;
			if (count == 0)
				return;
			int firstId = writer.GetCurrentObjectID();
			for (int i = 0; i < count; i++)
			{
				Entry entry = _entries[i];
				writer.StartObj();
				writer.WriteLine("<<");
				writer.Write("/Title ");
				writer.WriteLiteralString(entry.Label.Length == 0 ? " " : entry.Label, true, version != PdfVersion.Pdf11 && version != PdfVersion.Pdf12);
				writer.WriteLine("/Parent {0} 0 R", outlinesObjectId);
				if (i > 0)
					writer.WriteLine("/Prev {0} 0 R", firstId + i - 1);
				if (i < count - 1)
					writer.WriteLine("/Next {0} 0 R", firstId + i + 1);
				if (entry.PageIndex >= 0 && entry.PageIndex < pageIds.Length)
				{
					float top = 0;
					if (entry.PageIndex < pages.Count)
					{
						PsPage page = pages[entry.PageIndex];
						top = (page.Size.Height - entry.Offset) * 72f / page.UserUnit;
					}
					writer.WriteLine("/Dest [{0} 0 R /XYZ 0 {1} 0]", pageIds[entry.PageIndex],
						Math.Max(0f, top).ToString("0.##", CultureInfo.InvariantCulture));
				}
				writer.WriteLine(">>");
				writer.EndObj();
			}
		}

		private sealed class Entry
		{
			public readonly string Label;
			public readonly int PageIndex;
			public readonly float Offset;
			public readonly int Order;

			public Entry(string label, int pageIndex, float offset, int order)
			{
				Label = label;
				PageIndex = pageIndex;
				Offset = offset;
				Order = order;
			}
		}
	}
}
