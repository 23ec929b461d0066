// Written for the build: the numeric entry box of Teltavik.Slp.SlpClientTools, with the members
// its callers in the SLP programs use.
namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Text box for a whole number within MinimumValue..MaximumValue (see NumTextBox), which
	/// tells ValueChanged each time the typed value changes.
	/// </summary>
	public class NumTextBoxCtrl : NumTextBox
	{
		public delegate void ValueChangedDelegate(NumTextBoxCtrl sender, int nValue);

		/// <summary>
		/// Raised with the new value when the text changes to another value.
		/// </summary>
		public event ValueChangedDelegate ValueChanged;

		private int nLastValue = 0;

		public int MinimumValue
		{
			get { return m_nMinValue; }
			set { m_nMinValue = value; }
		}

		public int MaximumValue
		{
			get { return m_nMaxValue; }
			set { m_nMaxValue = value; }
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			int nValue = NumValue;
			if (nValue != nLastValue)
			{
				nLastValue = nValue;
				if (ValueChanged != null)
					ValueChanged(this, nValue);
			}
		}
	}
}
