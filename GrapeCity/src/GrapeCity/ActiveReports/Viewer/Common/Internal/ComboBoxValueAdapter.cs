using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters for Text property of <see cref="ComboBox"/> control.
	/// </summary>
	public class ComboBoxValueAdapter<T> : ControlAdapter<T>
	{
		private readonly ComboBox _cb;

		/// <summary>
		/// Initializes new instance of type <see cref="ComboBoxValueAdapter{T}"/>.
		/// </summary>
		/// <param name="cb">ComboBox control for which getters/setters will be made.</param>
		public ComboBoxValueAdapter(ComboBox cb)
		{
			_cb = cb;

			_cb.SelectedValueChanged += ValueChanged;
		}

		private void ValueChanged(object by, EventArgs __)
		{
			// A direct cast: SelectedItem must be a T. With no selection a value type T reports
			// nothing.
			if (_cb.SelectedItem == null && default(T) != null)
				return;
			OnContentChanged((T)_cb.SelectedItem);
		}

		protected override void SetValueImpl(T val)
		{
			// Items are compared with Equals, so a value equal to a list item selects it.
			if (!Equals(val, _cb.SelectedItem))
			{
				_cb.SelectedItem = val;
			}
		}

		public override void Dispose()
		{
			_cb.SelectedValueChanged -= ValueChanged;
		}
	}
}
