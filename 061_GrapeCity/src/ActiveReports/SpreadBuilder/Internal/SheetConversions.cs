/*
 * Static helpers for writing XLS and XLSX workbooks. They give per-format limits, convert between
 * column width units, twips, pixels and EMUs, and map SpreadBuilder enums onto OpenXml values.
 * Every format check compares only against Xlsx, so any other format gets the XLS value. The size
 * conversions chain together: width units or twips become pixels at 96 DPI, then EMUs.
 * ConvertCellSize uses them to express an offset relative to a cell's size. There is no mutable
 * state, only constants and readonly tables.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Cells;
using GrapeCity.SpreadBuilder.Imaging;
using GrapeCity.SpreadBuilder.Style;
using System;
using FileFormat = GrapeCity.SpreadBuilder.FileFormat;
using ImageLineStyle = GrapeCity.SpreadBuilder.Imaging.ImageLineStyle;
using UnderlineValues = DocumentFormat.OpenXml.Spreadsheet.UnderlineValues;
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Resources = GrapeCity.SpreadBuilder.Resources;
	using BorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;
	internal static class SheetConversions
	{
		public const int EMUS_PER_INCH = 914400;
		public const int EMUS_PER_POINT = 12700;
		/// <summary>
		/// The Get methods below return these same limits, though most of them write the numbers
		/// out literally rather than using the constants.
		/// </summary>
		public const int XLS_MAX_COLUMN_COUNT = 256;
		public const int XLSX_MAX_COLUMN_COUNT = 16384;
		public const int XLS_MAX_ROW_COUNT = 65536;
		public const int XLSX_MAX_ROW_COUNT = 1048576;
		public const int XLS_MAX_HPB_COUNT = 1026;
		public const int XLSX_MAX_HPB_COUNT = 1022;
		public const int XLS_MAX_VPB_COUNT = 255;
		public const int XLSX_MAX_VPB_COUNT = 1023;
		public const int XLS_MAX_PASSWORD_LENGTH = 15;
		public const int XLSX_MAX_PASSWORD_LENGTH = 255;
		public const float DefaultRowHeight = 12.75f;
		public const int DpiX = 96;
		/// <summary>
		/// Both tables have five format indexes at the same positions. The _JP table swaps in a
		/// different set.
		/// </summary>
		internal static readonly ushort[] DEFAULT_BUILTINSTYLES_FORMATINDEXES = new ushort[]
		{
			44,
			42,
			9,
			43,
			41
		};
		internal static readonly ushort[] DEFAULT_BUILTINSTYLES_FORMATINDEXES_JP = new ushort[]
		{
			8,
			6,
			9,
			40,
			38
		};
		/// <summary>
		/// All six records use level 255 and differ only in their XF index and built-in style
		/// number.
		/// </summary>
		internal static readonly BuiltInStyle[] DEFAULT_BUILTINSTYLES = new BuiltInStyle[]
		{
			new BuiltInStyle { level = 255, indexXF = 32787, builtInStyleNo = 3 },
			new BuiltInStyle { level = 255, indexXF = 32788, builtInStyleNo = 6 },
			new BuiltInStyle { level = 255, indexXF = 32784, builtInStyleNo = 4 },
			new BuiltInStyle { level = 255, indexXF = 32785, builtInStyleNo = 7 },
			new BuiltInStyle { level = 255, indexXF = 32768, builtInStyleNo = 0 },
			new BuiltInStyle { level = 255, indexXF = 32786, builtInStyleNo = 5 }
		};
		internal static readonly int JAPANESE_LCID = 1041;
		internal static readonly string DEFAULT_AUTHOR = "SpreadBuilder";
		internal static readonly string DEFAULT_PROTECTEDBY = Resources.ProtectedByDefault;
		public static string FileFormatString(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return "XLS";
			}
			return "XLSX";
		}
		public static int GetMaxPasswordLength(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return XLS_MAX_PASSWORD_LENGTH;
			}
			return 255;
		}
		public static int GetMaxColumnCount(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return 256;
			}
			return 16384;
		}
		public static int GetMaxRowCount(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return 65536;
			}
			return 1048576;
		}
		public static int GetMaxHorizontalPageBreaksCount(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return 1026;
			}
			return 1022;
		}
		public static int GetMaxVerticalPageBreaksCount(FileFormat version)
		{
			if (version != FileFormat.Xlsx)
			{
				return 255;
			}
			return 1023;
		}
		/// <summary>
		/// The width is in 1/256 of a character. For example, 2560 at 7 pixels per char gives
		/// 2560*7/256 = 70 px. Math.Round with no mode rounds midpoints to even.
		/// </summary>
		internal static int ColumnWidthToPixels(int width, float pixelsPerChar)
		{
			return (int)Math.Round((double)((float)width * pixelsPerChar / 256f), 0);
		}
		/// <summary>
		/// Twips divided by 20 give points, divided by 72 give inches, and multiplied by 96 give
		/// pixels. For example, 255 twips = 12.75 pt = 17 px.
		/// </summary>
		internal static float TwipsToPixels(int twips)
		{
			return (float)twips / 20f / 72f * 96f;
		}
		/// <summary>
		/// The width is rounded to whole pixels before converting, so the result is always a
		/// multiple of 9525 EMUs, the size of one pixel.
		/// </summary>
		internal static float ColumnWidthToEmus(int width, float pixelsPerChar)
		{
			return SheetConversions.PixelsIntToEmus(SheetConversions.ColumnWidthToPixels(width, pixelsPerChar));
		}
		internal static float TwipsToEmus(int twips)
		{
			return SheetConversions.PixelsToEmus(SheetConversions.TwipsToPixels(twips));
		}
		internal static float PixelsIntToEmus(int pixels)
		{
			return SheetConversions.PixelsToEmus((float)pixels);
		}
		internal static float PixelsToEmus(float pixels)
		{
			// At 96 pixels per inch, one pixel is 914400/96 = 9525 EMUs.
			return pixels / 96f * 914400f;
		}
		/// <summary>
		/// Each byte is written as a decimal number, so {1, 255} with "," gives "1,255". A null
		/// array gives an empty string.
		/// </summary>
		internal static string JoinBytes(byte[] bytes, string separator)
		{
			string result = string.Empty;
			if (bytes != null)
			{
				int count = bytes.Length;
				string[] parts = new string[count];
				for (int i = 0; i < count; i++)
				{
					parts[i] = bytes[i].ToString();
				}
				result = string.Join(separator, parts);
			}
			return result;
		}
		/// <summary>
		/// This is not the exact inverse of ColumnWidthToPixels, because the result is truncated,
		/// not rounded.
		/// </summary>
		internal static int ColumnWidthFromPixels(float pixels, float pixelsPerChar)
		{
			// For example, 70 px at 7 pixels per char gives 2560, while 70.5 px gives 2578.28,
			// which truncates to 2578.
			return (int)Math.Truncate((double)(pixels / pixelsPerChar * 256f));
		}
		internal static int PointsToWidthUnits(float value)
		{
			// The result is rounded up, so 1 gives 1512 and 0.01 gives ceiling(15.12) = 16.
			return (int)Math.Ceiling((double)(value * 72f * 21f));
		}
		internal static ushort BorderLineStyleIndex(BorderLineStyle style)
		{
			// Values 0 through 7 pass through unchanged, and anything else becomes 3.
			if ((short)style >= 0 && (short)style <= 7)
			{
				return (ushort)style;
			}
			return 3;
		}
		internal static UnderlineValues ToUnderlineValue(FontUnderlineStyles style)
		{
			// None, and any value not listed, falls through to UnderlineValues.None. The
			// accounting styles are matched inside the default branch, which gives the same result
			// as separate cases.
			switch (style)
			{
			case FontUnderlineStyles.None:
				break;
			case FontUnderlineStyles.Single:
				return UnderlineValues.Single;
			case FontUnderlineStyles.Double:
				return UnderlineValues.Double;
			default:
				if (style == FontUnderlineStyles.SingleAcc)
				{
					return UnderlineValues.SingleAccounting;
				}
				if (style == FontUnderlineStyles.DoubleAcc)
				{
					return UnderlineValues.DoubleAccounting;
				}
				break;
			}
			return UnderlineValues.None;
		}
		internal static PartTypeInfo ToImagePartType(MSOBLIPTYPE blipType)
		{
			// Any blip type not listed here falls back to Bmp instead of throwing.
			switch (blipType)
			{
			case MSOBLIPTYPE.msoblipEMF:
				return ImagePartType.Emf;
			case MSOBLIPTYPE.msoblipPNG:
				return ImagePartType.Png;
			case MSOBLIPTYPE.msoblipJPEG:
				return ImagePartType.Jpeg;
			case MSOBLIPTYPE.msoblipWMF:
				return ImagePartType.Wmf;
			default:
				return ImagePartType.Bmp;
			}
		}
		internal static string ErrorValueText(BiffCellBoolErrValues value)
		{
			// Only the seven error codes have text. Any other value, such as a boolean, throws.
			switch (value)
			{
			case BiffCellBoolErrValues.Null:
				return "#NULL!";
			case BiffCellBoolErrValues.Div0:
				return "#DIV/0!";
			case BiffCellBoolErrValues.Value:
				return "#VALUE!";
			case BiffCellBoolErrValues.Ref:
				return "#REF!";
			case BiffCellBoolErrValues.Name:
				return "#NAME?";
			case BiffCellBoolErrValues.NA:
				return "#N/A";
			case BiffCellBoolErrValues.Num:
				return "#NUM!";
			}
			throw new ArgumentException("Should be an error value.");
		}
		internal static PresetLineDashValues ToPresetLineDash(LineStyles style)
		{
			// SquareDot and RoundDot both map to SystemDot. Unlike ToImageLineDash, which falls
			// back to Solid, an unlisted style throws here.
			switch (style)
			{
			case LineStyles.Dash:
				return PresetLineDashValues.Dash;
			case LineStyles.DashDot:
				return PresetLineDashValues.DashDot;
			case LineStyles.LongDash:
				return PresetLineDashValues.LargeDash;
			case LineStyles.LongDashDot:
				return PresetLineDashValues.LargeDashDot;
			case LineStyles.LongDashDotDot:
				return PresetLineDashValues.LargeDashDotDot;
			case LineStyles.SmallDash:
				return PresetLineDashValues.SystemDash;
			case LineStyles.SmallDashSquareDot:
				return PresetLineDashValues.SystemDashDot;
			case LineStyles.SmallDashSquareDotSquareDot:
				return PresetLineDashValues.SystemDashDotDot;
			case LineStyles.LooselySpacedSquareDot:
				return PresetLineDashValues.Dot;
			case LineStyles.SquareDot:
			case LineStyles.RoundDot:
				return PresetLineDashValues.SystemDot;
			case LineStyles.Solid:
				return PresetLineDashValues.Solid;
			default:
				throw new ArgumentException("Wrong LineStyles.");
			}
		}
		internal static LineEndValues ToLineEndValue(LineArrowHeadStyles style)
		{
			// Unlisted styles, including none, produce no line end.
			switch (style)
			{
			case LineArrowHeadStyles.Open:
				return LineEndValues.Triangle;
			case LineArrowHeadStyles.Filled:
				return LineEndValues.Stealth;
			case LineArrowHeadStyles.DoubleEndedOpen:
				return LineEndValues.Diamond;
			case LineArrowHeadStyles.DoubleEndedFilled:
				return LineEndValues.Oval;
			default:
				return LineEndValues.None;
			}
		}
		internal static PresetLineDashValues ToImageLineDash(ImageLineStyle style)
		{
			switch (style)
			{
			case ImageLineStyle.Dash:
				return PresetLineDashValues.SystemDash;
			case ImageLineStyle.DashDot:
				return PresetLineDashValues.SystemDashDot;
			case ImageLineStyle.DashDotDot:
				return PresetLineDashValues.SystemDashDotDot;
			case ImageLineStyle.Dot:
				return PresetLineDashValues.SystemDot;
			default:
				return PresetLineDashValues.Solid;
			}
		}
		/// <summary>
		/// Builds a 16.16 fixed-point value: the low two bytes hold the fraction scaled by 65536,
		/// and the high two bytes hold the integer part. Byte order follows BitConverter. For
		/// example, 1.5 gives integer 1 and fraction 32768, which is 00 80 01 00 on a little-endian
		/// machine.
		/// </summary>
		internal static byte[] ToFixedPointBytes(float value)
		{
			// Using Floor keeps the fraction non-negative. For example, -1.25 gives -2 plus 0.75,
			// so the fraction is 49152.
			short integerPart = (short)Math.Floor((double)value);
			ushort fractionPart = (ushort)((double)(value - (float)integerPart) * 65536.0);
			byte[] integerBytes = BitConverter.GetBytes(integerPart);
			byte[] fractionBytes = BitConverter.GetBytes(fractionPart);
			byte[] result = new byte[4];
			fractionBytes.CopyTo(result, 0);
			integerBytes.CopyTo(result, 2);
			return result;
		}
		/// <summary>
		/// Scales a pixel offset inside a row or column to a fraction of that cell's size, out of
		/// 256 for rows and 1024 for columns. For example, a 70 px column with offset 35 gives
		/// 35/70*1024 = 512. A row of 255 twips is 17 px, so offset 17 gives 256.
		/// </summary>
		internal static int ConvertCellSize(DDSheet sheet, int index, int offset, bool isRow)
		{
			// A zero offset returns before the cell size is read, so the sheet is not consulted
			// for it.
			if (offset == 0)
			{
				return 0;
			}
			int scale = isRow ? 256 : 1024;
			int size = 0;
			if (isRow)
			{
				// Row height is stored in twips, and the cast truncates it to whole pixels before
				// it is used as the divisor.
				size = (int)SheetConversions.TwipsToPixels(sheet.GetRowHeight(index));
			}
			else
			{
				size = SheetConversions.ColumnWidthToPixels((int)sheet.ColInfos.GetColumnWidth((short)index), sheet.ParentSheets.OwnerBook.PixelsPerChar);
			}
			// The ratio is computed in floats and then truncated, so 20 of 70 px gives 292.57,
			// which becomes 292.
			return (int)((float)offset / (float)size * (float)scale);
		}
	}
}
