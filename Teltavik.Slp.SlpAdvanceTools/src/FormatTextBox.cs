// Written for the build: a text box for values written in fixed groups, such as an IP address
// ("000.000.000.000"): FormatTxt gives the groups (runs of '0', one character a digit) and
// ListSeparator the text between them. InitialControl(value) takes the groups' digits one after
// the other, each group padded to its width (as the Uni7 machine list hands them), and shows them
// joined by the separator; while editable the box takes only digits and the separator.
using System;
using System.Text;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class FormatTextBox : TextBox
	{
		private string m_sListSeparator = ".";
		private string m_sFormatTxt = "";
		private int[] m_aGroupWidths = new int[0];

		public string ListSeparator
		{
			get { return m_sListSeparator; }
			set { m_sListSeparator = value ?? ""; }
		}

		public string FormatTxt
		{
			get { return m_sFormatTxt; }
			set { m_sFormatTxt = value ?? ""; }
		}

		/// <summary>Reads the groups from FormatTxt and empties the box.</summary>
		public void InitialControl()
		{
			string[] aGroups = m_sListSeparator.Length > 0
				? m_sFormatTxt.Split(new string[] { m_sListSeparator }, StringSplitOptions.None)
				: new string[] { m_sFormatTxt };
			m_aGroupWidths = new int[aGroups.Length];
			for (int i = 0; i < aGroups.Length; i++)
				m_aGroupWidths[i] = aGroups[i].Length;
			MaxLength = m_sFormatTxt.Length;
			Text = "";
		}

		/// <summary>Shows sValue, the groups' characters one after the other, each group trimmed.</summary>
		public void InitialControl(string sValue)
		{
			if (m_aGroupWidths.Length == 0)
				InitialControl();
			sValue = sValue ?? "";
			StringBuilder sb = new StringBuilder();
			int nPos = 0;
			for (int i = 0; i < m_aGroupWidths.Length; i++)
			{
				int nLen = Math.Max(0, Math.Min(m_aGroupWidths[i], sValue.Length - nPos));
				if (i > 0)
					sb.Append(m_sListSeparator);
				sb.Append(sValue.Substring(nPos, nLen).Trim());
				nPos += nLen;
			}
			Text = sb.ToString();
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!ReadOnly && !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)
				&& m_sListSeparator.IndexOf(e.KeyChar) < 0)
			{
				e.Handled = true;
				return;
			}
			base.OnKeyPress(e);
		}
	}
}
