/*
 * Holds one task list entry built from a validation result. Plain settable properties carry its
 * text, document, category and flags, and a private field keeps a link to the object that produced
 * the entry. NavigateTo uses that link to bring the owning designer forward and select the object.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TaskItem : ITaskItem
	{
		public TaskItem(object owner)
		{
			_owner = owner;
		}

		private object Owner
		{
			get
			{
				return _owner;
			}
		}

		public bool CanDelete
		{
            get
            {
                return _canDelete;
            }
            set
            {
                _canDelete = value;
            }
        }

		public GrapeCity.ActiveReports.Design.DdrDesigner.TaskList.TaskCategory Category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
			}
		}

		public string Document
		{
			get
			{
				return _document;
			}
			set
			{
				// Null is stored as an empty string, so the getter never returns null; the same
				// holds for Text.
				_document = value == null ? string.Empty : value;
			}
		}

		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				_isChecked = value;
			}
		}
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value == null ? string.Empty : value;
			}
		}

		public bool IsReadOnly
		{
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
            }
        }

		public int SubCategoryIndex
		{
            get
            {
                return _subCategory;
            }
            set
            {
                _subCategory = value;
            }
		}

		public void OnDelete()
		{
		}

		public void NavigateTo()
		{
			IComponent owner = Owner as IComponent;
			// Navigation needs a sited component; any other owner, or a site without a designer
			// host whose root is a PageReport, makes this a no-op.
			if (owner == null || owner.Site == null)
				return;
			IDesignerHost dh = owner.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (dh == null)
				return;
			if (!(dh.RootComponent is PageReport))
				return;
			dh.Activate();
			ICoreSelectionTrackService selectionService =
				dh.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			// Replaces the current selection with the owner alone, after the host has been
			// activated.
			selectionService.SetSelectedComponents(new object[] { owner }, SelectionTypes.Replace);
		}

		private bool _canDelete;
		private GrapeCity.ActiveReports.Design.DdrDesigner.TaskList.TaskCategory _category;
		private string _document = string.Empty;
		private bool _isChecked;
		private string _text = string.Empty;
		private bool _isReadOnly;
		private int _subCategory;
		private object _owner;
	}
}
