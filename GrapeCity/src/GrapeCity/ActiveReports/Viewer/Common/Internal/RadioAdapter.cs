using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System;

	/// <summary>
	/// Represents setter/getters of <see cref="RadioButton"/> controls, where Checked stands for particular property value.
	/// </summary>
	public class RadioAdapter : ControlAdapter<object>
	{
		private readonly RadioButton _rb;
		private readonly object _checkedValue;

		/// <summary>
		/// Initializes new instance of type <see cref="RadioAdapter"/>.
		/// </summary>
		/// <param name="rb">RadioButton control for which getters/setters will be made.</param>
		/// <param name="checkedValue">Checked means this value.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="rb"/> value is null.</exception>
		public RadioAdapter(RadioButton rb, object checkedValue)
		{
			if (rb == null)
			{
				throw new ArgumentNullException(nameof(rb));
			}

			_rb = rb;
			_checkedValue = checkedValue;
			rb.CheckedChanged += CbOnCheckedChanged;
		}

		/// <summary>
		/// Unchecking stays silent, since the newly checked button in the group reports its own
		/// value.
		/// </summary>
		private void CbOnCheckedChanged(object sender, EventArgs args)
		{
			if (_rb.Checked)
			{
				OnContentChanged(_checkedValue);
			}
		}

		protected override void SetValueImpl(object value)
		{
			// object.Equals compares by value, so boxed values equal to checkedValue still match.
			var c = Equals(value, _checkedValue);
			if (_rb.Checked != c)
			{
				_rb.Checked = c;
			}
		}

		public override void Dispose()
		{
			_rb.CheckedChanged -= CbOnCheckedChanged;
		}
	}

	/// <summary>
	/// Represents setter/getters of <see cref="RadioButton"/> controls, where Checked stands for particular property value.
	/// </summary>
	public class RadioAdapterBool : ControlAdapter<bool>
	{
		private readonly RadioButton _rb;
		private readonly bool _checkedValue;

		/// <summary>
		/// Initializes new instance of type <see cref="RadioAdapterBool"/>.
		/// </summary>
		/// <param name="rb">RadioButton control for which getters/setters will be made.</param>
		/// <param name="checkedValue">Checked means this value.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="rb"/> value is null.</exception>
		public RadioAdapterBool(RadioButton rb, bool checkedValue)
		{
			if (rb == null)
			{
				throw new ArgumentNullException("rb");
			}

			_rb = rb;
			_checkedValue = checkedValue;
			rb.CheckedChanged += CbOnCheckedChanged;
		}

		private void CbOnCheckedChanged(object sender, EventArgs args)
		{
			if (_rb.Checked)
			{
				OnContentChanged(_checkedValue);
			}
		}

		protected override void SetValueImpl(bool value)
		{
			var c = Equals(value, _checkedValue);
			if (_rb.Checked != c)
			{
				_rb.Checked = c;
			}
		}

		public override void Dispose()
		{
			_rb.CheckedChanged -= CbOnCheckedChanged;
		}
	}
}
