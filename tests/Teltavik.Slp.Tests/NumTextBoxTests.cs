using System.Windows.Forms;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace Teltavik.Slp.Tests
{
	/// <summary>
	/// The numeric entry of the label dialogs (EditLabelProperties: sizes in 0.1 mm, one decimal
	/// digit, up to the label setup's largest size): what can be typed and the value read back.
	/// </summary>
	public class NumTextBoxTests
	{
		private class Box : NumTextBox
		{
			public bool Takes(string sText, char c)
			{
				Text = sText;
				SelectionStart = sText.Length;
				KeyPressEventArgs e = new KeyPressEventArgs(c);
				OnKeyPress(e);
				return !e.Handled;
			}
		}

		private static Box LabelWidth()
		{
			Box box = new Box();
			box.m_nDecPtDigits = 1;
			box.m_nMaxValue = 800;
			return box;
		}

		[Fact]
		public void ValueIsReadInTenthsAndHeldWithinTheLimits()
		{
			Box box = LabelWidth();
			box.NumValue = 123;
			Assert.Equal("12.3", box.Text);
			box.Text = "45.67";
			Assert.Equal(456, box.NumValue);
			box.Text = "99";
			Assert.Equal(800, box.NumValue);
			box.Text = "-5";
			Assert.Equal(0, box.NumValue);
		}

		[Fact]
		public void OnlyDigitsAndOneDecimalPointCanBeTyped()
		{
			Box box = LabelWidth();
			Assert.True(box.Takes("12", '3'));
			Assert.True(box.Takes("12", '.'));
			Assert.False(box.Takes("12.", '.'));
			Assert.False(box.Takes("12", 'a'));
			// no minus sign while the smallest value is 0
			Assert.False(box.Takes("", '-'));
			box.m_nDecPtDigits = 0;
			Assert.False(box.Takes("12", '.'));
		}

		[Fact]
		public void AValueBelowOneUnitKeepsItsMinusSignWhenShown()
		{
			// the server's own formatting of a number with implied decimals
			char c = Teltavik.Slp.Utils.SlpConvert.GetDecPtChar();
			Assert.Equal("-0" + c + "05", Teltavik.Slp.Utils.SlpConvert.Int2String(-5, 2));
			Assert.Equal("-1" + c + "05", Teltavik.Slp.Utils.SlpConvert.Int2String(-105, 2));
		}
	}
}
