/*
 * Turns a designer drag-and-drop into a ControlMoveInfo that describes which report item to create
 * and where. It resolves the conversion and move-capture services from the drop container's site,
 * and converts the constrained drag delta into a design-space point. It then decides the item type
 * from the dragged data object's category and type. The site itself is passed along as the
 * ServiceProvider, with Name filled only when a DataSet is dropped.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DragDropItemInfoContextProvider : IItemInfoContextProvider
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.DragDropInfo _dragDropInfo;

		public DragDropItemInfoContextProvider(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior.DragDropInfo dragDropInfo)
		{
			_dragDropInfo = dragDropInfo;
		}

		public ControlMoveInfo GetItemInfoContext()
		{
			System.ComponentModel.ISite site = _dragDropInfo.ContainerGlyph.Component.Site;
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService conversionService = DesignerHelpers.GetService<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService>(site, "Unable to retrieve the ConversionService instance.");
			IMoveResizeCapture designSurfaceConstraintsService = DesignerHelpers.GetService<IMoveResizeCapture>(site, "Unable to retrieve the IDesignSurfaceConstraintsService instance.");
			// The constrained delta comes from the move-capture service and is converted to
			// display units first.
			System.Drawing.Size displaySize = conversionService.ToDisplaySize(designSurfaceConstraintsService.ConstrainedDelta);
			// Negative components are clamped to zero, so neither coordinate passed to
			// ToDesignPoint is negative.
			if (displaySize.Width < 0)
			{
				displaySize.Width = 0;
			}
			if (displaySize.Height < 0)
			{
				displaySize.Height = 0;
			}
			var size = new System.Drawing.Point(displaySize.Width, displaySize.Height);
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint designPoint = conversionService.ToDesignPoint(
				size,
				conversionService.DefaultLengthUnit);
			// This is null when the container's designer is not composite, in which case the
			// dataset-drop branch below cannot be taken.
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner reportItemCompositeDesigner = _dragDropInfo.ContainerGlyph.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner;
			System.Type newDataObjectNavigatorType;
			string name = string.Empty;
			// For report data, a valid DataSet keeps its own type and name. A dataset item dropped
			// on a host that accepts dataset drops keeps its own type. Anything else becomes an
			// Image when it is an embedded image collection or image-suitable data, and otherwise
			// a TextBox.
			if (_dragDropInfo.DataObjectNavigator.ObjectCategory == GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportData)
			{
				if (_dragDropInfo.DataObjectNavigator?.ObjectType == typeof(GrapeCity.ActiveReports.PageReportModel.DataSet) && ReportItemCreator.IsValidDataObjectNavigator(_dragDropInfo.DataObjectNavigator))
				{
					newDataObjectNavigatorType = typeof(GrapeCity.ActiveReports.PageReportModel.DataSet);
					name = (_dragDropInfo.DataObjectNavigator.GetObject() as GrapeCity.ActiveReports.PageReportModel.DataSet)?.Name ?? string.Empty;
				}
				else if (_dragDropInfo.DataObjectNavigator?.IsDataSet() == true && reportItemCompositeDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDataSetItemDropHost)
				{
					newDataObjectNavigatorType = _dragDropInfo.DataObjectNavigator.ObjectType;
				}
				else
				{
					newDataObjectNavigatorType = _dragDropInfo.DataObjectNavigator.GetObject() is GrapeCity.ActiveReports.PageReportModel.EmbeddedImageCollection || DesignerHelpers.IsDataSuitableForImage(_dragDropInfo.DataObjectNavigator) ? typeof(GrapeCity.ActiveReports.PageReportModel.Image) : typeof(GrapeCity.ActiveReports.PageReportModel.TextBox);
				}
			}
			else
			{
				// Objects outside the report-data category pass their own type through unchanged.
				newDataObjectNavigatorType = _dragDropInfo.DataObjectNavigator.ObjectType;
			}

			// DesignSize is a default instance, and Name stays empty unless the DataSet branch set
			// it.
			return new ControlMoveInfo
			{
				BehaviorService = _dragDropInfo.BehaviorService,
				ObjectType = newDataObjectNavigatorType,
				DesignPoint = designPoint,
				ServiceProvider = site,
				DesignSize = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(),
				Name = name
			};
		}
	}
}
