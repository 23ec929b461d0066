/*
 * TransactedChange is the shared base for undo units bound to one sited component. It captures the
 * designer host, a default unit name from UndoService, and the component's site name and display
 * name. For reports where DesignerHelpers.IsFplReport is true, it also captures the enclosing
 * FixedPage's name and the site name of its active page descriptor. Derived units call
 * NavigateToComponentPage at the start of Swap so the recorded page tab is shown again before the
 * change is replayed. Rollback is a single Swap.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal abstract class TransactedChange : IChangeTransaction, IDisposable
{
	private readonly IDesignerHost _host;

	private readonly bool _isFplReport;

	private readonly string _fixedPageName;

	private readonly string _pageName;

	private IComponent _component;

	private bool _isDisposed;

	protected UndoService UndoService { get; private set; }

	public string Name { get; set; }

	internal string ComponentName { get; set; }

	protected string ComponentDisplayName { get; set; }

	public virtual IComponent Component => _component;

	public abstract void Swap();

	public abstract bool CompleteComponent { get; }

	public abstract string ActionName { get; }

	protected TransactedChange(UndoService undoService, IComponent component)
	{
		_host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
		if (_host == null)
		{
			throw new InvalidOperationException("TransactedChange ctor");
		}
		// The page names are taken from the live component now, because later swaps may run after
		// the component has been removed.
		_isFplReport = DesignerHelpers.IsFplReport(component);
		if (_isFplReport)
		{
			FixedPage fixedPage = GetFixedPage(component as IReportComponent);
			_fixedPageName = fixedPage?.Name;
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

	public virtual void OnChangeRollback()
	{
		Swap();
	}

	/// <summary>
	/// This method walks up the Parent chain and returns the nearest FixedPage, or null if the root
	/// is reached without finding one.
	/// </summary>
	private FixedPage GetFixedPage(IReportComponent component)
	{
		if (component == null)
		{
			return null;
		}
		if (component is FixedPage)
		{
			return component as FixedPage;
		}
		return GetFixedPage(component.Parent);
	}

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

	protected void NavigateToComponentPage()
	{
		if (!_isFplReport || string.IsNullOrEmpty(_pageName))
		{
			return;
		}
		// The FixedPage is looked up again by name because the captured instance may no longer be
		// in the container.
		if (!(GetComponentFromDesigner(_fixedPageName) is FixedPage fixedPage))
		{
			return;
		}
		if (fixedPage.Site == null)
		{
			return;
		}
		ITabPagesService tabPagesService = fixedPage.Site.GetService(typeof(ITabPagesService)) as ITabPagesService;
		if (tabPagesService == null || !(_host.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
		{
			return;
		}
		PageDescriptor pageDescriptor = fixedPageDesigner.PageDescriptors.FirstOrDefault((PageDescriptor a) => a.Site.Name == _pageName);
		if (pageDescriptor == null || pageDescriptor.Page == null)
		{
			return;
		}
		int pageIndex = fixedPage.Pages.IndexOf(pageDescriptor.Page);
		// The tab is switched only for a valid index that differs from the current selection.
		if (pageIndex >= 0 && pageIndex != tabPagesService.SelectedTabIndex)
		{
			tabPagesService.SelectTab(pageIndex);
		}
	}

	public void Dispose()
	{
		// A repeated Dispose call does nothing.
		if (!_isDisposed)
		{
			Dispose(disposing: true);
			_isDisposed = true;
		}
	}

	protected virtual void Dispose(bool disposing)
	{
	}

	/// <summary>
	/// An item counts as contained in itself. Otherwise both components must be sited and have
	/// ReportComponentDesigners, and DesignerHelpers.IsParentOf decides containment between the two
	/// designers.
	/// </summary>
	protected static bool IsContained(IComponent item, IComponent container)
	{
		if (item == null || container == null || item.Site == null || container.Site == null || !(item.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
		{
			return false;
		}
		if (item == container)
		{
			return true;
		}
		ReportComponentDesigner itemDesigner = designerHost.GetDesigner(item) as ReportComponentDesigner;
		ReportComponentDesigner containerDesigner = designerHost.GetDesigner(container) as ReportComponentDesigner;
		if (itemDesigner == null || containerDesigner == null)
		{
			return false;
		}
		return DesignerHelpers.IsParentOf(containerDesigner, itemDesigner);
	}

	/// <summary>
	/// Finds the first container component whose site name equals the given name, or returns null
	/// if there is none.
	/// </summary>
	internal IComponent GetComponentFromDesigner(string componentName)
	{
		string name = componentName;
		return UndoService.DesignerHost.Container.Components.Cast<IComponent>().FirstOrDefault((IComponent a) => a.Site.Name == name);
	}
}
