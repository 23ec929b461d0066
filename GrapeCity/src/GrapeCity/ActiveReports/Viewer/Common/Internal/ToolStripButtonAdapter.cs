using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents custom setter/getters of <see cref="ToolStripButton"/>.
	/// </summary>
	public sealed class ToolStripButtonAdapter<T> : ControlAdapter<T>
	{
		private readonly ToolStripButton _button;
		private readonly Func<ToolStripButton, T> _getValue;
		private readonly Action<T> _setValue;

		/// <summary>
		/// Initializes new instance of type <see cref="ToolStripButtonAdapter{T}"/>.
		/// </summary>
		/// <param name="button"><see cref="ToolStripButton">ToolStripButton</see> control for which setters/getters will bemade.</param>
		/// <param name="getValue">A factory to create a value based on the <paramref name="button"/> parameter.</param>
		/// <param name="setValue">A custom setter for the <paramref name="button"/> parameter.</param>
		public ToolStripButtonAdapter(ToolStripButton button, Func<ToolStripButton, T> getValue, Action<T> setValue)
		{
			_getValue = getValue;
			_setValue = setValue;
			_button = button;

			_button.Click += OnBtnClick;
		}

		private void OnBtnClick(object sender, EventArgs e)
		{
			OnContentChanged(_getValue.Invoke(_button));
		}

		/// <summary>
		/// The setter owns how the button reflects the value; the adapter does no change check.
		/// </summary>
		protected override void SetValueImpl(T value)
		{
			_setValue.Invoke(value);
		}

		public override void Dispose()
		{
			_button.Click -= OnBtnClick;
		}
	}
}
