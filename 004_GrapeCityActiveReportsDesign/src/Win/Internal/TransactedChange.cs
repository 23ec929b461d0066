/*
 * Base class for undo units that track one designer component by site name. The constructor gets
 * the designer host from the component's site and records several names: the unit's own name, the
 * component's name, and, for FPL reports, the enclosing FixedPage and its active page. Subclasses
 * use these names to find objects again after they have been replaced. Subclasses implement Swap,
 * and rollback simply calls Swap. NavigateToComponentPage brings the recorded page's tab forward
 * before a swap. Dispose runs the virtual Dispose(bool) at most once.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class TransactedChange : IUndoableChange, IDisposable
	{
		private readonly IDesignerHost _host;

		private readonly bool _isFplReport;

		private readonly string _fixedPageName;

		/// <summary>
		/// Site name of the page descriptor that was active when the change was recorded.
		/// </summary>
		private readonly string _pageName;

		/// <summary>
		/// The current component, replaced by subclasses through SetComponent; null means it is not
		/// present in the designer.
		/// </summary>
		private IComponent _component;

		private bool _isDisposed;

		protected UndoService UndoService
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			set;
		}

		internal string ComponentName
		{
			get;
			set;
		}

		protected string ComponentDisplayName
		{
			get;
			set;
		}

		public virtual IComponent Component => _component;

		public abstract void Swap();

		public abstract bool CompleteComponent
		{
			get;
		}

		public abstract string ActionName
		{
			get;
		}

		protected TransactedChange(UndoService undoService, IComponent component)
		{
			_host = (component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost);
			if (_host == null)
			{
				throw new InvalidOperationException("TransactedChange ctor");
			}
			_isFplReport = DesignerUtilities.IsFplReport(component);
			// Page names are recorded only for FPL reports, which is the only case where
			// NavigateToComponentPage does anything.
			if (_isFplReport)
			{
				FixedPage fixedPage = GetFixedPage(component as IReportComponent);
				_fixedPageName = ((fixedPage != null) ? fixedPage.Name : null);
				_pageName = GetPageName(fixedPage);
			}
			if (undoService == null)
			{
				throw new ArgumentNullException("undoService");
			}
			if (component.Site == null)
			{
				throw new ArgumentNullException("component");
			}
			UndoService = undoService;
			_component = component;
			// Subclasses pass this generated Name when deserializing a component back.
			Name = UndoService.GetNewDefaultName();
			ComponentName = component.Site.Name;
			ComponentDisplayName = UndoService.GetDisplayNameForComponent(component);
		}

		protected void SetComponent(IComponent component)
		{
			_component = component;
		}

		protected IDesignerHost DesignerHost => _host;

		public virtual void OnChangeComplete()
		{
		}

		/// <summary>
		/// A rollback reverses the change with the same Swap used for undo.
		/// </summary>
		public virtual void OnChangeRollback()
		{
			Swap();
		}

		/// <summary>
		/// Walks up the Parent chain until a FixedPage is found; returns null at the top of the
		/// chain.
		/// </summary>
		private FixedPage GetFixedPage(IReportComponent reportItem)
		{
			if (reportItem == null)
			{
				return null;
			}
			if (reportItem is FixedPage)
			{
				return reportItem as FixedPage;
			}
			return GetFixedPage(reportItem.Parent);
		}

		/// <summary>
		/// Returns null if there is no FixedPageDesigner or the active descriptor has no site.
		/// </summary>
		private string GetPageName(FixedPage fixedPage)
		{
			if (fixedPage == null)
			{
				return null;
			}
			if (!(_host.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
			{
				return null;
			}
			PageDescriptor activePageDescriptor = fixedPageDesigner.ActivePageDescriptor;
			if (activePageDescriptor.Site == null)
			{
				return null;
			}
			return activePageDescriptor.Site.Name;
		}

		/// <summary>
		/// Any missing piece ends the method silently. Example: the recorded page is at index 2
		/// while tab 0 is shown, so SelectTab(2) is called; if it is already shown, nothing
		/// happens.
		/// </summary>
		protected void NavigateToComponentPage()
		{
			if (!_isFplReport)
			{
				return;
			}
			if (string.IsNullOrEmpty(_pageName))
			{
				return;
			}
			if (!(GetComponentFromDesigner(_fixedPageName) is FixedPage fixedPage))
			{
				return;
			}
			if (fixedPage.Site == null)
			{
				return;
			}
			if (!(fixedPage.Site.GetService(typeof(ITabPagesService)) is ITabPagesService tabPagesService))
			{
				return;
			}
			if (!(_host.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
			{
				return;
			}
			PageDescriptor pageDescriptor = fixedPageDesigner.PageDescriptors.FirstOrDefault((PageDescriptor x) => x.Site.Name == _pageName);
			if (pageDescriptor == null || pageDescriptor.Page == null)
			{
				return;
			}
			int pageIndex = fixedPage.Pages.IndexOf(pageDescriptor.Page);
			if (pageIndex >= 0 && pageIndex != tabPagesService.SelectedTabIndex)
			{
				tabPagesService.SelectTab(pageIndex);
			}
		}

		/// <summary>
		/// The _isDisposed flag makes repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!_isDisposed)
			{
				Dispose(true);
				_isDisposed = true;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// True for the same component, or when the container's designer is a parent of the
		/// component's designer. It is false when either object lacks a site, the host, or a
		/// ReportComponentDesigner.
		/// </summary>
		protected static bool IsContained(IComponent component, IComponent container)
		{
			if (component == null || container == null || component.Site == null || container.Site == null)
			{
				return false;
			}
			if (!(component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
			{
				return false;
			}
			if (component == container)
			{
				return true;
			}
			if (!(designerHost.GetDesigner(component) is ReportComponentDesigner childDesigner) || !(designerHost.GetDesigner(container) is ReportComponentDesigner parentDesigner))
			{
				return false;
			}
			return DesignerUtilities.IsParentOf(parentDesigner, childDesigner);
		}

		/// <summary>
		/// Returns the first component in the host's container whose site name equals name, or null
		/// when there is none.
		/// </summary>
		internal IComponent GetComponentFromDesigner(string name)
		{
			return UndoService.DesignerHost.Container.Components.Cast<IComponent>().FirstOrDefault((IComponent x) => x.Site.Name == name);
		}
	}
}
