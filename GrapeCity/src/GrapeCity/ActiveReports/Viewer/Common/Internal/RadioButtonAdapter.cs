using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters of <see cref="RadioButton"/> control Checked property.
	/// </summary>
	public sealed class RadioButtonAdapter : ControlAdapter<bool>
	{
		private readonly RadioButton _button;

		/// <summary>
		/// Initializes new instance of type <see cref="RadioButtonAdapter"/>.
		/// </summary>
		/// <param name="button">RadioButton control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="button"/> is null.</exception>
		public RadioButtonAdapter(RadioButton button)
		{
			if (button == null)
			{
				throw new ArgumentNullException("button");
			}

			_button = button;

			_button.CheckedChanged += OnCheckedChanged;
		}

		protected override void SetValueImpl(bool value)
		{
			if (_button.Checked != value)
			{
				_button.Checked = value;
			}
		}

		public override void Dispose()
		{
			_button.CheckedChanged -= OnCheckedChanged;
		}

		/// <summary>
		/// Reports both checks and unchecks, so grouped buttons each notify when the selection
		/// moves.
		/// </summary>
		private void OnCheckedChanged(object sender, EventArgs e)
		{
			OnContentChanged(_button.Checked);
		}
	}
}
