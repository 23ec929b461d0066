/*
 * Holds the parameters of one QR code: its error level, its version and its per-mode segment
 * counts (numeric, alphanumeric, byte, kanji, ECI), which are kept in QrCodeCounts. QrCodeSettings
 * can be copied from another instance, and the copy gets its own QrCodeCounts, so later count
 * changes on either side do not reach the other.
 */
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class QrCodeCounts
	{
		private int _numericCount;
		private int _alphaCount;
		private int _byteCount;
		private int _kanjiCount;
		private int _eciCount;

		internal int NumericCount
		{
			get { return _numericCount; }
			set { _numericCount = value; }
		}

		internal int AlphaCount
		{
			get { return _alphaCount; }
			set { _alphaCount = value; }
		}

		internal int ByteCount
		{
			get { return _byteCount; }
			set { _byteCount = value; }
		}

		internal int KanjiCount
		{
			get { return _kanjiCount; }
			set { _kanjiCount = value; }
		}

		internal int EciCount
		{
			get { return _eciCount; }
			set { _eciCount = value; }
		}
	}

	internal class QrCodeSettings
	{
		private QRCodeErrorLevel _errorLevel;
		private QrCodeVersion _version;
		private QrCodeCounts _counts;

		internal QrCodeSettings()
		{
		}

		/// <summary>
		/// Throws a plain Exception when the source is null. The source's Counts must be non-null,
		/// because its members are read directly.
		/// </summary>
		internal QrCodeSettings(QrCodeSettings a)
		{
			if (null == a)
				throw new System.Exception("Argument do not correct!");
			ErrorLevel = a.ErrorLevel;
			Version = a.Version;
			Counts = new QrCodeCounts()
			{
				NumericCount = a.Counts.NumericCount,
				AlphaCount = a.Counts.AlphaCount,
				EciCount = a.Counts.EciCount,
				ByteCount = a.Counts.ByteCount,
				KanjiCount = a.Counts.KanjiCount
			};
		}

		internal QRCodeErrorLevel ErrorLevel
		{
			get { return _errorLevel; }
			set { _errorLevel = value; }
		}

		internal QrCodeVersion Version
		{
			get { return _version; }
			set { _version = value; }
		}

		internal QrCodeCounts Counts
		{
			get { return _counts; }
			set { _counts = value; }
		}

		/// <summary>
		/// Returns false only when the kanji, alphanumeric, ECI and byte counts are all positive;
		/// NumericCount plays no part. Example: Kanji 2, Alpha 3, Eci 0, Byte 5 returns true.
		/// </summary>
		internal bool HasMissingSegment()
		{
			if (Counts.KanjiCount > 0 && Counts.AlphaCount > 0 && Counts.EciCount > 0 &&
				Counts.ByteCount > 0)
				return false;
			return true;
		}
	}
}
