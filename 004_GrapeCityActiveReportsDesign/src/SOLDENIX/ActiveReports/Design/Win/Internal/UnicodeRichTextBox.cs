/*
 * Reads text, length and selection through Win32 messages as UTF-16 rather than through the base
 * RichTextBox, whose setters are still used.
 */
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using u = GrapeCity.ActiveReports.Design.NativeMethods3;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class UnicodeRichTextBox : RichTextBox
	{
		private const int EM_EXGETSEL = 1076;
		private const int EM_GETTEXTEX = 1118;
		private const int EM_GETTEXTLENGTHEX = 1119;

		public override string Text
		{
			get
			{
				// The returned length is in bytes of UTF-16 text (codepage 1200), which is why
				// TextLength halves it.
				int length = GetTextLength(1 | 16);

				u.GetTextExInfo textex = new u.GetTextExInfo
				{
					cb = length + 2,
					codepage = 1200,
					flags = 1
				};

				var sb = new StringBuilder(textex.cb / 2);
				NativeMethods3.SendMessage(Handle, EM_GETTEXTEX, ref textex, sb);

				return sb.ToString();
			}

			set
			{
				base.Text = value;
			}
		}

		public override int TextLength { get { return GetTextLength(1 | 16) / 2; } }

		public override int SelectionLength
		{
			get
			{
				DdrDesigner.NativeMethods.CHARRANGE result = new DdrDesigner.NativeMethods.CHARRANGE();
				DdrDesigner.NativeMethods.SendMessage(new HandleRef(this, Handle), EM_EXGETSEL, 0, ref result);
				// The end minus the start position gives the selection length, 0 when nothing is
				// selected.
				return result.cpMax - result.cpMin;
			}

			set
			{
				base.SelectionLength = value;
			}
		}

		private int GetTextLength(int flags)
		{
			u.GetTextLengthExInfo getlengthex = new u.GetTextLengthExInfo { flags = flags, codepage = 1200 };
			return NativeMethods3.SendMessage(Handle, EM_GETTEXTLENGTHEX, ref getlengthex, 0);
		}
	}
}
