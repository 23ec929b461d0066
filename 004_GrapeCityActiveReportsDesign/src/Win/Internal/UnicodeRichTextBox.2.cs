/*
 * Reads text, text length and selection length by sending messages straight to the control's
 * handle, while the setters defer to the base RichTextBox.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class UnicodeRichTextBox : global::System.Windows.Forms.RichTextBox
	{
		public override global::System.String Text
		{
			get
			{
				int textLength = GetTextLength( 1 );

				var ex = new WindowNative.GETTEXTEX();
				// The buffer is sized from the reported length plus two; for example, a reported
				// 10 gives cb 12 and a StringBuilder capacity of 6.
				ex.cb = textLength + 2;
				ex.flags = 1;
				ex.codepage = 1200;

				var text = new global::System.Text.StringBuilder( ex.cb / 2 );
				RichEditNative.SendMessage( this.Handle, 1118, ref ex, text );
				return text.ToString();
			}
			set
			{
				base.Text = value;
			}
		}

		public override int TextLength
		{
			get
			{
				// Halves the same reported length, so a reported 10 yields 5.
				return GetTextLength( 1 )/2;
			}
		}

		public override int SelectionLength
		{
			get
			{
				var ch = new WindowNative.CHARRANGE();
				RichEditNative.SendMessage( this.Handle, 1076, 0, ref ch );
				// The control fills the range, and the length is its end minus its start; for
				// example, 3 to 7 gives 4.
				return ch.cpMax - ch.cpMin;
			}
			set
			{
				base.SelectionLength = value;
			}
		}

		private int GetTextLength( int flags )
		{
			var len = new WindowNative.GETTEXTLENGTHEX();
			len.flags = flags;
			len.codepage = 1200;
			return RichEditNative.SendMessage( this.Handle, 1119, ref len, 0 );
		}
	}
}
