using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Written for the build (declared nowhere in the tree; members from its callers): the section designer's in-place
	/// rich text editing helpers, the selection's font size, name and style and the paragraph alignment, and the raw
	/// window message send that forwards keys to the edit box.
	/// </summary>
	internal static class DDRichTextBoxExtension
	{
		private const int EM_SETPARAFORMAT = 0x0447;
		private const int PFM_ALIGNMENT = 0x0008;

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		internal static extern IntPtr SendMessage2(HandleRef hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, ref ParaFormat lParam);

		/// <summary>
		/// The selection's font size in twips, or -1 when the selection mixes fonts.
		/// </summary>
		internal static float GetSelFontSize(this RichTextBox box)
		{
			var font = box.SelectionFont;
			return font == null ? -1f : font.SizeInPoints * 20f;
		}

		/// <summary>
		/// Sets the size (in points) of every character of the selection, keeping each one's face and style.
		/// </summary>
		internal static void SetSelFontSize(this RichTextBox box, float size) =>
			ApplyToSelection(box, font => new Font(font.FontFamily, size, font.Style, GraphicsUnit.Point));

		/// <summary>
		/// The selection's font name, or null when the selection mixes fonts.
		/// </summary>
		internal static string GetSelFontName(this RichTextBox box) => box.SelectionFont?.Name;

		/// <summary>
		/// Sets the face of every character of the selection, keeping each one's size and style.
		/// </summary>
		internal static void SetSelFontName(this RichTextBox box, string name) =>
			ApplyToSelection(box, font => new Font(name, font.SizeInPoints, font.Style, GraphicsUnit.Point));

		internal static void ToggleSelectionBold(this RichTextBox box) => ToggleStyle(box, FontStyle.Bold);

		internal static void ToggleSelectionItalic(this RichTextBox box) => ToggleStyle(box, FontStyle.Italic);

		internal static void ToggleSelectionUnderline(this RichTextBox box) => ToggleStyle(box, FontStyle.Underline);

		/// <summary>
		/// Sets the selected paragraphs' alignment by its raw code (1 left, 2 right, 3 center, 4 justify), which covers
		/// justify, a value <see cref="HorizontalAlignment"/> lacks.
		/// </summary>
		internal static void SetAlignment(this RichTextBox box, int alignment)
		{
			var format = new ParaFormat { cbSize = Marshal.SizeOf(typeof(ParaFormat)), dwMask = PFM_ALIGNMENT, wAlignment = (short)alignment };
			SendMessage(new HandleRef(box, box.Handle), EM_SETPARAFORMAT, 0, ref format);
		}

		// The style goes on when the selection does not have it all through, and off when it does.
		private static void ToggleStyle(RichTextBox box, FontStyle style)
		{
			bool on = box.SelectionFont == null || (box.SelectionFont.Style & style) == 0;
			ApplyToSelection(box, font => new Font(font, on ? font.Style | style : font.Style & ~style));
		}

		// A selection of one font changes at once; a mixed one character by character, and the selection is restored.
		private static void ApplyToSelection(RichTextBox box, Func<Font, Font> change)
		{
			int start = box.SelectionStart, length = box.SelectionLength;
			if (box.SelectionFont != null || length == 0)
			{
				box.SelectionFont = change(box.SelectionFont ?? box.Font);
				return;
			}
			for (int i = start; i < start + length; i++)
			{
				box.Select(i, 1);
				box.SelectionFont = change(box.SelectionFont ?? box.Font);
			}
			box.Select(start, length);
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct ParaFormat
		{
			public int cbSize;
			public int dwMask;
			public short wNumbering;
			public short wReserved;
			public int dxStartIndent;
			public int dxRightIndent;
			public int dxOffset;
			public short wAlignment;
			public short cTabCount;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public int[] rgxTabs;
		}
	}
}
