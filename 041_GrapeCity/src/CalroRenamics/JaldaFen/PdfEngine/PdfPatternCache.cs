/*
 * Gives each distinct pairing of a page and a cached image index one pattern index, and stores a
 * PatternInfo for it. The PDF object IDs in the PatternInfo are filled in later through its
 * setters. The key is built from the page ID and the image index. The monochrome flag is therefore
 * fixed by the first Add for that pair, and later calls return the existing index whatever flag
 * they pass.
 */
using System.Collections;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal sealed class PdfPatternCache
	{
		ArrayList _patterns;

		Hashtable _imageIndexHash;

		public PdfPatternCache()
		{
			_patterns = new ArrayList();
			_imageIndexHash = new Hashtable();
		}

		public PatternInfo this[int patternIndex]
		{
			get { return ((PatternInfo)_patterns[patternIndex]); }
		}

		public void Dispose()
		{
		}

		public int Add(PsPage page, int cacheImageIndex, bool monoChrome)
		{
			// using document index plus the image index
			string key = page.ID.ToString() + "P" + cacheImageIndex.ToString();

			if (_imageIndexHash.Contains(key))
				return (int) _imageIndexHash[key];
			else
			{
				PatternInfo info = new PatternInfo(cacheImageIndex, monoChrome);
				_patterns.Add(info);
				// The new entry was just appended, so its index is Count − 1.
				int patternIndex = _patterns.Count - 1;
				_imageIndexHash[key] = patternIndex;
				return patternIndex;
			}
		}

		public sealed class PatternInfo
		{
			readonly int _cacheImageIndex;

			readonly bool _monoChrome;

			int _pdfPatternImageObjectId;

			int _pdfPatternObjectId;

			public PatternInfo(int cacheImageIndex, bool monoChrome)
			{
				_cacheImageIndex = cacheImageIndex;
				_monoChrome = monoChrome;
				// A PDF object ID of -1 means the pattern object has not been written yet.
				_pdfPatternObjectId = -1;
				_pdfPatternObjectId = -1;
			}

			public int CacheImageIndex
			{
				get { return _cacheImageIndex; }
			}

			public bool MonoChrome
			{
				get { return _monoChrome; }
			}

			public int PdfPatternObjectId
			{
				get { return _pdfPatternObjectId; }
				set { _pdfPatternObjectId = value; }
			}

			public int PdfPatternImageObjectId
			{
				set { _pdfPatternImageObjectId = value; }
			}
		}
	}
}
