using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents synchronization of UseSpecificDate with Tag pages that are presented as visible datetime elements.
	/// </summary>
	public sealed class DateTimeTabControlAdapter : ControlAdapter<bool>
	{
		private readonly TabControl _tabControl;
		public const int SpecificDatePageIndex = 0;
		public const int RelativeDatePageIndex = 1;

		/// <summary>
		/// Initializes new instance of type <see cref="DateTimeTabControlAdapter"/>.
		/// </summary>
		/// <param name="tabControl"><see cref="TabControl">TabControl</see> control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="tabControl"/> is null.</exception>
		public DateTimeTabControlAdapter(TabControl tabControl)
		{
			if (tabControl == null)
			{
				throw new System.ArgumentNullException("tabControl");
			}

			_tabControl = tabControl;

			_tabControl.SelectedIndexChanged += TabControlOnSelectedIndexChanged;
		}

		/// <summary>
		/// Occurs when TabControl selection was changed.
		/// </summary>
		private void TabControlOnSelectedIndexChanged(object sender, EventArgs args)
		{
			// Any page other than the relative one, including -1, counts as false.
			var value = _tabControl.SelectedIndex == RelativeDatePageIndex;
			OnContentChanged(value);
		}

		protected override void SetValueImpl(bool value)
		{
			var index = value ? RelativeDatePageIndex : SpecificDatePageIndex;
			if (Equals(_tabControl.SelectedIndex, index))
			{
				return;
			}

			_tabControl.SelectedIndex = index;
		}

		public override void Dispose()
		{
			_tabControl.SelectedIndexChanged -= TabControlOnSelectedIndexChanged;
		}
	}
}
