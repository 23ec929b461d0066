/*
 * Disposable designer for an item that holds child report items: it adds, deletes and replaces
 * children, checks what data it can accept overall or at a point, transfers item collections by an
 * offset with a move flag, and keeps child bounds and positions in step with the container.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IReportItemCompositeDesigner : IDesigner, IDisposable
	{
		/// <summary>
		/// Returns a bool, unlike the Type overloads, which return the created report item.
		/// </summary>
		bool Add(PageReportModel.ReportItem reportItem, DesignPoint location);

		PageReportModel.ReportItem Add(Type reportItemType);

		PageReportModel.ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size);

		bool Delete(PageReportModel.ReportItem item);

		bool Contains(ReportItemDesigner itemDesigner);

		CompositionCapabilities CanAccept(Point point, object data);

		CompositionCapabilities CanAccept(object data);

		bool TransferItems(PageReportModel.ReportItemCollection reportItems, Point offset, bool move);

		void ValidateBounds();

		void SetBounds(DesignPoint location, DesignSize size);

		void NotifyChildBoundsUpdate(PageReportModel.ReportItem childItem, DesignPoint location, DesignSize size);

		/// <summary>
		/// Both position methods also return an offset through the containerOffset out parameter.
		/// </summary>
		Point GetDesignerPosition(PageReportModel.ReportItem item, out Point containerOffset);

		Point GetComponentPosition(PageReportModel.ReportItem item, out Point containerOffset);

		void RePositionInContainer(PageReportModel.ReportItem item, bool updateLocation, bool updateSize);

		void ReplaceItem(PageReportModel.ReportItem oldInstance, PageReportModel.ReportItem newInstance);
	}
}
