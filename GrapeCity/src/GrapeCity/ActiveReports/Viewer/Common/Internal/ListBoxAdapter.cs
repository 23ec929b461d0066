using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents setter/getters of <see cref="ListBox">ListBox control</see>  SelectedItem and SelectedIndex for int? property type.
	/// </summary>
	public sealed class ListBoxAdapter : ControlAdapter<int?>
	{
		private readonly ListBox _listBox;

		/// <summary>
		/// Initializes new instance of type <see cref="ListBoxAdapter"/>.
		/// </summary>
		/// <param name="listBox">ListBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="listBox"/> is null.</exception>
		public ListBoxAdapter(ListBox listBox)
		{
			if (listBox == null)
			{
				throw new ArgumentNullException(nameof(listBox));
			}

			_listBox = listBox;

			_listBox.SelectedIndexChanged += OnSelectedIndexChanged;
		}

		/// <summary>
		/// SelectedIndex -1 (no selection) is reported as null, not -1.
		/// </summary>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			var val = _listBox.SelectedIndex;
			OnContentChanged(val == -1 ? new int?() : val);
		}

		protected override void SetValueImpl(int? value)
		{
			// Null maps back to -1, which clears the selection.
			var val = value.GetValueOrDefault(-1);
			if (val != _listBox.SelectedIndex)
			{
				_listBox.SelectedIndex = val;
			}
		}

		public override void Dispose()
		{
			_listBox.SelectedIndexChanged -= OnSelectedIndexChanged;
		}
	}

	/// <summary>
	/// Represents setter/getters of <see cref="ListBox">ListBox control</see>  SelectedItem and SelectedIndex properties.
	/// </summary>
	public sealed class ListBoxTextAdapter : ControlAdapter<string>
	{
		private readonly ListBox _listBox;

		/// <summary>
		/// Initializes new instance of type <see cref="ListBoxTextAdapter"/>.
		/// </summary>
		/// <param name="listBox">ListBox control for which getters/setters will be made.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="listBox"/> is null.</exception>
		public ListBoxTextAdapter(ListBox listBox)
		{
			if (listBox == null)
			{
				throw new ArgumentNullException("listBox");
			}

			_listBox = listBox;

			_listBox.SelectedValueChanged += _listBox_SelectedValueChanged;
		}

		void _listBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Reports the item's ToString, or null when nothing is selected.
			OnContentChanged(_listBox.SelectedItem?.ToString());
		}

		protected override void SetValueImpl(string value)
		{
			// Compares references, not string contents, so an equal but distinct string is still
			// assigned.
			if((object)value != _listBox.SelectedItem)
			{
				_listBox.SelectedItem = value;
			}
		}

		public override void Dispose()
		{
			_listBox.SelectedValueChanged -= _listBox_SelectedValueChanged;
		}
	}
}
