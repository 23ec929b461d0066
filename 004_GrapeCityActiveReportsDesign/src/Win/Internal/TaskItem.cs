/*
 * Holds one task list entry built from a validation result: settable display fields plus a
 * reference to the object the entry concerns. Document and Text turn null into an empty string, so
 * neither is ever null. NavigateTo activates the designer and selects the owner when the owner is
 * a sited component whose host root is a PageReport; otherwise it does nothing.
 */
using System;
using System.ComponentModel;

using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TaskItem : TaskListItem
	{
		/// <summary>
		/// The object this entry points at; only NavigateTo reads it.
		/// </summary>
		private object _owner;
		private string _document = string.Empty, _text = string.Empty;
		private bool _canDelete, _isReadOnly, _isChecked;
		private TaskCategory _category;
		private int _subCategory;

		public TaskItem(object owner)
		{
			_owner = owner;
		}

		private object Owner
		{
			get { return _owner; }
		}

		public bool CanDelete
		{
			get { return _canDelete; }
			set { _canDelete = value; }
		}

		public TaskCategory Category
		{
			get { return _category; }
			set { _category = value; }
		}

		public string Document
		{
			get { return _document; }
			set
			{
				if (value == null)
					value = string.Empty;
				_document = value;
			}
		}

		public bool IsChecked
		{
			get { return _isChecked; }
			set { _isChecked = value; }
		}

		public string Text
		{
			get { return _text; }
			set
			{
				if (value == null)
					value = string.Empty;
				_text = value;
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set { _isReadOnly = value; }
		}

		public int SubCategoryIndex
		{
			get { return _subCategory; }
			set { _subCategory = value; }
		}

		/// <summary>
		/// Deleting does nothing; PageReportTaskProvider also sets CanDelete to false on every item
		/// it creates.
		/// </summary>
		public void OnDelete()
		{
		}

		public void NavigateTo()
		{
			IComponent component = Owner as IComponent;

			// Owners that are not sited components, or that do not belong to a PageReport
			// designer, are skipped without error.
			if (component == null || component.Site == null)
				return;

			IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (host == null)
				return;

			if (!(host.RootComponent is PageReport))
				return;

			host.Activate();

			ICoreSelectionTrackService selTracker = host.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			// The owner replaces the current selection rather than being added to it.
			selTracker.SetSelectedComponents(new object[] { component }, SelectionTypes.Replace);
		}
	}
}
