using System;
using System.Collections;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (Biff8Session, ExternalBookRecord, BiffWorkbookWriter, the EXTERNSHEET
	/// and EXTERNNAME records, ExternalReferenceManager through LinkTableBase): the BIFF8 link table -
	/// the SUPBOOK records (this workbook, another workbook with its sheet names, or add-in functions),
	/// the EXTERNNAME records of each, and the EXTERNSHEET list, whose entries (XTI: book, first sheet,
	/// last sheet) are what 3-D references and external names point at by index.
	/// </summary>
	internal sealed class ExternalBookTable : LinkTableBase
	{
		private const ushort DeletedSheetIndex = 0xFFFF;

		private readonly ArrayList supBooks = new ArrayList();
		private readonly ArrayList sheetEntries = new ArrayList();

		public IList SupBooks => supBooks;

		/// <summary>The EXTERNSHEET entries, in index order.</summary>
		public IList SheetEntries => sheetEntries;

		/// <summary>The link table a workbook's external reference data was built over.</summary>
		public static ExternalBookTable FromExternalDataBlock(ExternalReferenceManager externalData)
		{
			return externalData.BiffExternalData as ExternalBookTable ?? new ExternalBookTable();
		}

		public override string GetUniformString(int externSheetIndex, ISheetNameProvider provider)
		{
			return GetReference(externSheetIndex, provider).ToUniformString();
		}

		public override string GetName(int externSheetIndex, int nameIndex, ISheetNameProvider provider)
		{
			SheetEntry entry = (SheetEntry)sheetEntries[externSheetIndex];
			ExternalBook book = (ExternalBook)supBooks[entry.Book];
			return ((ExternalName)book.ExternNames[nameIndex - 1]).Name;
		}

		/// <summary>
		/// The external reference data over this table: one external sheet an EXTERNSHEET entry, with
		/// the external names of its book.
		/// </summary>
		public override ExternalReferenceManager ToExternalDataBlock(ISheetNameProvider provider)
		{
			ExternalReferenceManager result = new ExternalReferenceManager(provider);
			result.BiffExternalData = this;
			for (int index = 0; index < sheetEntries.Count; index++)
			{
				ExternalReference part = GetReference(index, provider);
				if (result.Sheets[part.ToUniformString()] != null)
				{
					continue;
				}
				ExternalSheet sheet = new ExternalSheet();
				sheet.BiffIndex = index;
				sheet.ExternalPart = part;
				sheet.UniformId = part.ToUniformString();
				ExternalBook book = (ExternalBook)supBooks[((SheetEntry)sheetEntries[index]).Book];
				for (int nameIndex = 0; nameIndex < book.ExternNames.Count; nameIndex++)
				{
					ExternalName source = (ExternalName)book.ExternNames[nameIndex];
					ExternalName name = new ExternalName(sheet);
					name.Name = source.Name;
					name.Formula = source.Formula;
					name.BiffIndex = nameIndex + 1;
					sheet.Names.Add(name);
				}
				result.Sheets.Add(sheet);
			}
			return result;
		}

		/// <summary>
		/// The EXTERNSHEET index of the sheet or sheet range, added when missing; -1 when a sheet of
		/// this workbook does not exist.
		/// </summary>
		public override int CreateExternalSheet(ExternalReference reference, ISheetNameProvider provider)
		{
			int book;
			int first;
			int last;
			if (IsThisBook(reference))
			{
				book = FindOrAddBook(ExternalBook.ThisBook);
				first = Array.IndexOf(provider.SheetNames, reference.Sheet1);
				last = Array.IndexOf(provider.SheetNames, reference.Sheet2);
				if (first < 0 || last < 0)
				{
					return -1;
				}
			}
			else
			{
				ExternalBook external = FindBook(reference.Workbook);
				if (external == null)
				{
					external = new ExternalBook(reference.Workbook);
					supBooks.Add(external);
				}
				book = supBooks.IndexOf(external);
				first = external.GetSheetIndex(reference.Sheet1);
				last = external.GetSheetIndex(reference.Sheet2);
			}
			for (int index = 0; index < sheetEntries.Count; index++)
			{
				SheetEntry entry = (SheetEntry)sheetEntries[index];
				if (entry.Book == book && entry.First == first && entry.Last == last)
				{
					return index;
				}
			}
			sheetEntries.Add(new SheetEntry(book, first, last));
			return sheetEntries.Count - 1;
		}

		/// <summary>
		/// Marks the entries of a deleted sheet of this workbook as pointing at no sheet; the index
		/// stays, so references keep it and read as #REF!.
		/// </summary>
		public override int DeleteExternalSheet(ExternalReference reference, ISheetNameProvider provider)
		{
			int first = Array.IndexOf(provider.SheetNames, reference.Sheet1);
			int result = -1;
			for (int index = 0; index < sheetEntries.Count; index++)
			{
				SheetEntry entry = (SheetEntry)sheetEntries[index];
				if (((ExternalBook)supBooks[entry.Book]).IsThisBook && first >= 0 && (entry.First == first || entry.Last == first))
				{
					entry.First = DeletedSheetIndex;
					entry.Last = DeletedSheetIndex;
					result = index;
				}
			}
			return result;
		}

		public void WriteExternSheet(BinaryWriter writer)
		{
			writer.Write((short)GrapeCity.SharpCells.Implementation.Biff.RecordId.ExternSheet);
			writer.Write((ushort)(2 + 6 * sheetEntries.Count));
			writer.Write((ushort)sheetEntries.Count);
			foreach (SheetEntry entry in sheetEntries)
			{
				writer.Write((ushort)entry.Book);
				writer.Write((ushort)entry.First);
				writer.Write((ushort)entry.Last);
			}
		}

		/// <summary>Reads an EXTERNSHEET body (after the record id).</summary>
		public void ReadExternSheet(BinaryReader reader)
		{
			reader.ReadUInt16();
			int count = reader.ReadUInt16();
			sheetEntries.Clear();
			for (int i = 0; i < count; i++)
			{
				sheetEntries.Add(new SheetEntry(reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16()));
			}
		}

		private ExternalReference GetReference(int externSheetIndex, ISheetNameProvider provider)
		{
			SheetEntry entry = (SheetEntry)sheetEntries[externSheetIndex];
			ExternalBook book = (ExternalBook)supBooks[entry.Book];
			ExternalReference result = new ExternalReference();
			if (book.IsThisBook)
			{
				result.Workbook = "[" + ExternalReference.ThisBook + "]";
				string[] names = provider.SheetNames;
				result.Sheet1 = SheetName(names, entry.First);
				result.Sheet2 = SheetName(names, entry.Last);
			}
			else
			{
				result.Workbook = book.Path;
				result.Sheet1 = book.GetSheetName(entry.First);
				result.Sheet2 = book.GetSheetName(entry.Last);
			}
			return result;
		}

		private static string SheetName(string[] names, int index)
		{
			if (index == 0xFFFE)
			{
				return ExternalReference.NameSheet;
			}
			return index >= 0 && index < names.Length ? names[index] : ExternalReference.DeletedSheet;
		}

		private static bool IsThisBook(ExternalReference reference)
		{
			return reference.Workbook == null || reference.Workbook == "[" + ExternalReference.ThisBook + "]";
		}

		private int FindOrAddBook(string path)
		{
			ExternalBook book = FindBook(path);
			if (book == null)
			{
				book = new ExternalBook(path);
				supBooks.Add(book);
			}
			return supBooks.IndexOf(book);
		}

		private ExternalBook FindBook(string path)
		{
			foreach (ExternalBook book in supBooks)
			{
				if (string.Equals(book.Path, path, StringComparison.OrdinalIgnoreCase))
				{
					return book;
				}
			}
			return null;
		}

		private sealed class SheetEntry
		{
			public readonly int Book;
			public int First;
			public int Last;

			public SheetEntry(int book, int first, int last)
			{
				Book = book;
				First = first;
				Last = last;
			}
		}

		/// <summary>
		/// One SUPBOOK: this workbook (marker 0x0401), add-in functions (0x3A01) or another workbook,
		/// given by its path in brackets and its sheet names.
		/// </summary>
		internal sealed class ExternalBook
		{
			public const string ThisBook = "[" + ExternalReference.ThisBook + "]";
			public const string AddIns = "[\u003A]";
			private const ushort ThisBookMarker = 0x0401;
			private const ushort AddInMarker = 0x3A01;

			private readonly ArrayList sheetNames = new ArrayList();
			private readonly ArrayList externNames = new ArrayList();

			public ExternalBook(string path)
			{
				Path = path;
			}

			public string Path { get; }

			public bool IsThisBook => Path == ThisBook;

			public IList ExternNames => externNames;

			public int GetSheetIndex(string name)
			{
				int index = sheetNames.IndexOf(name);
				if (index < 0)
				{
					index = sheetNames.Add(name);
				}
				return index;
			}

			public string GetSheetName(int index)
			{
				return index >= 0 && index < sheetNames.Count ? (string)sheetNames[index] : ExternalReference.DeletedSheet;
			}

			/// <summary>Reads a SUPBOOK record body (after the record id: the length, then the data).</summary>
			public static ExternalBook FromStream(BinaryReader reader)
			{
				int length = reader.ReadUInt16();
				long end = reader.BaseStream.Position + length;
				int sheetCount = reader.ReadUInt16();
				ushort marker = reader.ReadUInt16();
				ExternalBook book;
				if (marker == ThisBookMarker)
				{
					book = new ExternalBook(ThisBook);
				}
				else if (marker == AddInMarker)
				{
					book = new ExternalBook(AddIns);
				}
				else
				{
					string path = BiffStringHelper.ReadUnicodeStringChars(reader, (short)marker, reader.ReadByte());
					book = new ExternalBook(BiffStringHelper.DecodeBookName(path));
					for (int i = 0; i < sheetCount; i++)
					{
						book.sheetNames.Add(BiffStringHelper.ReadN2UnicodeString(reader));
					}
				}
				reader.BaseStream.Position = end;
				return book;
			}

			/// <summary>Writes the SUPBOOK record; this workbook's record counts its sheets.</summary>
			public void ToStream(BinaryWriter writer, int sheetCount)
			{
				writer.Write((short)GrapeCity.SharpCells.Implementation.Biff.RecordId.SupBook);
				if (IsThisBook || Path == AddIns)
				{
					writer.Write((ushort)4);
					writer.Write((ushort)(IsThisBook ? sheetCount : 1));
					writer.Write(IsThisBook ? ThisBookMarker : AddInMarker);
					return;
				}
				string path = BiffStringHelper.EncodeBookName(Path);
				int length = 2 + 3 + 2 * path.Length;
				foreach (string name in sheetNames)
				{
					length += 3 + 2 * name.Length;
				}
				writer.Write((ushort)length);
				writer.Write((ushort)sheetNames.Count);
				writer.Write((ushort)path.Length);
				writer.Write((byte)1);
				BiffStringHelper.WriteUnicodeStringChars(writer, path);
				foreach (string name in sheetNames)
				{
					BiffStringHelper.WriteN2UnicodeString(writer, name);
				}
			}
		}
	}
}
