/*
 * Presents a HoverButton as a ControlAdapter<T>. When the button becomes active, the adapter reads
 * a value with getValue and reports it through OnContentChanged. Turning the button inactive
 * reports nothing. Values pushed in are passed to setValue, and Dispose removes the event
 * subscription.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal sealed class HoverButtonAdapter<T> : ControlAdapter<T>
	{
		private readonly HoverButton _button;
		private readonly Func<HoverButton, T> _getValue;
		private readonly Action<T> _setValue;

		public HoverButtonAdapter(HoverButton button, Func<HoverButton, T> getValue, Action<T> setValue)
		{
			if (button == null)
			{
				throw new ArgumentNullException(nameof(button));
			}

			_getValue = getValue;
			_setValue = setValue;

			_button = button;

			_button.ActiveChanged += OnActived;
		}

		private void OnActived(object sender, EventArgs e)
		{
			if (_button.Active)
			{
				OnContentChanged(_getValue(_button));
			}
		}

		protected override void SetValueImpl(T value)
		{
			_setValue(value);
		}
		public override void Dispose()
		{
			_button.ActiveChanged -= OnActived;
		}
	}
}
