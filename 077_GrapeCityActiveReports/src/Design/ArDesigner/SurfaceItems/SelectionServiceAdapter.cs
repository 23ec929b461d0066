/*
 * Adapts the designer's component selection service to the surface view's report items. Queries
 * translate the selected components back into surface items: the report maps to the view itself, a
 * section to its section surface, and a control to the control item on its parent section's
 * surface. Setting a selection maps the items back to their components. The selection service is
 * fetched once, when the adapter is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

using Ds = GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	#region Selection services helper

	/// <summary>
	/// Converts component selection to IReportItem selection
	/// </summary>
	internal sealed class SelectionServiceAdapter
	{
		private readonly ISelectionService _selectionService;
		private readonly DesignSurfaceView _hostControl;

		public SelectionServiceAdapter(IServiceProvider host, DesignSurfaceView hostControl)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			if (hostControl == null)
				throw new ArgumentNullException("hostControl");
			_selectionService = (ISelectionService)host.GetService(typeof(ISelectionService));
			_hostControl = hostControl;
		}

		public bool IsPrimary(IReportItem item)
		{
			// Only a control, a section or a report can count as primary; any other primary
			// selection makes every item non-primary.
			if(	_selectionService.PrimarySelection is Ds.ARControl || 
				_selectionService.PrimarySelection is Ds.Section ||
				_selectionService.PrimarySelection is SectionReport
			)
			{
				return item != null && item.ReportItem == _selectionService.PrimarySelection;
			}
			else
				return false;
		}

		public IEnumerable<IReportItem> SelectedItems
		{
			get
			{
				// The sequence is lazy and reads the current selection on each enumeration.
				// Components with no matching surface are skipped, as is a report other than the
				// view's own.
				foreach(var c in _selectionService.GetSelectedComponents())
				{
					if(c is IComponent)
					{
						// report is selected
						if(c is SectionReport rep && rep == _hostControl.Report)
						{
							yield return _hostControl;
						}
						else if(c is Ds.Section sec)
						{
							var item = _hostControl.GetSectionSurface(sec);
							if(item != null)
								yield return item;
						}
						else if(c is Ds.ARControl ctrl)
						{
							// A control is found through its parent section's surface, and a
							// parent that is not a Section gives no surface lookup match.
							var surf = _hostControl.GetSectionSurface(ctrl.Parent as Ds.Section);
							if(surf != null)
								yield return surf.GetControlItem(ctrl);
						}
					}
				}
			}
		}

		public bool IsSelected(IReportItem item)
		{
			// Null items, or items without a component, always count as unselected.
			if(item != null && item.ReportItem != null)
				return _selectionService.GetComponentSelected(item.ReportItem);
			return false;
		}

		public void SetSelected(IEnumerable<IReportItem> items, SelectionTypes selectionType)
		{
			var list = new List<IReportItem>(items).ConvertAll<IComponent>(item => item.ReportItem);
			_selectionService.SetSelectedComponents(list, selectionType);
		}

		public void SetSelected(IEnumerable<IControlItem> items, SelectionTypes selectionType)
		{
			// Each control item is passed on as an IReportItem, so both overloads end in the same
			// component conversion.
			var list = new List<IControlItem>(items).ConvertAll<IReportItem>(item => item);
			SetSelected(list, selectionType);
		}

		public void SetSelected(IEnumerable<IReportItem> items)
		{
			// Auto leaves the selection type to the selection service.
			SetSelected(items, SelectionTypes.Auto);
		}

		public void SetSelected(IEnumerable<IControlItem> items)
		{
			SetSelected(items, SelectionTypes.Auto);
		}
	}

	#endregion
}
