/*
 * Collects table directory entries and serializes them as consecutive 16-byte records of tag,
 * checksum, offset and length, sorted by tag.
 */
using System;
using System.Collections.Generic;

using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
	internal class DirectoryBuilder
	{
		public sealed class DirEntry
		{
			/// <summary>
			/// Not readonly, so a checksum can still be set after Add and before BuildTable.
			/// </summary>
			public uint CheckSum;
			public readonly uint Length;

			public readonly uint Offset;

			public readonly uint Tag;

			public DirEntry(uint tag, uint checkSum, uint offset, uint length)
			{
				Tag = tag;
				CheckSum = checkSum;
				Offset = offset;
				Length = length;
			}
		}

		private readonly List<DirEntry> _dirList;

		public DirectoryBuilder()
		{
			_dirList = new List<DirEntry>();
		}

		public DirEntry this[int index]
		{
			get
			{
				return _dirList[index];
			}
		}

		public void Add(
			uint tag,
			uint checkSum,
			uint offset,
			uint length)
		{
			DirEntry dirEntry = new DirEntry(
				tag,
				checkSum,
				offset,
				length);
			_dirList.Add(dirEntry);
		}

		static int CompareDirEntry(DirEntry entry1, DirEntry entry2)
		{
			return entry1.Tag.CompareTo(entry2.Tag);
		}

		public byte[] BuildTable()
		{
			// Sorting happens in place, so after BuildTable the indexer returns entries in tag
			// order rather than in insertion order.
			_dirList.Sort(CompareDirEntry);
			int numRecord = _dirList.Count;
			// No header is written; with 3 entries the result is exactly 48 bytes.
			byte[] data = new byte[16*numRecord];
			int pos = 0;

			for (int i = 0; i < numRecord; ++i)
			{
				DirEntry entry = _dirList[i];
				Mot.SetULONG(data, pos, entry.Tag);
				pos += 4;
				Mot.SetULONG(data, pos, entry.CheckSum);
				pos += 4;
				Mot.SetULONG(data, pos, entry.Offset);
				pos += 4;
				Mot.SetULONG(data, pos, entry.Length);
				pos += 4;
			}

            return data;
		}
	}
}
