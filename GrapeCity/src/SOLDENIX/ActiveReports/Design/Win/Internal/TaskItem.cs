/*
 * Holds one task-list entry: display fields set by its creator and an owner object that NavigateTo
 * selects in the designer. Document and Text never hold null, because their setters store an empty
 * string instead. NavigateTo does nothing unless the owner is a sited component whose site
 * supplies a designer host with a PageReport root.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	internal sealed class TaskItem : TaskItemBase
	{
		private bool _canDelete;
		private TaskCategory _category;
		private bool _isChecked;
		private bool _isReadOnly;
		private int _subCategory;
		private string _document = string.Empty;
		private string _text = string.Empty;
		/// <summary>
		/// May be any object, but only an IComponent owner can be navigated to.
		/// </summary>
		private object _owner;

		public TaskItem(object owner)
			: base()
		{
			this._owner = owner;
		}

		private object Owner => this._owner;

		public bool CanDelete
		{
			get { return this._canDelete; }
			set { this._canDelete = value; }
		}

		public TaskCategory Category
		{
			get { return this._category; }
			set { this._category = value; }
		}

		public string Document
		{
			get { return this._document; }
			set { this._document = value == null ? string.Empty : value; }
		}

		public bool IsChecked
		{
			get { return this._isChecked; }
			set { this._isChecked = value; }
		}

		public string Text
		{
			get { return this._text; }
			set { this._text = value == null ? string.Empty : value; }
		}

		public bool IsReadOnly
		{
			get { return this._isReadOnly; }
			set { this._isReadOnly = value; }
		}

		public int SubCategoryIndex
		{
			get { return this._subCategory; }
			set { this._subCategory = value; }
		}

		/// <summary>
		/// Deleting has no effect on this entry.
		/// </summary>
		public void OnDelete()
		{
		}

		public void NavigateTo()
		{
			IComponent component = this.Owner as IComponent;
			if (component == null || component.Site == null)
			{
				return;
			}

			IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}

			if (!(host.RootComponent is PageReport))
			{
				return;
			}

			// The host is activated first, then the selection is replaced so that only the owner
			// is selected.
			host.Activate();
			ICoreSelectionTrackService core = host.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			core.SetSelectedComponents(new object[] { component }, SelectionTypes.Replace);
		}
	}
}
