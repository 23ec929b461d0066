/*
 * Binds a T0 value to a ComboBox's SelectedValue: selection changes report that value, and setting
 * a value selects the matching entry.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using System;
	using System.Windows.Forms;

	internal class ComboBoxSelectedValueAdapter<T0> : ControlAdapter<T0>
	{
		private readonly ComboBox _cb;

		public ComboBoxSelectedValueAdapter(ComboBox cb)
		{
			_cb = cb;

			_cb.SelectedValueChanged += ValueChanged;
		}

		private void ValueChanged(object by, EventArgs __)
		{
			// A null SelectedValue becomes default(T0); any other value must already be a T0 or
			// the cast throws.
			OnContentChanged((T0)(_cb.SelectedValue ?? default(T0)));
		}

		protected override void SetValueImpl(T0 val)
		{
			if (!Equals(val, _cb.SelectedItem))
			{
				_cb.SelectedValue = val;
			}
		}

		public override void Dispose()
		{
			_cb.SelectedValueChanged -= ValueChanged;
		}
	}
}
