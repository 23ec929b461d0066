/*
 * Describes a pending layout change: its type, selection type, name, new and old values, and old
 * and new section names, all fixed at construction, plus a settable AllowChange flag.
 */
using System;

namespace GrapeCity.ActiveReports.Design
{
	public class LayoutChangingArgs : EventArgs
	{
		private readonly LayoutChangeType _type;

		private readonly SelectionType _selectionType;

		private readonly string _name;

		private readonly string _oldSectionName;

		private readonly string _newSectionName;

		private readonly object _newValue;

		private readonly object _oldValue;

		public LayoutChangingArgs(LayoutChangeType type, SelectionType selectionType,
			string name, object newValue, object oldValue, string oldSectionName, string newSectionName)
		{
			// AllowChange starts as true, so it reads false only after a handler sets it.
			AllowChange = true;
			_type = type;
			_selectionType = selectionType;
			_name = name;
			_newValue = newValue;
			_oldValue = oldValue;
			_oldSectionName = oldSectionName;
			_newSectionName = newSectionName;
		}

		public LayoutChangeType Type => _type;

		internal SelectionType SelectionType => _selectionType;

		public string Name => _name;

		public object NewValue => _newValue;

		public object OldValue => _oldValue;

		public string OldSectionName => _oldSectionName;

		public string NewSectionName => _newSectionName;

		public bool AllowChange
		{
			get; set;
		}
	}
}
