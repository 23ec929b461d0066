using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (Workbook3, NumberFormatItem, the FORMAT and XF records, StyleTable,
	/// WorkbookWriter): the workbook's number formats by BIFF8 format index. Indexes 0-49 hold the
	/// built-in formats; formats added by text get indexes from 164 on, the first index BIFF8 keeps for
	/// formats a file defines. Each NumberFormatItem holds one reference to its entry; as in the font and
	/// XF tables, an added format whose last reference goes is removed only while RuntimeOptimization
	/// is on.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class NumberFormatTable
	{
		/// <summary>
		/// The first format index a file defines; FORMAT records are written from here on.
		/// </summary>
		public const int FirstCustomIndex = 164;

		private static readonly string[] BuiltInFormats =
		{
			"General", "0", "0.00", "#,##0", "#,##0.00",
			"\"$\"#,##0_);(\"$\"#,##0)", "\"$\"#,##0_);[Red](\"$\"#,##0)",
			"\"$\"#,##0.00_);(\"$\"#,##0.00)", "\"$\"#,##0.00_);[Red](\"$\"#,##0.00)",
			"0%", "0.00%", "0.00E+00", "# ?/?", "# ??/??", "m/d/yyyy", "d-mmm-yy", "d-mmm", "mmm-yy",
			"h:mm AM/PM", "h:mm:ss AM/PM", "h:mm", "h:mm:ss", "m/d/yyyy h:mm",
			null, null, null, null, null, null, null, null, null, null, null, null, null, null,
			"#,##0_);(#,##0)", "#,##0_);[Red](#,##0)", "#,##0.00_);(#,##0.00)", "#,##0.00_);[Red](#,##0.00)",
			"_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_)", "_(\"$\"* #,##0_);_(\"$\"* (#,##0);_(\"$\"* \"-\"_);_(@_)",
			"_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)", "_(\"$\"* #,##0.00_);_(\"$\"* (#,##0.00);_(\"$\"* \"-\"??_);_(@_)",
			"mm:ss", "[h]:mm:ss", "mm:ss.0", "##0.0E+0", "@"
		};

		private readonly Hashtable byIndex = new Hashtable();
		private readonly Hashtable byFormat = new Hashtable();
		private readonly object syncRoot = new object();
		private int count;
		private bool runtimeOptimization;

		public NumberFormatTable()
		{
			for (int i = 0; i < BuiltInFormats.Length; i++)
			{
				if (BuiltInFormats[i] != null)
				{
					Store(new Entry(BuiltInFormats[i], i));
				}
			}
		}

		/// <summary>
		/// One past the highest index in use; indexes below it may be empty.
		/// </summary>
		public int Count => count;

		public bool RuntimeOptimization
		{
			get { return runtimeOptimization; }
			set { runtimeOptimization = value; }
		}

		/// <summary>
		/// The format at a format index; an index with no format gives an entry whose Format is null.
		/// </summary>
		public NumberFormatItem this[int index]
		{
			get
			{
				lock (syncRoot)
				{
					Entry entry = (Entry)byIndex[index] ?? new Entry(null, index);
					return new NumberFormatItem(this, entry);
				}
			}
		}

		/// <summary>
		/// The format with this text, added under the next free custom index when there is none.
		/// </summary>
		public NumberFormatItem this[string format]
		{
			get
			{
				lock (syncRoot)
				{
					return new NumberFormatItem(this, Find(format));
				}
			}
		}

		/// <summary>
		/// Puts a format read from a FORMAT record under the index the record gives, replacing what
		/// stood there, so the cells that name that index get this format.
		/// </summary>
		public void CreateReserveNumberFormat(string format, short index)
		{
			lock (syncRoot)
			{
				Entry old = (Entry)byIndex[(int)index];
				if (old != null && old.Format != null && byFormat[old.Format] == old)
				{
					byFormat.Remove(old.Format);
				}
				Entry entry = new Entry(format, index);
				entry.Reserved = true;
				Store(entry);
			}
		}

		internal void AddReference(Entry entry)
		{
			lock (syncRoot)
			{
				entry.Count++;
			}
		}

		/// <summary>
		/// Gives up one reference to the entry and returns the entry of the new text, with a
		/// reference taken on it.
		/// </summary>
		internal Entry ChangeFormat(Entry entry, string format)
		{
			lock (syncRoot)
			{
				Entry changed = Find(format);
				changed.Count++;
				Release(entry);
				return changed;
			}
		}

		private void Release(Entry entry)
		{
			entry.Count--;
			if (RuntimeOptimization && entry.Count <= 0 && !entry.Reserved && entry.Index >= FirstCustomIndex
			    && byIndex[entry.Index] == entry)
			{
				byIndex.Remove(entry.Index);
				if (entry.Format != null && byFormat[entry.Format] == entry)
				{
					byFormat.Remove(entry.Format);
				}
				count = 0;
				foreach (int index in byIndex.Keys)
				{
					count = Math.Max(count, index + 1);
				}
			}
		}

		private Entry Find(string format)
		{
			if (format == null)
			{
				throw new ArgumentNullException(nameof(format));
			}
			Entry entry = (Entry)byFormat[format];
			if (entry == null)
			{
				entry = new Entry(format, Math.Max(FirstCustomIndex, count));
				Store(entry);
			}
			return entry;
		}

		private void Store(Entry entry)
		{
			byIndex[entry.Index] = entry;
			if (entry.Format != null && !byFormat.ContainsKey(entry.Format))
			{
				byFormat.Add(entry.Format, entry);
			}
			count = Math.Max(count, entry.Index + 1);
		}

		/// <summary>
		/// One format: its text, its format index and the number of items that refer to it.
		/// </summary>
		internal sealed class Entry
		{
			public readonly string Format;
			public readonly int Index;
			public int Count;
			/// <summary>Read from a file: kept under its index for good.</summary>
			public bool Reserved;

			public Entry(string format, int index)
			{
				Format = format;
				Index = index;
			}

			public override int GetHashCode()
			{
				return Index;
			}
		}
	}
}
