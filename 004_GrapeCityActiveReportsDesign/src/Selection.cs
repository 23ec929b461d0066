using System;
using System.Collections;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design
{

	/// <summary>
	/// Represents a component selection.
	/// </summary>
	public class Selection : ICollection
	{
		#region Construction

		/// <summary>
		///	Initializes a new instance of the <see cref="Selection"/> class.
		/// </summary>
		public Selection(ISelectionService selectionService)
		{
			if (selectionService == null)
			{
				throw new ArgumentNullException("selectionService");
			}
			_selectionService = selectionService;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="Selection"/> object is
		/// synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the number of components in a component selection.
		/// </summary>
		public int Count
		{
			get
			{
				return _selectionService.SelectionCount;
			}
		}

		/// <summary>
		/// Gets the component at a specified index within a component selection.
		/// </summary>
		public object this[int index]
		{
			get
			{
				// The selection is copied into an array on every call, so looping by index costs a
				// full copy per item.
				ICollection selectedComponents = _selectionService.GetSelectedComponents();
				// The array is sized from SelectionCount, so the copy fails if that count
				// disagrees with the collection returned.
				object[] tempArray = new object[_selectionService.SelectionCount];
				selectedComponents.CopyTo(tempArray, 0);
				return tempArray[index];
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Selects the specified component in the component selection.
		/// </summary>
		/// <param name="selectedObject">A <see cref="Object"/> to select.</param>
		public void Select(object selectedObject)
		{
			_selectionService.SetSelectedComponents(new object[] { selectedObject }, SelectionTypes.Replace);
		}

		/// <summary>
		/// Selects the specified component in the component selection with a boolean flag
		/// that specifies whether the component should be added to the component selection.
		/// </summary>
		/// <param name="selectedObject">A <see cref="Object"/> to select.</param>
		/// <param name="continuous"><b>true</b> to allow adding more than one component to a
		/// component selection, otherwise, <b>false</b>.</param>
		public void Select(object selectedObject, bool continuous)
		{
			// The new object goes first, and the existing selection follows it when continuous is
			// set; all are applied as one replacement.
			ArrayList components = new ArrayList();
			components.Add(selectedObject);
			if (continuous)
			{
				if (null != _selectionService.GetSelectedComponents())
				{
					components.AddRange(_selectionService.GetSelectedComponents());
				}
				_selectionService.SetSelectedComponents(components, SelectionTypes.Replace);
			}
			else
			{
				_selectionService.SetSelectedComponents(components, SelectionTypes.Replace);
			}

		}

		/// <summary>
		/// Clears the component selection.
		/// </summary>
		public void Clear()
		{
			// Passes an array with a single null element instead of an empty one.
			_selectionService.SetSelectedComponents(new object[1], SelectionTypes.Click);
		}

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			ICollection selectedComponents = _selectionService.GetSelectedComponents();
			object[] tempArray = new object[_selectionService.SelectionCount];
			selectedComponents.CopyTo(tempArray, 0);
			tempArray.CopyTo(array, index);
		}

		/// <summary>
		/// Returns null, so callers cannot lock on it even though ICollection expects an object
		/// here.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		#endregion

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// Iterates a snapshot, so the selection may change during the loop without
			// invalidating the enumerator.
			return new ArrayList(_selectionService.GetSelectedComponents()).GetEnumerator();
		}

		#endregion

		#region Private Fields

		private readonly ISelectionService _selectionService;

		#endregion
	}
}
