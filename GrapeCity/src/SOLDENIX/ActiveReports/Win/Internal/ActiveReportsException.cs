/*
 * Bundles small internal helper types: an exception carrying a message and an optional inner
 * exception, a string collection that renders its entries as lines, a mutable picture header of
 * size, scale, crop, mapping-mode and bitmap fields, and a plain section record of columns, break
 * kind, page offsets and page-number format. The types share no state.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Win.DDWord;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class ActiveReportsException : Exception
	{
		public ActiveReportsException(string message) : base(message) {}
		public ActiveReportsException(string message, Exception innerException) : base(message, innerException) {}
	}

	internal class StringLineCollection : StringCollection
	{
		internal StringLineCollection() { }

		internal void Add(string value) => base.Add(value);

		/// <summary>
		/// Each entry is preceded by CRLF, so the text starts with a line break: entries "a" and
		/// "b" give "\r\na\r\nb", and an empty collection gives an empty string.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			int j = Count;
			for (int i = 0; i < j; i++)
			{
				sb.Append("\r\n" + this[i]);
			}
			return sb.ToString();
		}
	}

	internal class PictureHeader
	{
		internal enum PictureType
		{
			None = 0,
			EMF = 1,
			PNG = 2,
			JPEG = 3,
			MACPICT = 4,
			PMMETAFILE = 5,
			WMETAFILE = 6,
			DIBITMAP = 7,
			WBITMAP = 8,
		}

		internal Stream m_stream;

		internal Rectangle cropRect;
		internal long height;
		internal long width;
		internal long goalHeight;
		internal long goalWidth;
		internal long scalex;
		internal long scaley;
		internal long scaled;

		internal PictureType pictType;
		internal int mapMode;
		internal int bitsperpixel, nPlanes, widthBytes;
		internal bool picBmp;
		internal byte bitsperpixelinmeta;

		private const int MM_TEXT = 1;
		private const int MM_LOMETRIC = 2;
		private const int MM_HIMETRIC = 3;
		private const int MM_LOENGLISH = 4;
		private const int MM_HIENGLISH = 5;
		private const int MM_TWIPS = 6;
		private const int MM_ISOTROPIC = 7;
		private const int MM_ANISOTROPIC = 8;

		/// <summary>
		/// The constructor calls Clear, so a new header and one reset later start from identical
		/// defaults.
		/// </summary>
		public PictureHeader() => Clear();

		internal void Clear()
		{
			// Clear only drops the stream reference; it does not close or dispose the stream.
			m_stream = null;
			scalex = 100;
			scaley = 100;
			height = -1;
			width = -1;
			goalHeight = -1;
			goalWidth = -1;
			mapMode = MM_TEXT;
			cropRect = new Rectangle(0, 0, 0, 0);
			scaled = 0;
			pictType = PictureType.None;
			bitsperpixel = 0;
			nPlanes = 0;
			widthBytes = 0;
			picBmp = false;
			bitsperpixelinmeta = 0;
		}
	}

	internal class SectionFormat
	{
		public int cCols;
		public SBK SectionBreak;
		public int PageXOffset;
		public int PageYOffset;
		public PGN pgnFormat;
	}
}
