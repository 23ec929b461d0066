/*
 * Replaces the report item in a matrix grid cell, either with one report item pasted from the
 * clipboard or with a fresh default cell item. Both helpers first take the cell's current item out
 * of its parent container, remove its designer control from the matrix designer and destroy it
 * recursively through the designer host. They then install the replacement at the cell's origin,
 * assign its designer to the cell and add that designer to the matrix designer's controls. The
 * paste path reports failure as null and the default path as false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[global::System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	[global::System.ComponentModel.ToolboxItem(false)]
	internal sealed partial class MatrixDesigner : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner, global::System.ComponentModel.Design.IDesigner, global::System.IDisposable, global::GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
	{
		internal sealed partial class MatrixActionList : global::GrapeCity.ActiveReports.Design.Win.Internal.ComponentActionList2
		{
			/// <summary>
			/// All guards run before anything changes: the cell needs a designer whose component is
			/// a ReportItem with an IRdlContainer parent, and the clipboard must hold report-item
			/// data whose navigator wraps a SerializedReportItemCollection with exactly one entry.
			/// Any failed check returns null and leaves the cell untouched.
			/// </summary>
			private global::GrapeCity.ActiveReports.PageReportModel.ReportItem DeserializeClipboard(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell)
			{
				global::GrapeCity.ActiveReports.PageReportModel.ReportItem item;
				global::GrapeCity.ActiveReports.PageReportModel.IRdlContainer container;
				if (cell == null || (object)cell.Designer == null || (object)(item = cell.Designer.Component as global::GrapeCity.ActiveReports.PageReportModel.ReportItem) == null || (object)(container = ((global::GrapeCity.ActiveReports.PageReportModel.ReportComponent)item).Parent as global::GrapeCity.ActiveReports.PageReportModel.IRdlContainer) == null)
				{
					return null;
				}
				if (DataObjectService == null || !DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
				{
					return null;
				}
				DataObjectNavigator navigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
				if (navigator == null || navigator.ObjectType != typeof(SerializedReportItemCollection))
				{
					return null;
				}
				SerializedReportItemCollection items = navigator.SerializedData as SerializedReportItemCollection;
				if (items == null || items.Count != 1)
				{
					return null;
				}
				// From here the old item is removed from the model, its control is removed from
				// the matrix designer, and it is destroyed recursively, in that order.
				IDesignerHost host = designer.GetDesignerHost();
				container.ReportItems.Remove(item);
				designer.Controls.Remove((global::System.Windows.Forms.Control)cell.Designer);
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelper.DestroyRecursively(host, item, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner)null, true);
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner itemDesigner;
				bool siteAssigned = false;
				// If the container has no site, it borrows the matrix report item's site so that
				// deserialization runs against a sited container. The finally block clears the
				// borrowed site even if Deserialize throws, so the container's siting ends up as
				// it was.
				if (((global::System.ComponentModel.IComponent)container).Site == null)
				{
					((global::System.ComponentModel.IComponent)container).Site = ((global::System.ComponentModel.Component)designer.ReportItem).Site;
					siteAssigned = true;
				}
				try
				{
					item = items[0].Deserialize(container, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner)designer);
				}
				finally
				{
					if (siteAssigned)
					{
						((global::System.ComponentModel.IComponent)container).Site = null;
					}
				}
				// The pasted item is placed at zero top and left and wired into the cell only when
				// the host returns a ReportItemDesigner for it. If its minimal size exceeds the
				// parent cell in either dimension, null is returned although the item stays
				// installed. For example, a minimal width of 2in in a 1.5in-wide cell gives null.
				if ((object)item != null && (object)(itemDesigner = host.GetDesigner((global::System.ComponentModel.IComponent)item) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner) != null)
				{
					item.Top = item.Left = designer.DesignerCultureService.ZeroLength;
					cell.Designer = itemDesigner;
					designer.Controls.Add((global::System.Windows.Forms.Control)itemDesigner);
					DesignSize minimalSize = itemDesigner.MinimalSize;
					Length width;
					Length height;
					itemDesigner.GetParentCellSize(out width, out height);
					if (minimalSize.Width > width || minimalSize.Height > height)
					{
						item = null;
					}
				}
				return item;
			}
			/// <summary>
			/// Tears the old item down the same way as the paste path, then uses
			/// CreateDefaultCellItem for the replacement. It returns false if the guards fail or
			/// the new item has no ReportItemDesigner; in the second case the old item has already
			/// been removed and destroyed.
			/// </summary>
			private bool ReinializeCell(global::GrapeCity.ActiveReports.Design.Win.Internal.GridCell cell)
			{
				global::GrapeCity.ActiveReports.PageReportModel.ReportItem item;
				global::GrapeCity.ActiveReports.PageReportModel.IRdlContainer container;
				if (cell == null || (object)cell.Designer == null || (object)(item = cell.Designer.Component as global::GrapeCity.ActiveReports.PageReportModel.ReportItem) == null || (object)(container = ((global::GrapeCity.ActiveReports.PageReportModel.ReportComponent)item).Parent as global::GrapeCity.ActiveReports.PageReportModel.IRdlContainer) == null)
				{
					return false;
				}
				IDesignerHost host = designer.GetDesignerHost();
				container.ReportItems.Remove(item);
				designer.Controls.Remove((global::System.Windows.Forms.Control)cell.Designer);
				global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelper.DestroyRecursively(host, item, (global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner)null, true);
				item = designer.CreateDefaultCellItem();
				item.Top = item.Left = designer.DesignerCultureService.ZeroLength;
				global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner itemDesigner = host.GetDesigner((global::System.ComponentModel.IComponent)item) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner;
				if ((object)itemDesigner == null)
				{
					return false;
				}
				cell.Designer = itemDesigner;
				// This path adds the new item to the container itself and then calls
				// ReinitializeRowAndColumn once the designer is in place.
				container.ReportItems.Add(item);
				designer.Controls.Add((global::System.Windows.Forms.Control)itemDesigner);
				designer.ReinitializeRowAndColumn(cell);
				return true;
			}
		}
	}
}
