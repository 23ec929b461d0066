using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters of <see cref="DateTimePicker" />.
	/// </summary>
	public class DateTimePickerAdapter : ControlAdapter<object>
	{
		private readonly DateTimePicker _control;
		private readonly DateTime _nullValueSubstiute;

		/// <summary>
		/// Initializes new instance of type <see cref="DateTimePickerAdapter"/>.
		/// </summary>
		/// <param name="control">Control to set the value.</param>
		/// <param name="nullValue">The value to set when null is passed as the Value</param>
		public DateTimePickerAdapter(DateTimePicker control, DateTime nullValue)
		{
			_control = control;
			_nullValueSubstiute = nullValue;
			_control.ValueChanged += ValueChangedHandler;
		}

		private void ValueChangedHandler(object by, EventArgs __)
		{
			OnContentChanged(_control.Value);
		}

		/// <summary>
		/// Null, or a value that is not a boxed DateTime, shows the substitute date; the picker
		/// still reports that date back on ValueChanged.
		/// </summary>
		protected override void SetValueImpl(object value)
		{
			try
			{
				_control.Value = value == null ? _nullValueSubstiute : (DateTime)value;
			}
			catch (InvalidCastException)
			{
				_control.Value = _nullValueSubstiute;
			}
		}

		public override void Dispose()
		{
			_control.ValueChanged -= ValueChangedHandler;
		}
	}
}
