/*
 * Keeps a list of distinct fonts that other records refer to by index, and reads and writes that
 * list in a binary layout. Add and Merge look for an existing entry first, so a font added twice
 * gets the same index, and Merge returns an old-to-new index map so indexes from another
 * collection can be remapped. Load replaces the contents from a reader and Save writes them back,
 * each font passing through FontRecord.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Core.Document
{
	public class FontsCollection : CollectionBase, IDisposable
	{
		/// <summary>
		/// Format version of the font table, set by the last Load or Save call.
		/// </summary>
		short _version;
		private bool _disposed;

		public FontsCollection()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clearing only happens on the disposing path, and the flag is set there too, so a call
		/// with false does nothing and leaves the flag unset.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					List.Clear();
					_disposed = true;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Font this[int index]
		{
			get
			{
				// An empty collection gets a regular 8pt Arial entry on first read, so index 0
				// resolves; other out-of-range indexes still throw from the list.
				if (List.Count == 0)
				{
					List.Add(new Font("Arial", 8f, FontStyle.Regular));
				}

				return (Font)List[index];
			}
		}

		public int Add(Font inFont)
		{
			int nCount = List.Count;
			for (int i = 0; i < nCount; i++)
			{
				var fontEntry = (Font)List[i];
				// A match needs Equals plus agreeing original names, compared ignoring case with a
				// null incoming name treated as empty; when both original names are null, Equals
				// alone decides.
				if (inFont.Equals(fontEntry))
				{
					if (inFont.OriginalFontName != null || fontEntry.OriginalFontName != null)
					{
						var fontOriginalName = inFont.OriginalFontName ?? string.Empty;
						if (!fontOriginalName.Equals(fontEntry.OriginalFontName, StringComparison.InvariantCultureIgnoreCase))
						{
							continue;
						}
					}

					return i;
				}
			}
			return List.Add(inFont);
		}

		/// <summary>
		/// merges the fontnames in the passed-in fonts into this fonts collection
		/// and return an array of indexes mapping the passed-in fonts collection
		/// entries into the existing collection.
		/// </summary>
		internal short[] Merge(FontsCollection fonts)
		{
			// A null source yields null rather than an empty map.
			if (fonts == null)
			{
				return null;
			}

			int nFonts = fonts.Count;
			short[] nFontIndexes = new short[nFonts];
			for (int nFontIndex = 0; nFontIndex < nFonts; nFontIndex++)
			{
				bool bFontFound = false;

				Font inFont = fonts[nFontIndex];

				int nCount = List.Count;
				for (short i = 0; i < nCount; i++)
				{
					var fontEntry = (Font)List[i];
					if (inFont.Equals(fontEntry))
					{
						if (inFont.OriginalFontName != null || fontEntry.OriginalFontName != null)
						{
							var fontOriginalName = inFont.OriginalFontName ?? string.Empty;
							if (!fontOriginalName.Equals(fontEntry.OriginalFontName, StringComparison.InvariantCultureIgnoreCase))
							{
								continue;
							}
						}

						nFontIndexes[nFontIndex] = i;
						bFontFound = true;
						break;
					}
				}
				if (!bFontFound)
				{
					nFontIndexes[nFontIndex] = (short)List.Add(inFont);
				}
			}

			return nFontIndexes;
		}

		internal bool Load(BinaryReader reader)
		{
			List.Clear();

			// The header is a 16-bit version then a 32-bit count, and each font record is read
			// with that version.
			_version = reader.ReadInt16();
			var nFonts = reader.ReadUInt32();
			for (uint i = 0; i < nFonts; i++)
			{
				var font = FontRecord.Load(reader, _version);
				if (font == null)
				{
					// Fonts read before a failed record stay in the list.
					return false;
				}
				var newFont = font.ToFont();
				List.Add(newFont);
			}

			return true;
		}
		/// <summary>
		/// Save the FontsCollection (needed for Cached pages)
		/// </summary>
		internal void Save(BinaryWriter writer, short fileVersion)
		{
			_version = 161;
			// Files older than version 3 get font table version 160, which FontRecord writes with
			// fixed-width face names; otherwise 161.
			if (fileVersion < 3)
			{
				_version = 160;
			}

			writer.Write(_version);
			uint nFonts = (uint)List.Count;
			writer.Write(nFonts);

			for (int i = 0; i < nFonts; i++)
			{
				FontRecord save = new FontRecord(this[i]);
				save.Save(writer, _version);
			}
		}
	}
}
