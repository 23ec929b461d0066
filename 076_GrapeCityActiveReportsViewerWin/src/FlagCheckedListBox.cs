using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// The check list FlagEnumUiEditor drops down: one item per value of a flag enumeration (captions from the
	/// ResourceManager when it holds the value's name), checked for the flags EnumValue holds; checking a composite
	/// value checks its member flags, and EnumValue reads back the combination of the checked items.
	/// </summary>
	[ToolboxItem(false)]
	internal class FlagCheckedListBox : CheckedListBox
	{
		private Type _enumType;
		private bool _updating;

		public FlagCheckedListBox()
		{
			CheckOnClick = true;
		}

		public ResourceManager ResourceManager { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Enum EnumValue
		{
			get
			{
				if (_enumType == null)
					return null;
				int value = 0;
				foreach (FlagCheckedListBoxItem item in CheckedItems)
					value |= item.Value;
				return (Enum)Enum.ToObject(_enumType, value);
			}
			set
			{
				_enumType = value.GetType();
				Items.Clear();
				foreach (var name in Enum.GetNames(_enumType))
				{
					var caption = ResourceManager?.GetString(name) ?? name;
					Items.Add(new FlagCheckedListBoxItem(Convert.ToInt32(Enum.Parse(_enumType, name)), caption));
				}
				Check(Convert.ToInt32(value));
			}
		}

		private void Check(int value)
		{
			_updating = true;
			for (int i = 0; i < Items.Count; i++)
			{
				var item = (FlagCheckedListBoxItem)Items[i];
				SetItemChecked(i, item.Value == 0 ? value == 0 : (item.Value & value) == item.Value);
			}
			_updating = false;
		}

		protected override void OnItemCheck(ItemCheckEventArgs e)
		{
			base.OnItemCheck(e);
			if (_updating)
				return;
			var item = (FlagCheckedListBoxItem)Items[e.Index];
			int value = 0;
			for (int i = 0; i < Items.Count; i++)
				if (i != e.Index && GetItemChecked(i))
					value |= ((FlagCheckedListBoxItem)Items[i]).Value;
			if (e.NewValue == CheckState.Checked)
				value = item.Value == 0 ? 0 : value | item.Value;
			else
				for (int i = 0; i < Items.Count; i++)
					if (((FlagCheckedListBoxItem)Items[i]).IsMemberFlag(item))
						value &= ~((FlagCheckedListBoxItem)Items[i]).Value;
			BeginInvoke((Action)(() => Check(value)));
		}
	}
}
