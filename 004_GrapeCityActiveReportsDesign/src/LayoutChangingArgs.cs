using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This object contains the LayoutChanging Event Args
	/// </summary>
	public class LayoutChangingArgs : EventArgs
	{
		private readonly LayoutChangeType _type;
		private readonly SelectionType _selectionType;
		private readonly string _name;
		private readonly string _oldSectionName;
		private readonly string _newSectionName;
		private readonly object _newValue;
		private readonly object _oldValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutChangingArgs" /> class.
		/// </summary>
		/// <param name="oldSectionName">Name of the parent section for this report item before change</param>
		/// <param name="newSectionName">Name of the parent section for this report item after change</param>
		public LayoutChangingArgs(LayoutChangeType type, SelectionType selectionType, 
			string name, object newValue, object oldValue,
			string oldSectionName, string newSectionName)
		{
			// Defaults to true, so the change goes ahead unless a handler sets false. The last
			// handler's assignment wins.
			this.AllowChange = true;
			_type = type;
			_selectionType = selectionType;
			_name = name;
			// The argument order puts newValue before oldValue, while the section names come old
			// first. Callers must follow this order.
			_newValue = newValue;
			_oldValue = oldValue;
			_oldSectionName = oldSectionName;
			_newSectionName = newSectionName;

		}

		/// <summary>
		/// Returns the LayoutChangeType of the Layout Change
		/// </summary>
		public LayoutChangeType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Returns the SelectionType of the Layout Change
		/// </summary>
		internal SelectionType SelectionType
		{
			// Internal, so handlers outside this assembly can see the change type but not the
			// selection type.
			get { return _selectionType; }
		}

		/// <summary>
		/// Returns the Name of the component summary
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Returns the NewValue
		/// </summary>
		public object NewValue
		{
			get { return _newValue; }
		}

		/// <summary>
		/// Returns the OldValue
		/// </summary>
		public object OldValue
		{
			get { return _oldValue; }
		}

		/// <summary>
		/// Returns the Name of the parent section prior to the layout change
		/// </summary>
		public string OldSectionName
		{
			get { return _oldSectionName; }
		}

		/// <summary>
		/// Returns the Name of the parent section after the layout change
		/// </summary>
		public string NewSectionName
		{
			get { return _newSectionName; }
		}

		/// <summary>
		/// Indicate if a change to the layout can be allowed
		/// </summary>
		public bool AllowChange
		{
			get; set;
		}
	}
}
