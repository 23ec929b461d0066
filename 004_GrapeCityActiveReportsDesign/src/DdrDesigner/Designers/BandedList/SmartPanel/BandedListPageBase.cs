/*
 * Base page for a banded list designer's smart panel: it stores the designer, its component and a
 * property provider built from that component, and exposes them to derived pages. The shorter
 * constructor passes true for manageComponentDisposal, so the page gets a vertical stack layout
 * manager that is disposed along with it. RaiseComponentChanged reports edits made outside the
 * property grid through the site's component change service.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal partial class BandedListPageBase : DesignerActionPage
	{
		protected BandedListPageBase(BandedListDesigner designer, string helpTag)
			: this(designer, true, helpTag)
		{
		}

		/// <summary>
		/// When manageComponentDisposal is false, no layout manager is attached, so the derived
		/// page must arrange its own controls.
		/// </summary>
		protected BandedListPageBase(BandedListDesigner designer,
			bool manageComponentDisposal, string helpTag)
			: base(designer.Component.Site, helpTag)
		{
			_bandedListDesigner = designer;
			_bandedList = designer.BandedListComponent;

			_properties = PropertyItemProvider.Create(designer.Component);

			if (manageComponentDisposal)
			{
				var layoutService = new StackLayoutManager(this, ServiceProvider)
				{
					Direction = StackLayoutDirection.Vertical
				};

				ComponentsToDispose.Add(layoutService);
			}
		}

		protected BandedListComponent BandedListComponent
		{
			get { return _bandedList; }
		}

		protected CustomReportItem ReportItem
		{
			get { return _bandedList.CustomReportItem; }
		}

		protected BandedListDesigner BandedListDesigner
		{
			get { return _bandedListDesigner; }
		}

		/// <summary>
		/// Gets properties of the designed component.
		/// </summary>
		protected PropertyItemProvider Properties
		{
			get { return _properties; }
		}

		/// <summary>
		/// Used primarily to send notice to .Net out of band updates to
		/// the reportitem.
		/// </summary>
		protected void RaiseComponentChanged()
		{
			// Returns silently if the component or its site is missing, so callers need no checks
			// of their own.
			if (_bandedListDesigner.Component == null || _bandedListDesigner.Component.Site == null)
				return;

			var service =
				(_bandedListDesigner.Component.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService))
				as System.ComponentModel.Design.IComponentChangeService);

			if (service == null)
				return;

			// Null member and values report a change to the whole component rather than to one
			// property.
			service.OnComponentChanged(_bandedListDesigner.Component, null, null, null);
		}
	}
}
