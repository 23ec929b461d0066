/*
 * Holds an integer and its display caption, and tests whether the value is a single bit, or zero,
 * contained in another item's value.
 */
namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal class FlagCheckedListBoxItem
	{
		public FlagCheckedListBoxItem(int value, string caption)
		{
			Value = value;
			Caption = caption;
		}

		// O(1)
		public bool IsFlag
		{
			// 4&3 is 0, so 4 counts; 6&5 is 4, so 6 doesn't; 0 also counts.
			get { return (Value & (Value - 1)) == 0; }
		}

		public bool IsMemberFlag(FlagCheckedListBoxItem storedValue)
		{
			return IsFlag && ((Value & storedValue.Value) == Value);
		}

		public int Value { get; private set; }

		public string Caption { get; private set; }

		public override string ToString()
		{
			return Caption;
		}
	}
}
