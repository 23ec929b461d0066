/*
 * Splits a string into consecutive pieces that are each sized to fit one QR symbol of a given
 * version and error level. SplitSegments starts an empty list and hands it to SplitInto. SplitInto
 * finds the matching row in a static capacity table and walks the text one character at a time,
 * tallying each character into a category count. Once a non-digit, non-symbol or full-width
 * character has appeared, it re-encodes the growing piece and checks its estimated bit length
 * against the row's NumericCount. When a character does not fit, SplitInto closes the piece and
 * recurses on the remaining text. The static constructor fills both lookup tables before any call,
 * and nothing writes to them afterwards.
 */
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.BarCodes.GC;

using System.Collections.Generic;
using System.Linq;

using Encoding = System.Text.Encoding;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Stateless apart from the two static tables built in the static constructor. Each split call
	/// creates its own filter and settings objects, so calls share nothing but read-only table
	/// data.
	/// </summary>
	internal static class QrSegmentSplitter
	{

		#region 전역 변수

		/// <summary>
		/// One capacity row per version and error level pair. SplitInto picks the first row whose
		/// Version and ErrorLevel both match, so a second row for the same pair would never be
		/// reached.
		/// </summary>
		private static readonly List<QrCodeSettings> Settings;

		#endregion 전역 변수

		#region 로컬 상수



		/// <summary>
		/// These four mode values are single distinct bits. GetCharCountBits switches on them to
		/// choose a DataLengths row, and any other value falls through to the last row. SplitInto
		/// only ever passes 0x4 (MODE_BINARY).
		/// </summary>
		private const byte MODE_NUMERIC = 0x1;
		private const byte MODE_ALPHABET = 0x2;
		private const byte MODE_BINARY = 0x4;
		private const byte MODE_KANJI = 0x8;
		/// <summary>
		/// Five rows of three header widths. GetCharCountBits picks the row by mode and the column
		/// by version band, using bands of up to 9, up to 26, and above 26.
		/// </summary>
		private static readonly byte[][] DataLengths;

		#endregion 로컬 상수

		#region 생성자

		/// <summary>
		/// Runs once before the first use of the class. Both tables are therefore fully populated
		/// before SplitSegments can read them.
		/// </summary>
		static QrSegmentSplitter()
		{
			// The 160 rows run in ascending symbol size, from v21x21 to v177x177, with L, M, Q and
			// H for each size. SplitInto uses NumericCount as the bit budget for one piece. It
			// decrements AlphaCount, ByteCount, KanjiCount and EciCount once per character,
			// according to how CharClassifier classes that character. A row's position in the list
			// carries no meaning, because lookup is by value.
			Settings = new List<QrCodeSettings>
			{
				new QrCodeSettings { Version = QrCodeVersion.v21x21, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 152, AlphaCount = 41, ByteCount = 25, KanjiCount = 17, EciCount = 10 } },
				new QrCodeSettings { Version = QrCodeVersion.v21x21, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 128, AlphaCount = 34, ByteCount = 20, KanjiCount = 14, EciCount = 8 } },
				new QrCodeSettings { Version = QrCodeVersion.v21x21, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 104, AlphaCount = 27, ByteCount = 16, KanjiCount = 11, EciCount = 7 } },
				new QrCodeSettings { Version = QrCodeVersion.v21x21, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 72, AlphaCount = 17, ByteCount = 10, KanjiCount = 7, EciCount = 4 } },
				new QrCodeSettings { Version = QrCodeVersion.v25x25, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 272, AlphaCount = 77, ByteCount = 47, KanjiCount = 32, EciCount = 20 } },
				new QrCodeSettings { Version = QrCodeVersion.v25x25, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 224, AlphaCount = 63, ByteCount = 38, KanjiCount = 26, EciCount = 16 } },
				new QrCodeSettings { Version = QrCodeVersion.v25x25, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 176, AlphaCount = 48, ByteCount = 29, KanjiCount = 20, EciCount = 12 } },
				new QrCodeSettings { Version = QrCodeVersion.v25x25, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 128, AlphaCount = 34, ByteCount = 20, KanjiCount = 14, EciCount = 8 } },
				new QrCodeSettings { Version = QrCodeVersion.v29x29, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 440, AlphaCount = 127, ByteCount = 77, KanjiCount = 53, EciCount = 32 } },
				new QrCodeSettings { Version = QrCodeVersion.v29x29, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 352, AlphaCount = 101, ByteCount = 61, KanjiCount = 42, EciCount = 26 } },
				new QrCodeSettings { Version = QrCodeVersion.v29x29, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 272, AlphaCount = 77, ByteCount = 47, KanjiCount = 32, EciCount = 20 } },
				new QrCodeSettings { Version = QrCodeVersion.v29x29, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 208, AlphaCount = 58, ByteCount = 35, KanjiCount = 24, EciCount = 15 } },
				new QrCodeSettings { Version = QrCodeVersion.v33x33, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 640, AlphaCount = 187, ByteCount = 114, KanjiCount = 78, EciCount = 48 } },
				new QrCodeSettings { Version = QrCodeVersion.v33x33, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 512, AlphaCount = 149, ByteCount = 90, KanjiCount = 62, EciCount = 38 } },
				new QrCodeSettings { Version = QrCodeVersion.v33x33, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 384, AlphaCount = 111, ByteCount = 67, KanjiCount = 46, EciCount = 28 } },
				new QrCodeSettings { Version = QrCodeVersion.v33x33, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 288, AlphaCount = 82, ByteCount = 50, KanjiCount = 34, EciCount = 21 } },
				new QrCodeSettings { Version = QrCodeVersion.v37x37, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 864, AlphaCount = 255, ByteCount = 154, KanjiCount = 106, EciCount = 65 } },
				new QrCodeSettings { Version = QrCodeVersion.v37x37, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 688, AlphaCount = 202, ByteCount = 122, KanjiCount = 84, EciCount = 52 } },
				new QrCodeSettings { Version = QrCodeVersion.v37x37, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 496, AlphaCount = 144, ByteCount = 87, KanjiCount = 60, EciCount = 37 } },
				new QrCodeSettings { Version = QrCodeVersion.v37x37, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 368, AlphaCount = 106, ByteCount = 64, KanjiCount = 44, EciCount = 27 } },
				new QrCodeSettings { Version = QrCodeVersion.v41x41, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 1088, AlphaCount = 322, ByteCount = 195, KanjiCount = 134, EciCount = 82 } },
				new QrCodeSettings { Version = QrCodeVersion.v41x41, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 864, AlphaCount = 255, ByteCount = 154, KanjiCount = 106, EciCount = 65 } },
				new QrCodeSettings { Version = QrCodeVersion.v41x41, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 608, AlphaCount = 178, ByteCount = 108, KanjiCount = 74, EciCount = 45 } },
				new QrCodeSettings { Version = QrCodeVersion.v41x41, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 480, AlphaCount = 139, ByteCount = 84, KanjiCount = 58, EciCount = 36 } },
				new QrCodeSettings { Version = QrCodeVersion.v45x45, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 1248, AlphaCount = 370, ByteCount = 224, KanjiCount = 154, EciCount = 95 } },
				new QrCodeSettings { Version = QrCodeVersion.v45x45, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 992, AlphaCount = 293, ByteCount = 178, KanjiCount = 122, EciCount = 75 } },
				new QrCodeSettings { Version = QrCodeVersion.v45x45, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 704, AlphaCount = 207, ByteCount = 125, KanjiCount = 86, EciCount = 53 } },
				new QrCodeSettings { Version = QrCodeVersion.v45x45, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 528, AlphaCount = 154, ByteCount = 93, KanjiCount = 64, EciCount = 39 } },
				new QrCodeSettings { Version = QrCodeVersion.v49x49, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 1552, AlphaCount = 461, ByteCount = 279, KanjiCount = 192, EciCount = 118 } },
				new QrCodeSettings { Version = QrCodeVersion.v49x49, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 1232, AlphaCount = 365, ByteCount = 221, KanjiCount = 152, EciCount = 93 } },
				new QrCodeSettings { Version = QrCodeVersion.v49x49, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 880, AlphaCount = 259, ByteCount = 157, KanjiCount = 108, EciCount = 66 } },
				new QrCodeSettings { Version = QrCodeVersion.v49x49, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 688, AlphaCount = 202, ByteCount = 122, KanjiCount = 84, EciCount = 52 } },
				new QrCodeSettings { Version = QrCodeVersion.v53x53, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 1856, AlphaCount = 552, ByteCount = 335, KanjiCount = 230, EciCount = 141 } },
				new QrCodeSettings { Version = QrCodeVersion.v53x53, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 1456, AlphaCount = 432, ByteCount = 262, KanjiCount = 180, EciCount = 111 } },
				new QrCodeSettings { Version = QrCodeVersion.v53x53, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 1056, AlphaCount = 312, ByteCount = 189, KanjiCount = 130, EciCount = 80 } },
				new QrCodeSettings { Version = QrCodeVersion.v53x53, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 800, AlphaCount = 235, ByteCount = 143, KanjiCount = 98, EciCount = 60 } },
				new QrCodeSettings { Version = QrCodeVersion.v57x57, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 2192, AlphaCount = 652, ByteCount = 395, KanjiCount = 271, EciCount = 167 } },
				new QrCodeSettings { Version = QrCodeVersion.v57x57, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 1728, AlphaCount = 513, ByteCount = 311, KanjiCount = 213, EciCount = 131 } },
				new QrCodeSettings { Version = QrCodeVersion.v57x57, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 1232, AlphaCount = 364, ByteCount = 221, KanjiCount = 151, EciCount = 93 } },
				new QrCodeSettings { Version = QrCodeVersion.v57x57, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 976, AlphaCount = 288, ByteCount = 174, KanjiCount = 119, EciCount = 74 } },
				new QrCodeSettings { Version = QrCodeVersion.v61x61, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 2592, AlphaCount = 772, ByteCount = 468, KanjiCount = 321, EciCount = 198 } },
				new QrCodeSettings { Version = QrCodeVersion.v61x61, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 2032, AlphaCount = 604, ByteCount = 366, KanjiCount = 251, EciCount = 155 } },
				new QrCodeSettings { Version = QrCodeVersion.v61x61, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 1440, AlphaCount = 427, ByteCount = 259, KanjiCount = 177, EciCount = 109 } },
				new QrCodeSettings { Version = QrCodeVersion.v61x61, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 1120, AlphaCount = 331, ByteCount = 200, KanjiCount = 137, EciCount = 85 } },
				new QrCodeSettings { Version = QrCodeVersion.v65x65, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 2960, AlphaCount = 883, ByteCount = 535, KanjiCount = 367, EciCount = 226 } },
				new QrCodeSettings { Version = QrCodeVersion.v65x65, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 2320, AlphaCount = 691, ByteCount = 419, KanjiCount = 287, EciCount = 177 } },
				new QrCodeSettings { Version = QrCodeVersion.v65x65, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 1648, AlphaCount = 489, ByteCount = 296, KanjiCount = 203, EciCount = 125 } },
				new QrCodeSettings { Version = QrCodeVersion.v65x65, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 1264, AlphaCount = 374, ByteCount = 227, KanjiCount = 155, EciCount = 96 } },
				new QrCodeSettings { Version = QrCodeVersion.v69x69, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 3424, AlphaCount = 1022, ByteCount = 619, KanjiCount = 425, EciCount = 262 } },
				new QrCodeSettings { Version = QrCodeVersion.v69x69, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 2672, AlphaCount = 796, ByteCount = 483, KanjiCount = 331, EciCount = 204 } },
				new QrCodeSettings { Version = QrCodeVersion.v69x69, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 1952, AlphaCount = 580, ByteCount = 352, KanjiCount = 241, EciCount = 149 } },
				new QrCodeSettings { Version = QrCodeVersion.v69x69, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 1440, AlphaCount = 427, ByteCount = 259, KanjiCount = 177, EciCount = 109 } },
				new QrCodeSettings { Version = QrCodeVersion.v73x73, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 3688, AlphaCount = 1101, ByteCount = 667, KanjiCount = 458, EciCount = 282 } },
				new QrCodeSettings { Version = QrCodeVersion.v73x73, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 2920, AlphaCount = 871, ByteCount = 528, KanjiCount = 362, EciCount = 223 } },
				new QrCodeSettings { Version = QrCodeVersion.v73x73, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 2088, AlphaCount = 621, ByteCount = 376, KanjiCount = 258, EciCount = 159 } },
				new QrCodeSettings { Version = QrCodeVersion.v73x73, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 1576, AlphaCount = 468, ByteCount = 283, KanjiCount = 194, EciCount = 120 } },
				new QrCodeSettings { Version = QrCodeVersion.v77x77, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 4184, AlphaCount = 1250, ByteCount = 758, KanjiCount = 520, EciCount = 320 } },
				new QrCodeSettings { Version = QrCodeVersion.v77x77, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 3320, AlphaCount = 991, ByteCount = 600, KanjiCount = 412, EciCount = 254 } },
				new QrCodeSettings { Version = QrCodeVersion.v77x77, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 2360, AlphaCount = 703, ByteCount = 426, KanjiCount = 292, EciCount = 180 } },
				new QrCodeSettings { Version = QrCodeVersion.v77x77, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 1784, AlphaCount = 530, ByteCount = 321, KanjiCount = 220, EciCount = 136 } },
				new QrCodeSettings { Version = QrCodeVersion.v81x81, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 4712, AlphaCount = 1408, ByteCount = 854, KanjiCount = 586, EciCount = 361 } },
				new QrCodeSettings { Version = QrCodeVersion.v81x81, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 3624, AlphaCount = 1082, ByteCount = 656, KanjiCount = 450, EciCount = 277 } },
				new QrCodeSettings { Version = QrCodeVersion.v81x81, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 2600, AlphaCount = 775, ByteCount = 470, KanjiCount = 322, EciCount = 198 } },
				new QrCodeSettings { Version = QrCodeVersion.v81x81, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 2024, AlphaCount = 602, ByteCount = 365, KanjiCount = 250, EciCount = 154 } },
				new QrCodeSettings { Version = QrCodeVersion.v85x85, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 5176, AlphaCount = 1548, ByteCount = 938, KanjiCount = 644, EciCount = 397 } },
				new QrCodeSettings { Version = QrCodeVersion.v85x85, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 4056, AlphaCount = 1212, ByteCount = 734, KanjiCount = 504, EciCount = 310 } },
				new QrCodeSettings { Version = QrCodeVersion.v85x85, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 2936, AlphaCount = 876, ByteCount = 531, KanjiCount = 364, EciCount = 224 } },
				new QrCodeSettings { Version = QrCodeVersion.v85x85, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 2264, AlphaCount = 674, ByteCount = 408, KanjiCount = 280, EciCount = 173 } },
				new QrCodeSettings { Version = QrCodeVersion.v89x89, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 5768, AlphaCount = 1725, ByteCount = 1046, KanjiCount = 718, EciCount = 442 } },
				new QrCodeSettings { Version = QrCodeVersion.v89x89, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 4504, AlphaCount = 1346, ByteCount = 816, KanjiCount = 560, EciCount = 345 } },
				new QrCodeSettings { Version = QrCodeVersion.v89x89, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 3176, AlphaCount = 948, ByteCount = 574, KanjiCount = 394, EciCount = 243 } },
				new QrCodeSettings { Version = QrCodeVersion.v89x89, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 2504, AlphaCount = 746, ByteCount = 452, KanjiCount = 310, EciCount = 191 } },
				new QrCodeSettings { Version = QrCodeVersion.v93x93, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 6360, AlphaCount = 1903, ByteCount = 1153, KanjiCount = 792, EciCount = 488 } },
				new QrCodeSettings { Version = QrCodeVersion.v93x93, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 5016, AlphaCount = 1500, ByteCount = 909, KanjiCount = 624, EciCount = 384 } },
				new QrCodeSettings { Version = QrCodeVersion.v93x93, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 3560, AlphaCount = 1063, ByteCount = 644, KanjiCount = 442, EciCount = 272 } },
				new QrCodeSettings { Version = QrCodeVersion.v93x93, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 2728, AlphaCount = 813, ByteCount = 493, KanjiCount = 338, EciCount = 208 } },
				new QrCodeSettings { Version = QrCodeVersion.v97x97, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 6888, AlphaCount = 2061, ByteCount = 1249, KanjiCount = 858, EciCount = 528 } },
				new QrCodeSettings { Version = QrCodeVersion.v97x97, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 5352, AlphaCount = 1600, ByteCount = 970, KanjiCount = 666, EciCount = 410 } },
				new QrCodeSettings { Version = QrCodeVersion.v97x97, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 3880, AlphaCount = 1159, ByteCount = 702, KanjiCount = 482, EciCount = 297 } },
				new QrCodeSettings { Version = QrCodeVersion.v97x97, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 3080, AlphaCount = 919, ByteCount = 557, KanjiCount = 382, EciCount = 235 } },
				new QrCodeSettings { Version = QrCodeVersion.v101x101, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 7456, AlphaCount = 2232, ByteCount = 1352, KanjiCount = 929, EciCount = 572 } },
				new QrCodeSettings { Version = QrCodeVersion.v101x101, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 5712, AlphaCount = 1708, ByteCount = 1035, KanjiCount = 711, EciCount = 438 } },
				new QrCodeSettings { Version = QrCodeVersion.v101x101, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 4096, AlphaCount = 1224, ByteCount = 742, KanjiCount = 509, EciCount = 314 } },
				new QrCodeSettings { Version = QrCodeVersion.v101x101, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 3248, AlphaCount = 969, ByteCount = 587, KanjiCount = 403, EciCount = 248 } },
				new QrCodeSettings { Version = QrCodeVersion.v105x105, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 8048, AlphaCount = 2409, ByteCount = 1460, KanjiCount = 1003, EciCount = 618 } },
				new QrCodeSettings { Version = QrCodeVersion.v105x105, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 6256, AlphaCount = 1872, ByteCount = 1134, KanjiCount = 779, EciCount = 480 } },
				new QrCodeSettings { Version = QrCodeVersion.v105x105, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 4544, AlphaCount = 1358, ByteCount = 823, KanjiCount = 565, EciCount = 348 } },
				new QrCodeSettings { Version = QrCodeVersion.v105x105, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 3536, AlphaCount = 1056, ByteCount = 640, KanjiCount = 439, EciCount = 270 } },
				new QrCodeSettings { Version = QrCodeVersion.v109x109, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 8752, AlphaCount = 2620, ByteCount = 1588, KanjiCount = 1091, EciCount = 672 } },
				new QrCodeSettings { Version = QrCodeVersion.v109x109, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 6880, AlphaCount = 2059, ByteCount = 1248, KanjiCount = 857, EciCount = 528 } },
				new QrCodeSettings { Version = QrCodeVersion.v109x109, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 4912, AlphaCount = 1468, ByteCount = 890, KanjiCount = 611, EciCount = 376 } },
				new QrCodeSettings { Version = QrCodeVersion.v109x109, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 3712, AlphaCount = 1108, ByteCount = 672, KanjiCount = 461, EciCount = 284 } },
				new QrCodeSettings { Version = QrCodeVersion.v113x113, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 9392, AlphaCount = 2812, ByteCount = 1704, KanjiCount = 1171, EciCount = 721 } },
				new QrCodeSettings { Version = QrCodeVersion.v113x113, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 7312, AlphaCount = 2188, ByteCount = 1326, KanjiCount = 911, EciCount = 561 } },
				new QrCodeSettings { Version = QrCodeVersion.v113x113, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 5312, AlphaCount = 1588, ByteCount = 963, KanjiCount = 661, EciCount = 407 } },
				new QrCodeSettings { Version = QrCodeVersion.v113x113, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 4112, AlphaCount = 1228, ByteCount = 744, KanjiCount = 511, EciCount = 315 } },
				new QrCodeSettings { Version = QrCodeVersion.v117x117, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 10208, AlphaCount = 3057, ByteCount = 1853, KanjiCount = 1273, EciCount = 784 } },
				new QrCodeSettings { Version = QrCodeVersion.v117x117, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 8000, AlphaCount = 2395, ByteCount = 1451, KanjiCount = 997, EciCount = 614 } },
				new QrCodeSettings { Version = QrCodeVersion.v117x117, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 5744, AlphaCount = 1718, ByteCount = 1041, KanjiCount = 715, EciCount = 440 } },
				new QrCodeSettings { Version = QrCodeVersion.v117x117, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 4304, AlphaCount = 1286, ByteCount = 779, KanjiCount = 535, EciCount = 330 } },
				new QrCodeSettings { Version = QrCodeVersion.v121x121, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 10960, AlphaCount = 3283, ByteCount = 1990, KanjiCount = 1367, EciCount = 842 } },
				new QrCodeSettings { Version = QrCodeVersion.v121x121, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 8496, AlphaCount = 2544, ByteCount = 1542, KanjiCount = 1059, EciCount = 652 } },
				new QrCodeSettings { Version = QrCodeVersion.v121x121, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 6032, AlphaCount = 1804, ByteCount = 1094, KanjiCount = 751, EciCount = 462 } },
				new QrCodeSettings { Version = QrCodeVersion.v121x121, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 4768, AlphaCount = 1425, ByteCount = 864, KanjiCount = 593, EciCount = 365 } },
				new QrCodeSettings { Version = QrCodeVersion.v125x125, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 11744, AlphaCount = 3517, ByteCount = 2132, KanjiCount = 1465, EciCount = 902 } },
				new QrCodeSettings { Version = QrCodeVersion.v125x125, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 9024, AlphaCount = 2701, ByteCount = 1637, KanjiCount = 1125, EciCount = 692 } },
				new QrCodeSettings { Version = QrCodeVersion.v125x125, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 6464, AlphaCount = 1933, ByteCount = 1172, KanjiCount = 805, EciCount = 496 } },
				new QrCodeSettings { Version = QrCodeVersion.v125x125, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 5024, AlphaCount = 1501, ByteCount = 910, KanjiCount = 625, EciCount = 385 } },
				new QrCodeSettings { Version = QrCodeVersion.v129x129, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 12248, AlphaCount = 3669, ByteCount = 2223, KanjiCount = 1528, EciCount = 940 } },
				new QrCodeSettings { Version = QrCodeVersion.v129x129, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 9544, AlphaCount = 2857, ByteCount = 1732, KanjiCount = 1190, EciCount = 732 } },
				new QrCodeSettings { Version = QrCodeVersion.v129x129, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 6968, AlphaCount = 2085, ByteCount = 1263, KanjiCount = 868, EciCount = 534 } },
				new QrCodeSettings { Version = QrCodeVersion.v129x129, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 5288, AlphaCount = 1581, ByteCount = 958, KanjiCount = 658, EciCount = 405 } },
				new QrCodeSettings { Version = QrCodeVersion.v133x133, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 13048, AlphaCount = 3909, ByteCount = 2369, KanjiCount = 1628, EciCount = 1002 } },
				new QrCodeSettings { Version = QrCodeVersion.v133x133, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 10136, AlphaCount = 3035, ByteCount = 1839, KanjiCount = 1264, EciCount = 778 } },
				new QrCodeSettings { Version = QrCodeVersion.v133x133, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 7288, AlphaCount = 2181, ByteCount = 1322, KanjiCount = 908, EciCount = 559 } },
				new QrCodeSettings { Version = QrCodeVersion.v133x133, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 5608, AlphaCount = 1677, ByteCount = 1016, KanjiCount = 698, EciCount = 430 } },
				new QrCodeSettings { Version = QrCodeVersion.v137x137, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 13880, AlphaCount = 4158, ByteCount = 2520, KanjiCount = 1732, EciCount = 1066 } },
				new QrCodeSettings { Version = QrCodeVersion.v137x137, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 10984, AlphaCount = 3289, ByteCount = 1994, KanjiCount = 1370, EciCount = 843 } },
				new QrCodeSettings { Version = QrCodeVersion.v137x137, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 7880, AlphaCount = 2358, ByteCount = 1429, KanjiCount = 982, EciCount = 604 } },
				new QrCodeSettings { Version = QrCodeVersion.v137x137, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 5960, AlphaCount = 1782, ByteCount = 1080, KanjiCount = 742, EciCount = 457 } },
				new QrCodeSettings { Version = QrCodeVersion.v141x141, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 14744, AlphaCount = 4417, ByteCount = 2677, KanjiCount = 1840, EciCount = 1132 } },
				new QrCodeSettings { Version = QrCodeVersion.v141x141, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 11640, AlphaCount = 3486, ByteCount = 2113, KanjiCount = 1452, EciCount = 894 } },
				new QrCodeSettings { Version = QrCodeVersion.v141x141, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 8264, AlphaCount = 2473, ByteCount = 1499, KanjiCount = 1030, EciCount = 634 } },
				new QrCodeSettings { Version = QrCodeVersion.v141x141, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 6344, AlphaCount = 1897, ByteCount = 1150, KanjiCount = 790, EciCount = 486 } },
				new QrCodeSettings { Version = QrCodeVersion.v145x145, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 15640, AlphaCount = 4686, ByteCount = 2840, KanjiCount = 1952, EciCount = 1201 } },
				new QrCodeSettings { Version = QrCodeVersion.v145x145, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 12328, AlphaCount = 3693, ByteCount = 2238, KanjiCount = 1538, EciCount = 947 } },
				new QrCodeSettings { Version = QrCodeVersion.v145x145, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 8920, AlphaCount = 2670, ByteCount = 1618, KanjiCount = 1112, EciCount = 684 } },
				new QrCodeSettings { Version = QrCodeVersion.v145x145, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 6760, AlphaCount = 2022, ByteCount = 1226, KanjiCount = 842, EciCount = 518 } },
				new QrCodeSettings { Version = QrCodeVersion.v149x149, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 16568, AlphaCount = 4965, ByteCount = 3009, KanjiCount = 2068, EciCount = 1273 } },
				new QrCodeSettings { Version = QrCodeVersion.v149x149, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 13048, AlphaCount = 3909, ByteCount = 2369, KanjiCount = 1628, EciCount = 1002 } },
				new QrCodeSettings { Version = QrCodeVersion.v149x149, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 9368, AlphaCount = 2805, ByteCount = 1700, KanjiCount = 1168, EciCount = 719 } },
				new QrCodeSettings { Version = QrCodeVersion.v149x149, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 7208, AlphaCount = 2157, ByteCount = 1307, KanjiCount = 898, EciCount = 553 } },
				new QrCodeSettings { Version = QrCodeVersion.v153x153, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 17528, AlphaCount = 5253, ByteCount = 3183, KanjiCount = 2188, EciCount = 1347 } },
				new QrCodeSettings { Version = QrCodeVersion.v153x153, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 13800, AlphaCount = 4134, ByteCount = 2506, KanjiCount = 1722, EciCount = 1060 } },
				new QrCodeSettings { Version = QrCodeVersion.v153x153, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 9848, AlphaCount = 2949, ByteCount = 1787, KanjiCount = 1228, EciCount = 756 } },
				new QrCodeSettings { Version = QrCodeVersion.v153x153, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 7688, AlphaCount = 2301, ByteCount = 1394, KanjiCount = 958, EciCount = 590 } },
				new QrCodeSettings { Version = QrCodeVersion.v157x157, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 18448, AlphaCount = 5529, ByteCount = 3351, KanjiCount = 2303, EciCount = 1417 } },
				new QrCodeSettings { Version = QrCodeVersion.v157x157, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 14496, AlphaCount = 4343, ByteCount = 2632, KanjiCount = 1809, EciCount = 1113 } },
				new QrCodeSettings { Version = QrCodeVersion.v157x157, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 10288, AlphaCount = 3081, ByteCount = 1867, KanjiCount = 1283, EciCount = 790 } },
				new QrCodeSettings { Version = QrCodeVersion.v157x157, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 7888, AlphaCount = 2361, ByteCount = 1431, KanjiCount = 983, EciCount = 605 } },
				new QrCodeSettings { Version = QrCodeVersion.v161x161, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 19472, AlphaCount = 5836, ByteCount = 3537, KanjiCount = 2431, EciCount = 1496 } },
				new QrCodeSettings { Version = QrCodeVersion.v161x161, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 15312, AlphaCount = 4588, ByteCount = 2780, KanjiCount = 1911, EciCount = 1176 } },
				new QrCodeSettings { Version = QrCodeVersion.v161x161, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 10832, AlphaCount = 3244, ByteCount = 1966, KanjiCount = 1351, EciCount = 832 } },
				new QrCodeSettings { Version = QrCodeVersion.v161x161, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 8432, AlphaCount = 2524, ByteCount = 1530, KanjiCount = 1051, EciCount = 647 } },
				new QrCodeSettings { Version = QrCodeVersion.v165x165, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 20528, AlphaCount = 6153, ByteCount = 3729, KanjiCount = 2563, EciCount = 1577 } },
				new QrCodeSettings { Version = QrCodeVersion.v165x165, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 15936, AlphaCount = 4775, ByteCount = 2894, KanjiCount = 1989, EciCount = 1224 } },
				new QrCodeSettings { Version = QrCodeVersion.v165x165, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 11408, AlphaCount = 3417, ByteCount = 2071, KanjiCount = 1423, EciCount = 876 } },
				new QrCodeSettings { Version = QrCodeVersion.v165x165, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 8768, AlphaCount = 2625, ByteCount = 1591, KanjiCount = 1093, EciCount = 673 } },
				new QrCodeSettings { Version = QrCodeVersion.v169x169, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 21616, AlphaCount = 6479, ByteCount = 3927, KanjiCount = 2699, EciCount = 1661 } },
				new QrCodeSettings { Version = QrCodeVersion.v169x169, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 16816, AlphaCount = 5039, ByteCount = 3054, KanjiCount = 2099, EciCount = 1292 } },
				new QrCodeSettings { Version = QrCodeVersion.v169x169, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 12016, AlphaCount = 3599, ByteCount = 2181, KanjiCount = 1499, EciCount = 923 } },
				new QrCodeSettings { Version = QrCodeVersion.v169x169, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 9136, AlphaCount = 2735, ByteCount = 1658, KanjiCount = 1139, EciCount = 701 } },
				new QrCodeSettings { Version = QrCodeVersion.v173x173, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 22496, AlphaCount = 6743, ByteCount = 4087, KanjiCount = 2809, EciCount = 1729 } },
				new QrCodeSettings { Version = QrCodeVersion.v173x173, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 17728, AlphaCount = 5313, ByteCount = 3220, KanjiCount = 2213, EciCount = 1362 } },
				new QrCodeSettings { Version = QrCodeVersion.v173x173, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 12656, AlphaCount = 3791, ByteCount = 2298, KanjiCount = 1579, EciCount = 972 } },
				new QrCodeSettings { Version = QrCodeVersion.v173x173, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 9776, AlphaCount = 2927, ByteCount = 1774, KanjiCount = 1219, EciCount = 750 } },
				new QrCodeSettings { Version = QrCodeVersion.v177x177, ErrorLevel = QRCodeErrorLevel.L, Counts = new QrCodeCounts { NumericCount = 23648, AlphaCount = 7089, ByteCount = 4296, KanjiCount = 2953, EciCount = 1817 } },
				new QrCodeSettings { Version = QrCodeVersion.v177x177, ErrorLevel = QRCodeErrorLevel.M, Counts = new QrCodeCounts { NumericCount = 18672, AlphaCount = 5596, ByteCount = 3391, KanjiCount = 2331, EciCount = 1435 } },
				new QrCodeSettings { Version = QrCodeVersion.v177x177, ErrorLevel = QRCodeErrorLevel.Q, Counts = new QrCodeCounts { NumericCount = 13328, AlphaCount = 3993, ByteCount = 2420, KanjiCount = 1663, EciCount = 1024 } },
				new QrCodeSettings { Version = QrCodeVersion.v177x177, ErrorLevel = QRCodeErrorLevel.H, Counts = new QrCodeCounts { NumericCount = 10208, AlphaCount = 3057, ByteCount = 1852, KanjiCount = 1273, EciCount = 784 } }
			};
			// Row indexes line up with the switch in GetCharCountBits: 0 for MODE_NUMERIC, 1 for
			// MODE_ALPHABET, 2 for MODE_BINARY, 3 for MODE_KANJI and 4 for any other mode. For
			// example, the binary row gives 8 in the lowest version band and 16 in both higher
			// bands.
			DataLengths = new byte[][]
			{
				new byte[]{0xa, 0xc, 0xe},
				new byte[]{0x9, 0xb, 0xd},
				new byte[]{0x8, 0x10, 0x10},
				new byte[]{0x8, 0xa, 0xc},
				new byte[]{0x1, 0x2, 0x3}
			};
		}

		#endregion 생성자

		#region 정적 메소드

		/// <summary>
		/// Public entry point. It returns the pieces in text order, and joining them gives back the
		/// consumed text. A null or empty text yields an empty list. The encoding is only used to
		/// measure candidate pieces through BarcodeBase.EncodeSpecialCharacters. The option flag is
		/// handed on unchanged through every recursive call.
		/// </summary>
		internal static IList<string> SplitSegments(string text, QrCodeVersion version, QRCodeErrorLevel level, Encoding encoding, bool option)
		{
			// This list is shared by the whole recursion. Each level appends exactly one piece
			// before recursing on the rest, so the pieces end up in the same order as the text.
			var result = new List<string>();
			SplitInto(text, version, level, encoding, option, result);
			return result;
		}

		/// <summary>
		/// Produces one piece per call, then calls itself on the unconsumed remainder. The
		/// recursion depth therefore equals the number of pieces produced. Version and level are
		/// read back from the filter when recursing, so every level uses the same row of Settings.
		/// </summary>
		private static void SplitInto(string text, QrCodeVersion version, QRCodeErrorLevel level, Encoding encoding, bool option,
			IList<string> segments)
		{
			// The filter carries the requested version and level. It serves both as the lookup
			// predicate and as the source of the arguments for the recursive call.
			var filter = new QrEntryFilter();
			filter.sourceLevel = level;
			filter.sourceVersion = version;
			// An empty or null text returns before anything is added to segments. The recursive
			// call below is guarded by the same test on the remainder, so recursion never starts
			// with empty text.
			if (string.IsNullOrEmpty(text)) return;
			// Where plus FirstOrDefault yields the first row matching both the version and the
			// level, or null if no row matches.
			var settings = new QrCodeSettings(Settings.Where(filter.MatchesEntry).FirstOrDefault());
			if (settings == null) return;
			// Iterates UTF-16 code units as ToCharArray returns them. Counting them one by one
			// keeps consumed in the same units that Substring uses below.
			var chars = text.ToCharArray().ToList();
			// encoded holds the most recent encoding of the candidate piece. segment is the text
			// accepted so far, and consumed is its length in chars. The two flags stay set for the
			// rest of this call once any character has triggered them.
			var encoded = new byte[0];
			var segment = "";
			var consumed = 0;
			var hasOther = false;
			var hasFullWidth = false;
			// The header width is computed once per call, always for mode 0x4, which selects
			// DataLengths row 2. An integer version value of 9 or less gives 8 bits, and any
			// higher value gives 16, since the two upper columns of that row are equal.
			var lengthBits = GetCharCountBits(0x4, (int)filter.sourceVersion);
			foreach (var ch in chars)
			{
				// Counts is read back from settings on every pass, so each check below sees
				// whatever the row holds at that moment.
				QrCodeCounts counts = settings.Counts;
				// A non-positive budget returns straight out of the method. No piece is added and
				// no recursion happens, so none of the remaining text appears in the result.
				if (counts.NumericCount <= 0) return;
				// Classes are tested in a fixed order: digit, then full-width, then symbol, then
				// everything else. A character matching several tests is counted only under the
				// first one. Reordering these branches would change which count is decremented and
				// which flag is raised.
				if (CharClassifier.IsDigit(ch)) counts.AlphaCount -= 0x1;
				else if (CharClassifier.IsFullWidth(ch))
				{
					// Marks that a full-width character has been seen. From here on, every later
					// character in this call goes through the encoded-length check.
					hasFullWidth = true;
					counts.EciCount -= 0x1;
				}
				else if (CharClassifier.IsSymbol(ch)) counts.ByteCount -= 0x1;
				else
				{
					// Anything that is not a digit, full-width or a symbol lands here. It turns on
					// the encoded-length check for the rest of the call, the same as a full-width
					// character does.
					hasOther = true;
					counts.KanjiCount -= 0x1;
				}
				// Checked after the decrement but before the character is appended. On a break the
				// current character stays out of this piece and becomes the first character of the
				// next one.
				if (settings.HasMissingSegment()) break;
				// Until one of the flags is set, no length check runs. A run made only of digits
				// and symbols therefore grows until another exit below is taken or the text ends.
				// The non-short-circuit | gives the same result as || on these two bools.
				if (hasOther | hasFullWidth)
				{
					// The whole candidate piece, with the new character appended, is encoded, not
					// just the new character. Multi-byte encodings and any special-character
					// handling are therefore counted for the full piece.
					encoded = BarcodeBase.EncodeSpecialCharacters(string.Concat(segment, ch.ToString()), encoding);
					// This is a quick upper estimate. With lengthBits 8 and a NumericCount of 152,
					// 17 bytes cost 4 + 8 + 136 = 148 bits and pass. At 18 bytes the cost is 4 + 8
					// + 144 = 156 bits, which exceeds 152 and leads to the second check.
					if (GetBitLength(encoded, lengthBits) > counts.NumericCount)
					{
						// fhl sets used through its ref parameter. It starts at zero so the
						// comparison below reads only what fhl wrote.
						int used = 0;
						// Only when the quick estimate is over budget does QrCodeEngineBase.fhl
						// get a say. The character is rejected if fhl returns more than
						// NumericCount. It is also rejected if fhl reports using fewer bytes than
						// were encoded. The character is kept only when both tests pass.
						if (QrCodeEngineBase.fhl(encoded, 0, counts.NumericCount, (int)filter.sourceVersion, ref used, false) > counts.NumericCount) break;
						if (used < encoded.Length) break;
					}
				}
				// A character that reached this point is accepted. consumed advances by one code
				// unit so the remainder can be sliced exactly after the loop.
				segment += ch.ToString();
				consumed += 0x1;
			}
			// The piece is added whether the loop ran to the end of the text or broke early on a
			// rejected character.
			segments.Add(segment);
			// Slices off what this level accepted. For example, a 30-char text with consumed at 17
			// leaves the 13 chars starting at index 17 for the next level.
			string rest = text.Substring(consumed, text.Length - consumed);
			// Recurses with the same version, level, encoding and option. The next level looks up
			// the row again and starts its own piece, flags and tallies from the beginning.
			if (!string.IsNullOrEmpty(rest)) SplitInto(rest, filter.sourceVersion, filter.sourceLevel, encoding, option, segments);
		}
		/// <summary>
		/// Returns the width of the length header for a mode and version. The mode chooses a
		/// DataLengths row and the version chooses one of its three columns.
		/// </summary>
		private static int GetCharCountBits(byte mode, int version)
		{
			// Every branch of the switch assigns a row, so lengths is always one of the five
			// DataLengths arrays when the band test runs.
			byte[] lengths = null;
			// The cases use the named mode constants. Any other mode value, including combined
			// bits, reaches the default row.
			switch (mode)
			{
				// MODE_NUMERIC selects row 0.
				case MODE_NUMERIC:
					lengths = DataLengths[0x0];
					break;
				// MODE_ALPHABET selects row 1.
				case MODE_ALPHABET:
					lengths = DataLengths[0x1];
					break;
				// MODE_BINARY selects row 2. This is the only case SplitInto reaches, since it
				// always passes 0x4.
				case MODE_BINARY:
					lengths = DataLengths[0x2];
					break;
				// MODE_KANJI selects row 3.
				case MODE_KANJI:
					lengths = DataLengths[0x3];
					break;
				// Any unlisted mode falls back to row 4.
				default:
					lengths = DataLengths[0x4];
					break;
			}
			// The version bands are inclusive at the top. A version of 9 takes column 0, 10
			// through 26 take column 1, and 27 or more take column 2. For example, mode 0x4 with
			// version 10 gives 16.
			if (lengths == null) return 0;
			else if (version <= 0x9) return lengths[0x0];
			else if (version <= 0x1a) return lengths[0x1];
			else return lengths[0x2];
		}
		/// <summary>
		/// Estimates the bit cost of one piece: a fixed 4-bit field, the header of lengthBits, and
		/// 8 bits per encoded byte. It does not depend on the content of the bytes, only on their
		/// count.
		/// </summary>
		private static int GetBitLength(byte[] data, int lengthBits)
		{
			// The total is built up in steps so that each part of the estimate appears on its own
			// line.
			int bits;
			// The fixed 4-bit field plus the header width. With lengthBits 16 this starts at 20.
			bits = 0x4 + lengthBits;
			// The left shift by 3 multiplies the byte count by 8. For example, 5 bytes add 40
			// bits, so with lengthBits 16 the total is 60.
			bits += data.Length << 0x3;
			return bits;
		}
		#endregion 정적 메소드

		/// <summary>
		/// Holds the requested level and version, so a method group can act as the LINQ predicate
		/// in SplitInto. SplitInto also reads these fields back when recursing.
		/// </summary>
		private sealed class QrEntryFilter
		{
			/// <summary>
			/// Both fields must be set before MatchesEntry is used. SplitInto assigns them
			/// immediately after constructing the filter.
			/// </summary>
			public QRCodeErrorLevel sourceLevel;
			public QrCodeVersion sourceVersion;

			/// <summary>
			/// Matches a row only when both the error level and the version are equal. A row
			/// matching just one of them is not selected.
			/// </summary>
			internal bool MatchesEntry(QrCodeSettings entry)
			{
				return entry.ErrorLevel == sourceLevel && entry.Version == sourceVersion;
			}
		}

	}
}
