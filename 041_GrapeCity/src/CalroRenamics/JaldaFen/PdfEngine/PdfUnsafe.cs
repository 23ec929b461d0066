using System;
using System.Runtime.InteropServices;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its callers (PdfFonts, GdiTtfReader): declarations of the documented
	/// Windows GDI functions and structures that read font tables and glyph placement from a device context.
	/// They need gdi32.dll (Windows).
	/// </summary>
	internal static class PdfUnsafe
	{
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>GetFontData into <paramref name="buffer"/>; returns the bytes copied or uint.MaxValue (GDI_ERROR).</summary>
		[DllImport("gdi32.dll")]
		public static extern uint GetFontData(IntPtr hdc, int dwTable, int dwOffset, [Out] byte[] buffer, int cbData);

		/// <summary>GetFontData with a null buffer: returns the table size or uint.MaxValue (GDI_ERROR).</summary>
		[DllImport("gdi32.dll", EntryPoint = "GetFontData")]
		public static extern uint GetFontDataSize(IntPtr hdc, int dwTable, int dwOffset, IntPtr buffer, int cbData);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateFontIndirectW")]
		public static extern IntPtr CreateFontIndirect([In, MarshalAs(UnmanagedType.LPStruct)] LOGFONT lplf);

		[DllImport("gdi32.dll")]
		public static extern uint GetFontLanguageInfo(IntPtr hdc);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetCharacterPlacementW")]
		public static extern uint GetCharacterPlacement(IntPtr hdc, [MarshalAs(UnmanagedType.LPWStr)] string lpString, int nCount,
			int nMaxExtent, ref GcpResults lpResults, GcpFlags dwFlags);

		/// <summary>The LOGFONTW structure (Font.ToLogFont fills it).</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class LOGFONT
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		/// <summary>The GCP_RESULTSW structure.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct GcpResults
		{
			public int StructSize;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string OutString;
			public IntPtr Order;
			public IntPtr Dx;
			public IntPtr CaretPos;
			public IntPtr Class;
			public IntPtr Glyphs;
			public int GlyphCount;
			public int MaxFit;
		}

		/// <summary>The GCP_* flags of GetCharacterPlacement (and of GetFontLanguageInfo's result).</summary>
		[Flags]
		public enum GcpFlags : uint
		{
			None = 0,
			Dbcs = 0x0001,
			Reorder = 0x0002,
			UseKerning = 0x0008,
			GlyphShape = 0x0010,
			Ligate = 0x0020,
			Diacritic = 0x0100,
			Kashida = 0x0400,
			Error = 0x8000,
			Justify = 0x00010000,
			ClassIn = 0x00080000,
			MaxExtent = 0x00100000,
			JustifyIn = 0x00200000,
			DisplayZwg = 0x00400000,
			SymSwapOff = 0x00800000,
			NumericOverride = 0x01000000,
			NeutralOverride = 0x02000000,
			NumericsLatin = 0x04000000,
			NumericsLocal = 0x08000000
		}
	}
}
