/*
 * Adapts a NumericUpDown to a decimal ControlAdapter. Changes made in the control go out through
 * OnContentChanged, and model values come in through SetValueImpl, until Dispose unhooks the
 * handler.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using System;
	using System.Windows.Forms;

	internal class NumericUpDownAdapter : ControlAdapter<decimal>
	{
		private readonly NumericUpDown _cb;

		public NumericUpDownAdapter(NumericUpDown cb)
		{
			_cb = cb;

			_cb.ValueChanged += ValueChanged;
		}

		private void ValueChanged(object by, EventArgs __)
		{
			OnContentChanged(_cb.Value);
		}

		/// <summary>
		/// A value outside Minimum..Maximum is ignored, leaving the control unchanged.
		/// </summary>
		protected override void SetValueImpl(decimal val)
		{
			try
			{
				// An equal value is never assigned again.
				if (val != _cb.Value)
				{
					_cb.Value = val;
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				// ignored
			}
		}

		public override void Dispose()
		{
			_cb.ValueChanged -= ValueChanged;
		}
	}
}
