using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Defines a collection where a parameter can store its avaliable values
	/// </summary>
	public class ParameterValueCollection : CollectionBase
	{

		/// <summary>
		/// Indicates the index-th ParameterValue stored
		/// </summary>
		public ParameterValue this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");

				return List[index] as ParameterValue;
			}
		}

		private bool _multiValue;

		/// <summary>
		/// Default ctor
		/// </summary>
		public ParameterValueCollection()
			: this(true)
		{ }

		/// <summary>
		/// Another ctor that takes a bool value (whether or not the collection stores multiple values)
		/// </summary>
		/// <param name="multiValue"></param>
		public ParameterValueCollection(bool multiValue)
		{
			_multiValue = multiValue;
		}

		/// <summary>
		/// Adds a ParameterValue to the collection
		/// </summary>
		/// <param name="item"></param>
		public void Add(ParameterValue item)
		{
			// A collection that is not multi-value keeps at most one item: Add replaces what was
			// there.
			if (!_multiValue)
				List.Clear();

			List.Add(item);
			OnChanged();
		}

		/// <summary>
		/// Adds an array of items to the collection
		/// </summary>
		/// <param name="items"></param>
		public void AddRange(ParameterValue[] items)
		{
			// AddRange does not clear a single-value collection, so it can end up holding more
			// than one item. Changed is raised once, after every item is added.
			foreach (ParameterValue pv in items)
			{
				List.Add(pv);
			}

			OnChanged();
		}

		/// <summary>
		/// Evaluates an item whether it is in the collection
		/// </summary>
		public bool Contains(ParameterValue item)
		{
			return List.Contains(item);
		}

		/// <summary>
		/// Copies the ParameterValues stored to a ParameterValue array.
		/// </summary>
		public void CopyTo(ParameterValue[] array, int arrayIndex)
		{
			List.CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Removes a ParameterValue from the collection
		/// </summary>
		public void Remove(ParameterValue item)
		{
			// Changed is raised even when the item was not found.
			List.Remove(item);
			OnChanged();
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			OnChanged();
		}

		/// <summary>
		/// Occurs when the collection changes
		/// </summary>
		internal event EventHandler Changed;

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
