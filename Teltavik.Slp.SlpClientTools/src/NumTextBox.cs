// Written for the build: the numeric text box of Teltavik.Slp.SlpClientTools, with the members
// its callers in the SLP programs use.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Text box for a whole number kept in the smallest unit: with m_nDecPtDigits = 1 the value
	/// 123 shows as "12.3". Only digits (a minus sign when m_nMinValue is below zero, a decimal
	/// point when m_nDecPtDigits is above zero) can be typed, and the value read back is held
	/// within m_nMinValue..m_nMaxValue.
	/// </summary>
	public class NumTextBox : TextBox
	{
		/// <summary>Digits after the decimal point that the text shows.</summary>
		public int m_nDecPtDigits = 0;
		/// <summary>Smallest value, in the smallest unit.</summary>
		public int m_nMinValue = 0;
		/// <summary>Largest value, in the smallest unit.</summary>
		public int m_nMaxValue = int.MaxValue;

		/// <summary>
		/// The value in the smallest unit. Reading it parses the text and holds the result
		/// within the range; setting it writes the text.
		/// </summary>
		public int NumValue
		{
			get { return Clamp(ParseText(Text)); }
			set { Text = Format(value); }
		}

		private int Clamp(long nValue)
		{
			if (nValue < m_nMinValue) nValue = m_nMinValue;
			if (nValue > m_nMaxValue) nValue = m_nMaxValue;
			return (int)nValue;
		}

		private long Scale
		{
			get
			{
				long nScale = 1;
				for (int i = 0; i < m_nDecPtDigits; i++) nScale *= 10;
				return nScale;
			}
		}

		/// <summary>
		/// Value of the text in the smallest unit; digits past m_nDecPtDigits are dropped and an
		/// empty or unreadable text counts as 0.
		/// </summary>
		private long ParseText(string sText)
		{
			decimal dValue;
			if (!decimal.TryParse(sText.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue))
				return 0;
			dValue = decimal.Truncate(dValue * Scale);
			if (dValue > long.MaxValue / 2) return long.MaxValue / 2;
			if (dValue < long.MinValue / 2) return long.MinValue / 2;
			return (long)dValue;
		}

		private string Format(int nValue)
		{
			if (m_nDecPtDigits <= 0)
				return nValue.ToString(CultureInfo.InvariantCulture);
			return ((decimal)nValue / Scale).ToString("F" + m_nDecPtDigits, CultureInfo.InvariantCulture);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			bool bAllowed = char.IsDigit(c) || char.IsControl(c)
				|| (c == '-' && m_nMinValue < 0 && SelectionStart == 0 && Text.IndexOf('-') < 0)
				|| (c == '.' && m_nDecPtDigits > 0 && Text.IndexOf('.') < 0);
			if (!bAllowed)
				e.Handled = true;
			base.OnKeyPress(e);
		}

		/// <summary>
		/// On leaving, the text is rewritten with the value held in range.
		/// </summary>
		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			if (!ReadOnly)
				NumValue = NumValue;
			base.OnValidating(e);
		}
	}
}
