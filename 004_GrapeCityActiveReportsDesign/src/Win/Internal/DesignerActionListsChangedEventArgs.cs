using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DesignerActionListCollection = System.ComponentModel.Design.DesignerActionListCollection;
	using DesignerActionListsChangedType = System.ComponentModel.Design.DesignerActionListsChangedType;
	/// <summary>
	/// Provides additional information about a change of the designer action lists.
	/// </summary>
	[
	EditorBrowsable(EditorBrowsableState.Never),
	]
	internal sealed class DesignerActionListsChangedEventArgs : EventArgs 
	{
		private readonly DesignerActionListCollection actionLists;
		private readonly DesignerActionListsChangedType changeType;
		/// <summary>
		/// Holds either a single object or an array, exactly as the caller passed it.
		/// </summary>
		private readonly object relatedObjects;
	
		/// <summary>
		/// Initializes an instance of the <see cref="DesignerActionListsChangedEventArgs" /> class using the specified user interface action list collection and action list type information.
		/// </summary>
		/// <param name="relatedObject">A single object or an array of objects.</param>
		/// <param name="changeType">Indicates if the action lists have been refreshed or a new action list has been added.</param>
		/// <param name="actionLists">A DesignerActionListCollection that contains a new action list.</param>
		public DesignerActionListsChangedEventArgs(object relatedObject, DesignerActionListsChangedType changeType, DesignerActionListCollection actionLists) 
		{
			// Nothing is validated; any argument, including the collection, may be null.
			this.relatedObjects = relatedObject;
			this.changeType = changeType;
			this.actionLists = actionLists;
		}

		/// <summary>
		/// Gets a collection of task lists that have been added or changed in the <see cref="DesignerActionService" />.
		/// </summary>
		/// <value>If <see cref="DesignerActionListsChangedEventArgs.ActionLists" /> is empty, the action lists should be refreshed.</value>
		public DesignerActionListCollection ActionLists 
		{
			get 
			{
				return this.actionLists;
			}
		}

		/// <summary>
		/// Gets the type of the change.
		/// </summary>
		/// <value>A reference to one of the enumerated values that define the type of change.</value>
		public DesignerActionListsChangedType ChangeType 
		{
			get 
			{
				return this.changeType;
			}
		}

		/// <summary>
		/// Gets the object or objects the action lists belong to.
		/// </summary>
		/// <value>An object or array of <see cref="object" /> instances from which the <see cref="DesignerActionList" /> originated.</value>
		public object RelatedObject 
		{
			get 
			{
				return this.relatedObjects;
			}
		}
	}
}
