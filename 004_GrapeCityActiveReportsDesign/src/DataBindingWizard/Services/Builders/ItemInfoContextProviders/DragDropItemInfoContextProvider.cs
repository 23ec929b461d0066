/*
 * Derives an item placement context from a drag-and-drop onto a container. The drop position comes
 * from the design surface's constrained drag delta: it is converted to display units, clamped at
 * zero and turned back into a design point. The item type depends on the dragged data object and,
 * for datasets, on whether the container's designer accepts dataset drops. Only a valid dataset
 * drop also supplies a name, the dataset's own. The size is left at its default.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior.SizeMove;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ItemInfoContextProviders
{
    using ItemInfoContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    internal sealed class DragDropItemInfoContextProvider : IItemInfoContextProvider
    {
        private DragDropInfo _dragDropInfo;

        public DragDropItemInfoContextProvider(DragDropInfo dragDropInfo)
        {
            _dragDropInfo = dragDropInfo;
        }

        public ItemInfoContext GetItemInfoContext()
        {
            // The container component's site serves both as the source for service lookups and as
            // the context's ServiceProvider.
            var designSurface = _dragDropInfo.ContainerGlyph.Component.Site;
            var conversionService = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetService<ConversionService>(designSurface, "Unable to retrieve the ConversionService instance.");
            var constraintsService = global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetService<IDesignSurfaceConstraintsService>(designSurface, "Unable to retrieve the IDesignSurfaceConstraintsService instance.");
            var displaySize = conversionService.ToDisplaySize(constraintsService.ConstrainedDelta);
            // Negative components are clamped to zero, so a delta of (-15, 40) becomes (0, 40)
            // before conversion.
            if (displaySize.Width < 0)
            {
                displaySize.Width = 0;
            }

            if (displaySize.Height < 0)
            {
                displaySize.Height = 0;
            }

            // The clamped size is reused as a point and converted into design units in the
            // surface's default length unit.
            var convertedPoint = new Point(displaySize.Width, displaySize.Height);
            var designPoint = conversionService.ToDesignPoint(convertedPoint, conversionService.DefaultLengthUnit);
            // Null when the container's designer is not composite; in that case the dataset-host
            // branch below is never taken.
            var itemDropHost = _dragDropInfo.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
            Type objectType;
            var name = string.Empty;
            // Order matters here. A valid dataset navigator is handled first, even when the host
            // does not accept dataset drops. Images are tested before the TextBox fallback.
            if (_dragDropInfo.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
            {
                if (_dragDropInfo.DataObjectNavigator?.ObjectType == typeof(DataSet)
                    && ReportItemWizardHelper.IsValidDataObjectNavigator(_dragDropInfo.DataObjectNavigator))
                {
                    objectType = typeof(DataSet);
                    // The name stays empty if the navigator's object is not actually a DataSet.
                    name = (_dragDropInfo.DataObjectNavigator.GetObject() as DataSet)?.Name ?? string.Empty;
                }
                else if (_dragDropInfo.DataObjectNavigator?.IsDataSet() == true && itemDropHost is IDataSetItemDropHost)
                {
                    objectType = _dragDropInfo.DataObjectNavigator.ObjectType;
                }
                else if (_dragDropInfo.DataObjectNavigator.GetObject() is EmbeddedImageCollection || global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDataSuitableForImage(_dragDropInfo.DataObjectNavigator))
                {
                    objectType = typeof(Image);
                }
                else
                {
                    objectType = typeof(TextBox);
                }
            }
            else
            {
                // Data objects outside the report-data category pass their own type through
                // unchanged.
                objectType = _dragDropInfo.DataObjectNavigator.ObjectType;
            }

            // DesignSize is default, and the name is non-empty only on the valid-dataset path.
            return new ItemInfoContext
            {
                BehaviorService = _dragDropInfo.BehaviorService,
                ObjectType = objectType,
                DesignPoint = designPoint,
                ServiceProvider = designSurface,
                DesignSize = default,
                Name = name
            };
        }
    }
}
