/*
 * Builds placement contexts for report items that are created on the design surface, and builds
 * aggregate expressions for tablix cells. Both providers return a fresh ControlPlacementInfo
 * (aliased here as DragDropContext) from GetItemInfoContext. BehaviorItemInfoProvider returns
 * values fixed at construction. DragDropItemInfoProvider computes a position from the current drag
 * and picks the item type from the dragged data object. CrossAggregationExpressionBuilder turns a
 * display type and an aggregate type into an expression string.
 * GetArgumentsForCrossAggregationExpression supplies the column and row group names that Create
 * needs.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using ViewModels = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using DataRegion = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DragDropContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    using IItemInfoProvider = GrapeCity.ActiveReports.Design.Win.Internal.IItemInfoContextProvider;
    /// <summary>
    /// Returns the item type, services, position, size and name captured at construction on every
    /// call.
    /// </summary>
    internal sealed class BehaviorItemInfoProvider : IItemInfoProvider
    {
        private readonly Type _type;

        private readonly BehaviorService _behaviorService;

        private readonly IServiceProvider _serviceProvider;

        private readonly DesignPoint _designPoint;

        private readonly DesignSize _designSize;

        private readonly string _name;

        /// <summary>
        /// Chains to the three-argument constructor first, so the position, size and name set there
        /// are then replaced by the given values.
        /// </summary>
        public BehaviorItemInfoProvider(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider, DesignPoint designPoint, DesignSize designSize, string name) : this(type, behaviorService, serviceProvider)
        {
            _designPoint = designPoint;
            _designSize = designSize;
            _name = name;
        }

        /// <summary>
        /// With this overload the context carries DesignPoint.Empty, DesignSize.Empty and an empty
        /// name.
        /// </summary>
        public BehaviorItemInfoProvider(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider)
        {
            _type = type;
            _behaviorService = behaviorService;
            _serviceProvider = serviceProvider;
            _designPoint = DesignPoint.Empty;
            _designSize = DesignSize.Empty;
            _name = string.Empty;
        }

        public DragDropContext GetItemInfoContext()
        {
            return new DragDropContext
            {
                BehaviorService = _behaviorService,
                ObjectType = _type,
                DesignPoint = _designPoint,
                ServiceProvider = _serviceProvider,
                DesignSize = _designSize,
                Name = _name,
            };
        }
    }

    /// <summary>
    /// Derives the drop position from the constrained drag delta, and the item type from the
    /// dragged data object and the target container.
    /// </summary>
    internal sealed class DragDropItemInfoProvider : IItemInfoProvider
    {
        private readonly DefaultControlBehavior.DragDropInfo _dragDropInfo;

        public DragDropItemInfoProvider(DefaultControlBehavior.DragDropInfo dragDropInfo)
        {
            _dragDropInfo = dragDropInfo;
        }

        public DragDropContext GetItemInfoContext()
        {
            // The site of the glyph's component supplies the conversion and constraint services,
            // and it is also returned as the context's service provider.
            var site = _dragDropInfo.ContainerGlyph.Component.Site;
            var conversionService = DesignerUtilities.GetService<ConversionService>(site, "Unable to retrieve the ConversionService instance.");
            var constraintsService = DesignerUtilities.GetService<DdrDesigner.Services.Behavior.SizeMove.IDesignSurfaceConstraintsService>(site, "Unable to retrieve the IDesignSurfaceConstraintsService instance.");

            var constrainedDelta = constraintsService.ConstrainedDelta;
            var displaySize = conversionService.ToDisplaySize(constrainedDelta);
            // Negative width or height is clamped to zero, so a delta of (-15, 40) becomes the
            // point (0, 40) before it is converted to design units.
            if (displaySize.Width < 0)
            {
                displaySize.Width = 0;
            }

            if (displaySize.Height < 0)
            {
                displaySize.Height = 0;
            }

            var start = new Point(displaySize.Width, displaySize.Height);
            var designPoint = conversionService.ToDesignPoint(start, conversionService.DefaultLengthUnit);
            var container = _dragDropInfo.ContainerGlyph.ComponentDesigner as IReportItemCompositeDesigner;
            Type type;
            var name = string.Empty;
            // For report data, a valid dataset navigator yields a DataSet item named after the
            // dataset. A dataset dropped on an IDataSetItemDropHost container keeps the
            // navigator's type. Embedded images or image-suitable data become an Image, and
            // anything else becomes a TextBox. Other categories use the navigator's type directly.
            if (_dragDropInfo.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
            {
                if (_dragDropInfo.DataObjectNavigator?.ObjectType == typeof(DataSet) && DragDropWizardService.IsValidDataObjectNavigator(_dragDropInfo.DataObjectNavigator))
                {
                    type = typeof(DataSet);
                    name = (_dragDropInfo.DataObjectNavigator.GetObject() as DataSet)?.Name ?? string.Empty;
                }
                else if (_dragDropInfo.DataObjectNavigator is { } navigator && navigator.IsDataSet() && container is IDataSetItemDropHost)
                {
                    type = _dragDropInfo.DataObjectNavigator.ObjectType;
                }
                else
                {
                    type = (_dragDropInfo.DataObjectNavigator.GetObject() is EmbeddedImageCollection ||
                            DesignerUtilities.IsDataSuitableForImage(_dragDropInfo.DataObjectNavigator))
                        ? typeof(ActiveReports.PageReportModel.Image)
                        : typeof(TextBox);
                }
            }
            else
            {
                type = _dragDropInfo.DataObjectNavigator.ObjectType;
            }
            return new DragDropContext
            {
                BehaviorService = _dragDropInfo.BehaviorService,
                ObjectType = type,
                DesignPoint = designPoint,
                ServiceProvider = site,
                DesignSize = default,
                Name = name
            };
        }
    }


    /// <summary>
    /// Builds aggregate expressions for tablix cells, optionally divided by a CrossAggregate over a
    /// column group and a row group.
    /// </summary>
    internal static class CrossAggregationExpressionBuilder
    {
        internal static string Create(
            ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType,
            ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType, string sourceFieldName, string columnGroupName, string rowGroupName)
        {
            return CreateCrossAggregationExpression(displayType, aggregateType, sourceFieldName, columnGroupName, rowGroupName);
        }

        /// <summary>
        /// The inner field expression is requested with hasEqualSign false because it is embedded
        /// in the CrossAggregate call, and only the outer expression starts with "=".
        /// </summary>
        private static string CreateCrossAggregationExpression(string sourceFieldName, string aggregationMethodName,
            string columnGroupName, string rowGroupName)
        {
            return
                $"CrossAggregate({AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, hasEqualSign: false)}, \"{aggregationMethodName}\", \"{columnGroupName}\", \"{rowGroupName}\")";
        }

        private static string CreateCrossAggregationExpression(
            ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType,
            ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType, string sourceFieldName, string columnGroupName, string rowGroupName)
        {
            // An undefined enum value in either argument produces an empty string instead of an
            // expression.
            if (!Enum.IsDefined(typeof(ViewModels.Grouping.TablixValues.TypeMappers.DisplayType), displayType) ||
                !Enum.IsDefined(typeof(ViewModels.Grouping.TablixValues.TypeMappers.AggregateType), aggregateType))
            {
                return string.Empty;
            }

            var aggregationMethod = AggregationExpressionBuilder2.GetAggregationMethodName(aggregateType);
            var mainExpression = AggregationExpressionBuilder2.CreateAggregationExpression(aggregationMethod, sourceFieldName);

            switch (displayType)
            {
                // Default gives "=" plus the plain aggregate. Each total type gives "=" plus the
                // aggregate, then " / ", then the CrossAggregate call, so a total cell holds the
                // aggregate divided by its cross aggregate.
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.Default:
                    return $"={mainExpression}";
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.RowTotal:
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ColumnTotal:
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentColumnTotal:
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentRowTotal:
                    var crossAggregateExpression = CreateCrossAggregationExpression(sourceFieldName, aggregationMethod, columnGroupName, rowGroupName);
                    return $"={mainExpression}{" / "}{crossAggregateExpression}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The tuple is (column group name, row group name), matching the argument order of Create.
        /// RowTotal pairs the tablix scope with the row, and ColumnTotal pairs the column with the
        /// tablix scope. The parent totals use the total-parent name when IsTotal is set and the
        /// ordinary parent name otherwise. Any other type gives two empty strings.
        /// </summary>
        internal static (string, string) GetArgumentsForCrossAggregationExpression(TablixCellScope arguments)
        {
            switch (arguments.DisplayType)
            {
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.RowTotal:
                    return (arguments.TablixScopeName, arguments.RowName);
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ColumnTotal:
                    return (arguments.ColumnName, arguments.TablixScopeName);
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentColumnTotal:
                    var parentColumnName = arguments.IsTotal ? arguments.TotalParentColumnName : arguments.ParentColumnName;
                    return (parentColumnName, arguments.RowName);
                case ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentRowTotal:
                    var parentRowName = arguments.IsTotal ? arguments.TotalParentRowName : arguments.ParentRowName;
                    return (arguments.ColumnName, parentRowName);
                default:
                    return (string.Empty, string.Empty);
            }
        }
    }
}
