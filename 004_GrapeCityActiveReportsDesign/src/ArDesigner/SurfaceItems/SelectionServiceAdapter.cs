/*
 * Translates between the host's ISelectionService, which works on report components, and the
 * surface items of one DesignSurfaceView. SelectedItems maps each selected component to the view
 * itself, a section surface or a control item. IsPrimary and IsSelected go the other way through
 * each item's ReportItem. The SetSelected overloads unwrap items back to components and default to
 * SelectionTypes.Auto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SelectionServiceAdapter
	{
		#region private filed
		private readonly DesignSurfaceView _hostControl;
		private readonly ISelectionService _selectionService;
		#endregion

		#region ctor

		public SelectionServiceAdapter(IServiceProvider host, DesignSurfaceView hostControl)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			if (hostControl == null)
				throw new ArgumentNullException("hostControl");

			// Fetched once at construction. Every member then uses this instance.
			_selectionService = (ISelectionService)host.GetService(typeof(ISelectionService));
			_hostControl = hostControl;
		}
		#endregion


		public bool IsPrimary(IReportItem reportItem)
		{
			// Only a control, section or report can count as primary. Any other primary object, or
			// a null item, gives false.
			if ((_selectionService.PrimarySelection is ARControl || _selectionService.PrimarySelection is Section || _selectionService.PrimarySelection is GrapeCity.ActiveReports.SectionReport)
				&& reportItem != null)
				return reportItem.ReportItem == _selectionService.PrimarySelection;
			return false;
		}

		public IEnumerable<IReportItem> SelectedItems
		{
			get
			{
				foreach (var item in _selectionService.GetSelectedComponents())
				{
					// Selected objects that are not components are skipped.
					if (!(item is IComponent))
						continue;

					var report = item as GrapeCity.ActiveReports.SectionReport;
					// Only the report this view shows maps to the view. Any other report matches
					// none of the checks below and is dropped.
					if (report != null && report == _hostControl.Report)
					{
						yield return _hostControl;
						continue;
					}

					var section = item as Section;
					if (section != null)
					{
						var sectionItem = _hostControl.GetSectionSurface(section);
						if (sectionItem != null)
						{
							yield return sectionItem;
							continue;
						}
					}

					var control = item as ARControl;
					if (control != null)
					{
						// A control is reached through its parent section's surface. If no surface
						// is found, the control yields nothing.
						var sectionItem = _hostControl.GetSectionSurface(control.Parent as Section);
						if (sectionItem != null)
						{
							var controlItem = sectionItem.GetControlItem(control);
							yield return controlItem;
							continue;
						}
					}
				}
			}
		}

		public bool IsSelected(IReportItem reportItem)
		{
			return reportItem != null && reportItem.ReportItem != null && _selectionService.GetComponentSelected(reportItem.ReportItem);
		}

		public void SetSelected(IEnumerable<IReportItem> items, SelectionTypes selectionTypes)
		{
			// Materialises the items and passes their underlying components to the service in one
			// call.
			var comps = new List<IReportItem>(items).ConvertAll(
				reportItem => reportItem.ReportItem);

			_selectionService.SetSelectedComponents(comps, selectionTypes);
		}

		public void SetSelected(IEnumerable<IControlItem> items, SelectionTypes selectionTypes)
		{
			// Control items are upcast and routed through the IReportItem overload.
			var collection = new List<IControlItem>(items).ConvertAll(item => (IReportItem)item);
			SetSelected(collection, selectionTypes);
		}

		public void SetSelected(IEnumerable<IReportItem> items)
		{
			SetSelected(items, SelectionTypes.Auto);
		}

		public void SetSelected(IEnumerable<IControlItem> items)
		{
			SetSelected(items, SelectionTypes.Auto);
		}
	}
}
