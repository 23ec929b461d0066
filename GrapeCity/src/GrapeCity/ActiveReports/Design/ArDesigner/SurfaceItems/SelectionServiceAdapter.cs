/*
 * Translates between the designer's ISelectionService, which holds report model components, and
 * the surface items of one DesignSurfaceView. Reading maps the selected report, sections and
 * controls to the view itself, its section surfaces and its control items. Writing maps items back
 * to their ReportItem components before handing them to the service.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Design;

	internal sealed class SelectionServiceAdapter
	{
		private readonly DesignSurfaceView _hostControl;
		private readonly ISelectionService _selectionService;

		public SelectionServiceAdapter(IServiceProvider a, DesignSurfaceView b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("host");
			}
			if (b == null)
			{
				throw new ArgumentNullException("hostControl");
			}
			// Fetched once and cached, so the adapter keeps using the service that existed at
			// construction.
			_selectionService = (ISelectionService)a.GetService(typeof(ISelectionService));
			_hostControl = b;
		}

		/// <summary>
		/// Returns true only when the primary selection is a control, section or report that equals
		/// the item's ReportItem; a null item or any other primary selection gives false.
		/// </summary>
		public bool IsPrimary(IReportItem a)
		{
			if (_selectionService.PrimarySelection is GrapeCity.ActiveReports.SectionReportModel.ARControl
				|| _selectionService.PrimarySelection is GrapeCity.ActiveReports.SectionReportModel.Section
				|| _selectionService.PrimarySelection is SectionReport)
			{
				if (a != null)
				{
					return a.ReportItem == _selectionService.PrimarySelection;
				}
			}
			return false;
		}

		/// <summary>
		/// Lazily maps each selected component. The host's own report yields the view, a section
		/// yields its section surface, and a control yields the control item from its parent
		/// section's surface. Components that match none of these, or whose surface is not found,
		/// are skipped.
		/// </summary>
		public IEnumerable<IReportItem> SelectedItems
		{
			get
			{
				foreach (object item in _selectionService.GetSelectedComponents())
				{
					if (item is System.ComponentModel.IComponent)
					{
						SectionReport report = item as SectionReport;
						if (report != null && (SectionReport)report == _hostControl.Report)
						{
							yield return _hostControl;
							continue;
						}
						GrapeCity.ActiveReports.SectionReportModel.Section sectionModel = item as GrapeCity.ActiveReports.SectionReportModel.Section;
						if (sectionModel != null)
						{
							ISectionItem sectionItem = _hostControl.GetSectionSurface(sectionModel);
							if (sectionItem != null)
							{
								yield return sectionItem;
								continue;
							}
						}
						GrapeCity.ActiveReports.SectionReportModel.ARControl rptItem = item as GrapeCity.ActiveReports.SectionReportModel.ARControl;
						if (rptItem != null)
						{
							var section = _hostControl.GetSectionSurface(rptItem.Parent as GrapeCity.ActiveReports.SectionReportModel.Section);
							if (section != null)
							{
								yield return section.GetControlItem(rptItem);
								continue;
							}
						}
					}
				}
			}
		}

		public bool IsSelected(IReportItem a)
		{
			if (a != null && a.ReportItem != null)
			{
				return _selectionService.GetComponentSelected(a.ReportItem);
			}
			return false;
		}

		public void SetSelected(IEnumerable<IReportItem> a, SelectionTypes b)
		{
			// Every item must be non-null, since its ReportItem is read.
			var items = new List<IReportItem>(a).ConvertAll(item => item.ReportItem);
			_selectionService.SetSelectedComponents(items, b);
		}

		public void SetSelected(IEnumerable<IControlItem> a, SelectionTypes b)
		{
			var items = new List<IControlItem>(a).ConvertAll(item => (IReportItem)item);
			SetSelected(items, b);
		}

		public void SetSelected(IEnumerable<IReportItem> a)
		{
			SetSelected(a, SelectionTypes.Auto);
		}

		public void SetSelected(IEnumerable<IControlItem> a)
		{
			SetSelected(a, SelectionTypes.Auto);
		}
	}
}
