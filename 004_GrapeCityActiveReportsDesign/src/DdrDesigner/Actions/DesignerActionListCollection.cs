using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Holds a strongly typed collection of <see cref="DesignerActionList"/> objects for a component.
	/// </summary>
	[
	EditorBrowsable(EditorBrowsableState.Never),
	]
	public sealed class DesignerActionListCollection : CollectionBase {
		/// <summary>
		/// May be null; every registry update below is then skipped and the collection behaves as a
		/// plain list.
		/// </summary>
		private readonly DesignerActionService actionListService;
		/// <summary>
		/// All lists in this collection are registered with the service under this one component.
		/// </summary>
		private readonly IComponent component;

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionListCollection" /> based on a <see cref="DesignerActionService" />.
		/// </summary>
		/// <param name="component">The component on which this collection is based.</param>
		/// <param name="actionListService">The <see cref="DesignerActionService" /> that created this <see cref="DesignerActionListCollection" />.</param>
		public DesignerActionListCollection(IComponent component, DesignerActionService actionListService) 
		{
			this.component = component;
			this.actionListService = actionListService;
		}

		/// <summary>
		/// Sets or returns a <see cref="DesignerActionList"/> at the specified zero-based index.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="DesignerActionList"/> object to return or set.</param>
		/// <returns>A <see cref="DesignerActionList"/> object based on the specified index.</returns>
		public DesignerActionList this[int index] 
		{
			get 
			{
				return InnerList[index] as DesignerActionList;
			}
			set 
			{
				InnerList[index] = value;
			}
		}
		
		/// <summary>
		/// Adds a <see cref="DesignerActionList"/> to the end of the collection.
		/// </summary>
		/// <param name="value">The <see cref="DesignerActionList"/> object to add.</param>
		/// <returns>The zero-based index of the <see cref="DesignerActionList"/> object added.</returns>
		public int Add(DesignerActionList value) 
		{
			// The list is stored locally first, so it remains in the collection even if the
			// service call below throws.
			int index = InnerList.Add(value);
			if (this.actionListService != null)
			{
				this.actionListService.Add(this.component, value);
			}
			return index;
		}
		
		/// <summary>
		/// Adds a range of <see cref="DesignerActionList"/> objects at the end of the collection.
		/// </summary>
		/// <param name="value">A collection of <see cref="DesignerActionList"/> objects to add.</param>
		public void AddRange(DesignerActionListCollection value) 
		{
			// ArrayList.AddRange enumerates the source collection and appends its lists in order.
			this.InnerList.AddRange(value);
			if (this.actionListService != null)
			{
				// The whole collection is handed to the service in a single call rather than one
				// list at a time.
				this.actionListService.Add(this.component, value);
			}
		}
		
		/// <summary>
		/// Removes a <see cref="DesignerActionList"/> from the collection.
		/// </summary>
		/// <param name="item">The <see cref="DesignerActionList"/> object to be removed from the collection.</param>
		public void Remove(DesignerActionList item) 
		{
			// InnerList.Remove does not raise OnRemove, so the removed list is unregistered from
			// the service here.
			if (this.actionListService != null && InnerList.Contains(item))
			{
				this.actionListService.Remove(this.component, item);
			}
			InnerList.Remove(item);
		}

		/// <summary>
		/// Returns the index of a <see cref="DesignerActionList"/> object in the collection.
		/// </summary>
		/// <param name="item">The <see cref="DesignerActionList"/> object for which to search.</param>
		/// <returns>The zero-based index of the specified <see cref="DesignerActionList"/> within the collection, or
		/// negative one (-1) if the <see cref="DesignerActionList"/> is not found.</returns>
		public int IndexOf(DesignerActionList item) 
		{
			return InnerList.IndexOf(item);
		}


		/// <summary>
		/// Copies the items of this <see cref="DesignerActionListCollection"/> into a one-dimensional array of <see cref="DesignerActionList"/>
		/// objects, beginning at the specified destination index.
		/// </summary>
		/// <param name="actionLists">A one-dimensional <see cref="DesignerActionList"/> array that receives the items.</param>
		/// <param name="index">The position to begin the copy.</param>
		public void CopyTo(DesignerActionList[] actionLists, int index) 
		{
			InnerList.CopyTo(actionLists, index);
		}

		/// <summary>
		/// Inserts a <see cref="DesignerActionList"/> at a specified zero-based index in the collection.
		/// </summary>
		/// <param name="index">The zero-based index where the item will be inserted.</param>
		/// <param name="item">The <see cref="DesignerActionList"/> object to insert into the collection.</param>
		public void Insert(int index, DesignerActionList item) 
		{
			// Inserts are written straight to InnerList and then reported to the service,
			// like Add.
			InnerList.Insert(index, item);
			if (this.actionListService != null)
			{
				this.actionListService.Add(this.component, item);
			}
		}
		
		/// <summary>
		/// Determines whether the object is contained within the collection.
		/// </summary>
		/// <param name="value">The object being searched for.</param>
		/// <returns>True if the value is found in the collection; otherwise, false.</returns>
		public bool Contains(DesignerActionList value) 
		{
			return InnerList.Contains(value);
		}

		/// <summary>
		/// Removes all <see cref="DesignerActionList"/> objects from the <see cref="DesignerActionListCollection"/>.
		/// </summary>
		protected override void OnClear() 
		{
			// Each list is unregistered while InnerList still holds it; base.OnClear runs only
			// after this loop, so every index is still valid.
			if (this.actionListService != null)
			{
				for (int i = 0; i < InnerList.Count; i++) 
				{
					this.actionListService.Remove(this.component, this[i]);
				}
			}
			base.OnClear();
		}

		/// <summary>
		/// Removes the specified <see cref="DesignerActionList"/> object located at the specified zero-based index in the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <param name="value">The item to remove from the collection.</param>
		protected override void OnRemove(int index, object value) 
		{
			if (this.actionListService != null)
			{
				// The as cast passes null to the service if the removed slot held something other
				// than a DesignerActionList.
				this.actionListService.Remove(this.component, value as DesignerActionList);
			}
			base.OnRemove(index, value);
		}
	}
}
