/*
 * Provides a drop-down property editor for flag enums that shows one check box per enum name.
 * EnumValueEditor hands the current value to its one EnumCheckedListBox, whose EnumValue setter
 * rebuilds the items and checks them from the value. Each user click recomputes the combined bits
 * and re-syncs every check box, and the getter turns the checked bits back into the enum type.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	internal class EnumValueEditor : UITypeEditor
	{
		private readonly EnumCheckedListBox _lb;

		public EnumValueEditor()
		{
			_lb = new EnumCheckedListBox
			{
				BorderStyle = BorderStyle.None
			};
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.Instance != null && provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService service)
			{
				// DropDownControl blocks until the list closes, so the value returned is the
				// checked bits read back afterwards.
				Enum enumValue = (Enum)Convert.ChangeType(value, context.PropertyDescriptor.PropertyType);
				_lb.EnumValue = enumValue;
				service.DropDownControl(_lb);
				return _lb.EnumValue;
			}
			// Without an instance or a drop-down service no edit happens and null is returned.
			return null;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
	[ToolboxItem(false)]
	internal class EnumCheckedListBox : CheckedListBox
	{
		private readonly Container _components;

		/// <summary>
		/// Set while the code checks items itself, so the ItemCheck events raised by SetItemChecked
		/// do not re-enter UpdateValueFromItem.
		/// </summary>
		private bool _eventIsDisabled;

		private Type _enumType;

		private Enum _enumValue;

		public EnumCheckedListBox()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _components != null)
			{
				_components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			CheckOnClick = true;
		}

		public EnumFlagItem Add(int value, string name)
		{
			EnumFlagItem flagItem = new EnumFlagItem(value, name);
			Items.Add(flagItem);
			return flagItem;
		}

		public EnumFlagItem Add(EnumFlagItem item)
		{
			Items.Add(item);
			return item;
		}

		protected override void OnItemCheck(ItemCheckEventArgs e)
		{
			base.OnItemCheck(e);
			if (!_eventIsDisabled)
			{
				EnumFlagItem flagItem = Items[e.Index] as EnumFlagItem;
				UpdateValueFromItem(flagItem, e.NewValue);
			}
		}

		protected void SetCheckedFromValue(int value)
		{
			_eventIsDisabled = true;
			for (int i = 0; i < Items.Count; i++)
			{
				EnumFlagItem flagItem = Items[i] as EnumFlagItem;
				// A zero-valued item such as None is checked only when the whole value is zero;
				// any other item is checked only when all its bits are present, so All (0x7FFF)
				// stays unchecked until every bit is set.
				if (flagItem.Value == 0)
				{
					SetItemChecked(i, value == 0);
				}
				else if ((flagItem.Value & value) == flagItem.Value && flagItem.Value != 0)
				{
					SetItemChecked(i, value: true);
				}
				else
				{
					SetItemChecked(i, value: false);
				}
			}
			_eventIsDisabled = false;
		}

		protected void UpdateValueFromItem(EnumFlagItem item, CheckState newValue)
		{
			// Choosing the zero item first clears every check box, so the value rebuilt below
			// starts from zero.
			if (item.Value == 0)
			{
				SetCheckedFromValue(0);
			}
			int num = 0;
			for (int i = 0; i < Items.Count; i++)
			{
				EnumFlagItem flagItem = Items[i] as EnumFlagItem;
				if (GetItemChecked(i))
				{
					num |= flagItem.Value;
				}
			}
			// The clicked item's bits are added or removed: with Pdf (1) checked, checking Xls
			// gives 1 | 2 = 3, and unchecking All from 0x7FFF gives 0, which leaves only None
			// checked.
			num = ((newValue != CheckState.Unchecked) ? (num | item.Value) : (num & ~item.Value));
			SetCheckedFromValue(num);
		}

		public int GetCurrentValue()
		{
			int num = 0;
			for (int i = 0; i < Items.Count; i++)
			{
				EnumFlagItem flagItem = Items[i] as EnumFlagItem;
				if (GetItemChecked(i))
				{
					num |= flagItem.Value;
				}
			}
			return num;
		}

		private void SetEnumValue()
		{
			int value = (int)Convert.ChangeType(_enumValue, typeof(int));
			SetCheckedFromValue(value);
		}

		private void AddEnumValues()
		{
			string[] names = Enum.GetNames(_enumType);
			foreach (string text in names)
			{
				int value = (int)Convert.ChangeType(Enum.Parse(_enumType, text), typeof(int));
				string name = text;
				Add(value, name);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Enum EnumValue
		{
			get
			{
				// Needs the setter to have run first, because the setter supplies the enum type.
				return (Enum)Enum.ToObject(_enumType, GetCurrentValue());
			}
			set
			{
				Items.Clear();
				_enumValue = value;
				_enumType = value.GetType();
				AddEnumValues();
				SetEnumValue();
			}
		}
	}
	internal class EnumFlagItem
	{
		private int _value;

		private string _caption;

		public int Value
		{
			get
			{
				return _value;
			}
			private set
			{
				_value = value;
			}
		}

		public string Caption
		{
			get
			{
				return _caption;
			}
			private set
			{
				_caption = value;
			}
		}

		public EnumFlagItem(int value, string caption)
		{
			Value = value;
			Caption = caption;
		}

		public override string ToString()
		{
			return Caption;
		}

		/// <summary>
		/// True for zero and single-bit values: 4 &amp; 3 is 0, while 3 &amp; 2 is 2.
		/// </summary>
		public bool IsFlag => (Value & (Value - 1)) == 0;

		public bool IsMemberFlag(EnumFlagItem composite)
		{
			return IsFlag && (Value & composite.Value) == Value;
		}
	}
}
