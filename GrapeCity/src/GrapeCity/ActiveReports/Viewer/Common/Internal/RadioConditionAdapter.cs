using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System;

	/// <summary>
	/// Represents setter/getters of <see cref="RadioButton"/> controls, where Checked property is custom condition based on the property value.
	/// </summary>
	public class RadioConditionAdapter< T> : ControlAdapter<T>
	{
		private readonly RadioButton _rb;
		private readonly Func<T, bool> _checkedConverter;
		private readonly Func<bool, T> _convertToValue;

		/// <summary>
		/// Initializes new instance of type <see cref="RadioConditionAdapter{T}"/>.
		/// </summary>
		/// <param name="rb">RadioButton control for which getters/setters will be made.</param>
		/// <param name="checkedConverter">Condition for the <paramref name="rb.Checked"/> based on the property value.</param>
		/// <param name="convertToValue">Matches a property value using the <paramref name="rb.Checked"/> boolean value.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="rb"/> value is null.</exception>
		public RadioConditionAdapter(RadioButton rb, Func<T,bool> checkedConverter, Func<bool,T> convertToValue)
		{
			_rb = rb ?? throw new ArgumentNullException(nameof(rb));
			_checkedConverter = checkedConverter ?? throw new ArgumentNullException(nameof(checkedConverter));
			_convertToValue = convertToValue ?? throw new ArgumentNullException(nameof(convertToValue));
			rb.CheckedChanged += CbOnCheckedChanged;
		}

		/// <summary>
		/// Only checking reports, so convertToValue is only called with true.
		/// </summary>
		private void CbOnCheckedChanged(object sender, EventArgs args)
		{
			if (!_rb.Checked)
			{
				return;
			}

			var value = _convertToValue(_rb.Checked);
			OnContentChanged(value);
		}

		/// <summary>
		/// checkedConverter decides the state from the model value; it is reassigned only if it
		/// differs.
		/// </summary>
		protected override void SetValueImpl(T value)
		{
			var isChecked = _checkedConverter(value);
			if (_rb.Checked == isChecked)
			{
				return;
			}

			_rb.Checked = isChecked;
		}

		public override void Dispose()
		{
			_rb.CheckedChanged -= CbOnCheckedChanged;
		}
	}
}
