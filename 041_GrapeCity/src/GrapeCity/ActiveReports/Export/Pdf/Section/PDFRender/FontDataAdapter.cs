using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
	/// <summary>
	/// Written for this tree from its callers (FontFactory, FileFontDataAdapter, DisposeSafeFontDataAdapter,
	/// GdiFontFactory, PdfFonts): access to the data of one TrueType font. Subclasses open the table reader
	/// and fill the code pages and metrics on first use.
	/// </summary>
	internal abstract class FontDataAdapter : IDisposable
	{
		/// <summary>
		/// Windows code page of each bit of the OS/2 ulCodePageRange1/2 fields (0 where the bit names none),
		/// as the OpenType OS/2 table specification lists them.
		/// </summary>
		protected static readonly int[] CodePagesList =
		{
			1252, 1250, 1251, 1253, 1254, 1255, 1256, 1257, 1258, 0, 0, 0, 0, 0, 0, 0,
			874, 932, 936, 949, 950, 1361, 0, 0, 0, 0, 0, 0, 0, 10000, 0, 0,
			0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
			869, 866, 865, 864, 863, 862, 861, 860, 857, 855, 852, 775, 737, 708, 850, 437
		};

		protected IList<int> _codePages;
		protected OutlineMetricBase _metrics;
		private IDictionary<ushort, ushort> _verticalSubstGlyphMap;

		/// <summary>Opens a reader on the font tables; the caller disposes it.</summary>
		public abstract ITtfReader CreateReader();

		/// <summary>Fills <see cref="_codePages"/> and <see cref="_metrics"/> if they are not loaded yet.</summary>
		protected abstract void CheckRetrieveFontData();

		public abstract void Dispose();

		/// <summary>The Windows code pages the font supports.</summary>
		public IList<int> CodePages
		{
			get
			{
				CheckRetrieveFontData();
				return _codePages;
			}
		}

		public OutlineMetricBase Metrics
		{
			get
			{
				CheckRetrieveFontData();
				return _metrics;
			}
		}

		/// <summary>
		/// Glyph substitutions for vertical writing: the single substitutions of the GSUB 'vert' and 'vrt2'
		/// features (empty when the font has none).
		/// </summary>
		public IDictionary<ushort, ushort> VerticalSubstGlyphMap
		{
			get
			{
				if (_verticalSubstGlyphMap == null)
				{
					var map = new Dictionary<ushort, ushort>();
					using (var reader = CreateReader())
					{
						byte[] gsub = reader.ReadTable(TtfTableId.GSUB);
						if (gsub != null && gsub.Length >= 10)
							ReadVerticalSubstitutions(gsub, map);
					}
					_verticalSubstGlyphMap = map;
				}
				return _verticalSubstGlyphMap;
			}
		}

		private static void ReadVerticalSubstitutions(byte[] gsub, IDictionary<ushort, ushort> map)
		{
			int featureList = Mot.GetUSHORT(gsub, 6);
			int lookupList = Mot.GetUSHORT(gsub, 8);
			int lookupCount = Mot.GetUSHORT(gsub, lookupList);
			int featureCount = Mot.GetUSHORT(gsub, featureList);
			var done = new HashSet<int>();
			for (int i = 0; i < featureCount; i++)
			{
				int record = featureList + 2 + i * 6;
				string tag = new string(new[] { (char)gsub[record], (char)gsub[record + 1], (char)gsub[record + 2], (char)gsub[record + 3] });
				if (tag != "vert" && tag != "vrt2")
					continue;
				int feature = featureList + Mot.GetUSHORT(gsub, record + 4);
				int indexCount = Mot.GetUSHORT(gsub, feature + 2);
				for (int j = 0; j < indexCount; j++)
				{
					int lookupIndex = Mot.GetUSHORT(gsub, feature + 4 + j * 2);
					if (lookupIndex >= lookupCount || !done.Add(lookupIndex))
						continue;
					int lookup = lookupList + Mot.GetUSHORT(gsub, lookupList + 2 + lookupIndex * 2);
					int lookupType = Mot.GetUSHORT(gsub, lookup);
					int subTableCount = Mot.GetUSHORT(gsub, lookup + 4);
					for (int k = 0; k < subTableCount; k++)
					{
						int subTable = lookup + Mot.GetUSHORT(gsub, lookup + 6 + k * 2);
						int type = lookupType;
						if (type == 7)
						{
							// Extension subtable: the real type and a 32-bit offset from this subtable.
							type = Mot.GetUSHORT(gsub, subTable + 2);
							subTable += (int)Mot.GetULONG(gsub, subTable + 4);
						}
						if (type == 1)
							ReadSingleSubstitution(gsub, subTable, map);
					}
				}
			}
		}

		private static void ReadSingleSubstitution(byte[] gsub, int subTable, IDictionary<ushort, ushort> map)
		{
			int format = Mot.GetUSHORT(gsub, subTable);
			List<ushort> covered = ReadCoverage(gsub, subTable + Mot.GetUSHORT(gsub, subTable + 2));
			if (format == 1)
			{
				short delta = Mot.GetSHORT(gsub, subTable + 4);
				foreach (ushort glyph in covered)
					map[glyph] = (ushort)(glyph + delta);
			}
			else if (format == 2)
			{
				int glyphCount = Mot.GetUSHORT(gsub, subTable + 4);
				for (int i = 0; i < covered.Count && i < glyphCount; i++)
					map[covered[i]] = Mot.GetUSHORT(gsub, subTable + 6 + i * 2);
			}
		}

		/// <summary>The glyphs of a coverage table, in coverage index order.</summary>
		private static List<ushort> ReadCoverage(byte[] gsub, int coverage)
		{
			var glyphs = new List<ushort>();
			int format = Mot.GetUSHORT(gsub, coverage);
			int count = Mot.GetUSHORT(gsub, coverage + 2);
			if (format == 1)
			{
				for (int i = 0; i < count; i++)
					glyphs.Add(Mot.GetUSHORT(gsub, coverage + 4 + i * 2));
			}
			else if (format == 2)
			{
				for (int i = 0; i < count; i++)
				{
					int range = coverage + 4 + i * 6;
					int start = Mot.GetUSHORT(gsub, range);
					int end = Mot.GetUSHORT(gsub, range + 2);
					for (int glyph = start; glyph <= end; glyph++)
						glyphs.Add((ushort)glyph);
				}
			}
			return glyphs;
		}
	}
}
