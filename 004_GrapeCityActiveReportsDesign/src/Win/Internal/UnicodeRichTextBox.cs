/*
 * Reads the text, text length and selection length of a rich edit control by sending Win32
 * messages that use the UTF-16 code page 1200 and CRLF line breaks; the setters pass straight
 * through to RichTextBox.
 */
using System.Text;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Extended RichTextBox.
	/// Provides adaptation of Text, TextLength and SelectionLength properties
	/// to use messages rather than legacy getters.
	/// </summary>
	internal class UnicodeRichTextBox : RichTextBox
	{
		private const int GTL_USECRLF = 1;
		private const int GT_USECRLF = 1;
		private const int EM_EXGETSEL = 1076;
		private const int EM_GETTEXTEX = 1118;
		private const int EM_GETTEXTLENGTHEX = 1119;

		/// <inheritdoc/>
		public override string Text
		{
			get
			{
				var textLength = GetTextLength(GTL_USECRLF);
				// cb adds two bytes for the terminator, and the StringBuilder is sized to cb / 2
				// characters.
				var gettextex = new RichEditNative.GETTEXTEX()
				{
					cb = textLength + 2,
					flags = GT_USECRLF,
					codepage = 1200,
				};
				var sb = new StringBuilder(gettextex.cb / 2);
				NativeMethods2.SendMessage(Handle, EM_GETTEXTEX, ref gettextex, sb);
				return sb.ToString();
			}
			set => base.Text = value;
		}

		/// <inheritdoc/>
		public override int TextLength => GetTextLength(GTL_USECRLF) / 2;

		/// <inheritdoc/>
		public override int SelectionLength
		{
			get
			{
				var selection = new RichEditNative.CHARRANGE();
				NativeMethods2.SendMessage(Handle, EM_EXGETSEL, 0, ref selection);
				// EM_EXGETSEL fills cpMin and cpMax, so their difference is the selected character
				// count, which is zero when only a caret is placed.
				return selection.cpMax - selection.cpMin;
			}
			set => base.SelectionLength = value;
		}

		private int GetTextLength(int gtl)
		{
			var gettextlengthex = new RichEditNative.GETTEXTLENGTHEX()
			{
				flags = gtl,
				codepage = 1200, // Unicode
			};
			// TextLength halves this result, while Text adds two to it and uses the sum as a byte
			// count.
			return NativeMethods2.SendMessage(Handle, EM_GETTEXTLENGTHEX, ref gettextlengthex, 0);
		}
	}
}
