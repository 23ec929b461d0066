/*
 * Builds a tablix report item from the data-binding wizard's settings model, reusing the item of a
 * creation request when there is one and creating a new tablix otherwise. Build places the item,
 * derives the value-column count, the column width and the row count from the grouping and value
 * settings, and sizes the tablix. It then adds body columns, column groups and row groups, and
 * builds the value grid against the group descriptors those steps return. Corners are added only
 * when row groupings exist. The root style node styles the tablix before the style patch returned
 * by the value step is applied.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IStyleApplier = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.IStylePatch;
    internal class TablixBuilder2 : IReportItemBuilder
    {
        private ChartDataSettings _model;

        public TablixBuilder2(ChartDataSettings model) => _model = model;

        private void ApplyStyleToTablix(Tablix tablix)
        {
            // When the model has no style root node, the tablix is left with the style it already
            // has.
            var style = _model.StylesRootNode;

            style?.ApplyStyle(tablix);
        }

        private Tablix CreateTablix()
        {
            // The name is ReportDefaults.TablixName with the digit 1 appended.
            return TablixBuilder.CreateTablix($"{ReportDefaults.TablixName}{1}");
        }

        private void SetDataProperties(Tablix tablix)
        {
            tablix.DataSetName = _model.FieldsSettings.DataSetName;
            tablix.RepeatColumnHeaders = true;
            tablix.RepeatRowHeaders = true;
        }

        private void SetSize(Report report, Tablix tablix, int rowCount, Length reportWidth, Length reportHeight, Length columnWidth, out DesignSize originalSize)
        {
            // Without column groupings, the height calculator is still told there is one column
            // level.
            var columnCount = _model.ColumnGroupingsSettings.Groupings.Count();
            if (columnCount == 0)
                columnCount = 1;

            // Build passes reportWidth as the column width times the column count, so the
            // workspace width is capped there. For example, 4 value columns plus 1 header column
            // of 1in cap the width at 5in.
            var tablixWidth = ReportLayoutHelper.CalculateReportWorkspaceWidth(report);

            if (tablixWidth > reportWidth)
                tablixWidth = reportWidth;

            tablix.Width = tablixWidth.ConvertToGlobalUnits();

            // Besides the overall height, the calculator reports a second height through
            // tablixHeight. That value becomes originalSize.Height, which Build passes on to the
            // column headers and the value rows.
            var height = TablixHeightCalculator.CalculateTablixHeight(report, tablix, columnCount, rowCount, _model.ReportType, _model.PageSettings, reportHeight, out var tablixHeight);

            tablix.Height = height.ConvertToGlobalUnits();

            originalSize = new DesignSize(columnWidth.ConvertToGlobalUnits(), tablixHeight.ConvertToGlobalUnits());
        }

        private void SetLocation(Tablix tablix, DesignPoint? location)
        {
            // A null location, as when Build gets no creation request, falls back to offsets
            // derived from the report type and page settings.
            if (location == null)
            {
                SetDefaultLocation(tablix);

                return;
            }

            tablix.Top = location.Value.Top.ConvertToGlobalUnits();
            tablix.Left = location.Value.Left.ConvertToGlobalUnits();
        }

        private void SetDefaultLocation(Tablix tablix)
        {
            tablix.Top = ReportLayoutHelper.CalculateTopOffset(_model.ReportType, _model.PageSettings).ConvertToGlobalUnits();
            tablix.Left = ReportLayoutHelper.CalculateLeftOffset().ConvertToGlobalUnits();
        }

        private int GetRowsCount(int rowGroupsLevelCount, int totalColumnCount, TypeOrderGroup groupsTypeEnum)
        {
            // A hierarchical layout counts one row here, while a stepped one counts the first
            // argument, which is the row group count. The second argument, the total-row count
            // computed by the other overload, is then added.
            return (groupsTypeEnum == TypeOrderGroup.Hierarchical
                       ? 1
                       : rowGroupsLevelCount) + totalColumnCount;
        }

        private TypeOrderGroup GetTypeOrderGroup()
        {
            return _model.RowGroupingsSettings.SteppedRowGroups
                       ? TypeOrderGroup.Sequential
                       : TypeOrderGroup.Hierarchical;
        }

        private Length GetColumnWidth(TypeOrderGroup typeOrderGroup, int rowGroupCount, int valuesColumnCount, Tablix tablix, Report report, Length reportWidthSettings, bool isAutoSize = false)
        {
            // Stepped groups with more than one level share one header column. For example, 3
            // stepped groups and 4 value columns split the width over 4 + 1 = 5 columns, while 3
            // hierarchical groups give 4 + 3 = 7.
            var countStepGroups = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupCount > 1 ? 1 : rowGroupCount; //stepped row group header
            return ColumnWidthCalculator.CalculateColumnWidth(report, tablix.Left, valuesColumnCount + countStepGroups, reportWidthSettings, isAutoSize);
        }

        private IStyleApplier SetValues(GroupDescriptor rows, GroupDescriptor columns, Tablix tablix, TypeOrderGroup typeOrderGroup, Length height, TablixBuilder generator)
        {
            var values = ValueConverter.Convert(_model.ValuesSettings.TablixValuesSettings).ToList();
            return TablixValuesBuilder.SetValues(tablix, rows, columns, values, typeOrderGroup, height, generator);
        }

        /// <summary>
        /// Total rows depend on the layout. Stepped groups add one total row only if the first
        /// grouping includes a total, and hierarchical groups add one per grouping with a total.
        /// Traced: stepped, 3 groups, first with a total gives 3 + 1 = 4 rows; hierarchical, 3
        /// groups, 2 with totals gives 1 + 2 = 3 rows.
        /// </summary>
        private int GetRowsCount(int countRowGroups, TypeOrderGroup typeOrderGroup)
        {
            int rowGroupsLevelCount = 0;

            if (typeOrderGroup == TypeOrderGroup.Sequential)
            {
                var firstRowGroup = _model.RowGroupingsSettings.Groupings.FirstOrDefault();
                if (firstRowGroup != null && firstRowGroup.IncludeTotalRow)
                    rowGroupsLevelCount = 1;
            }
            else
            {
                rowGroupsLevelCount = _model.RowGroupingsSettings.Groupings.Where(e => e.IncludeTotalRow).Count();
            }


            // A row group count of zero or less is raised to 1 before it reaches the first
            // overload.
            return GetRowsCount(countRowGroups <= 0 ? 1 : countRowGroups, rowGroupsLevelCount, typeOrderGroup);
        }

        private void SetCorners(IEnumerable<GroupDescriptor> rows, TypeOrderGroup typeOrderGroup, Tablix tablix, IEnumerable<GroupDescriptor> columns, TablixBuilder generator)
        {
            if (rows.Count() <= 0)
                return;

            // Stepped groups occupy one header column, so only the first grouping is counted for
            // the corner width.
            var cornerItems = typeOrderGroup == TypeOrderGroup.Sequential
                ? new List<GroupDescriptor> { rows.First() }
                : rows;

            TablixCornerHelper.AddTablixCorner(tablix, cornerItems.Count(), columns.Count(), _model.FieldsSettings.DataSetName, generator);
        }

        /// <inheritdoc />
        public ReportItem Build(PageReportModel.Report report, ItemCreationRequest reportItem = null)
        {
            // A creation request whose item is not a Tablix also leads to a new tablix.
            var tablix = reportItem?.Item as Tablix ?? CreateTablix();

            var host = report?.Container as IDesignerHost;
            // Without a designer host, the shared default builder is used in place of one bound to
            // this tablix and host.
            var generator = host == null ? TablixBuilder.Default : new TablixBuilder(tablix, host);

            SetLocation(tablix, reportItem?.Location);

            Length tablixWidth = reportItem != null ? reportItem.Size.Width : Length.Empty;

            var typeOrderGroup = GetTypeOrderGroup();
            var rowGroupCount = _model.RowGroupingsSettings.Groupings.Count();
            var countStepGroups = typeOrderGroup == TypeOrderGroup.Sequential && rowGroupCount > 1 ? 1 : rowGroupCount; //stepped row group header
            var valueCount = _model.ValuesSettings.TablixValuesSettings.Count();
            // Every column grouping with a total repeats each value column once more. For example,
            // 2 values and 1 grouping with a total give 2 × (1 + 1) = 4 value columns.
            var valuesColumnCount = valueCount * (_model.ColumnGroupingsSettings.Groupings.Count(s => s.IncludeTotalRow) + 1);

            // Auto sizing is asked for only when a request carries a size whose width and height
            // are both zero or undefined.
            var columnWidth = GetColumnWidth(typeOrderGroup, rowGroupCount, valuesColumnCount, tablix, report, tablixWidth, reportItem != null && IsEmpty(reportItem.Size));

            var rowCount = GetRowsCount(rowGroupCount, typeOrderGroup);

            // The request's height limits the tablix only when its size is not empty; otherwise
            // Length.Empty is passed.
            SetSize(report, tablix, rowCount, Length.Multiply(columnWidth, valuesColumnCount + countStepGroups), reportItem == null || IsEmpty(reportItem.Size) ? Length.Empty : reportItem.Size.Height, columnWidth, out var originalSize);

            TablixGroupBuilder.SetColumns(columnWidth, valuesColumnCount, tablix);

            var columns = GroupConverter.Convert(_model.ColumnGroupingsSettings.Groupings).ToList();

            // The descriptors returned by the column and row group steps feed SetValues. Without
            // column groupings, one empty header per value is added and null comes back.
            GroupDescriptor columnsDescriptions = TablixGroupBuilder.SetColumnGroups(tablix, columns, valueCount, originalSize.Height, generator);

            var rows = GroupConverter.Convert(_model.RowGroupingsSettings.Groupings).ToList();

            GroupDescriptor rowsDescription = TablixGroupBuilder.SetRowGroups(tablix, rows, typeOrderGroup, columnWidth, generator);

            var valuesGenerator = SetValues(rowsDescription, columnsDescriptions, tablix, typeOrderGroup, originalSize.Height, generator);

            // SetCorners would also return early when there are no rows.
            if (_model.RowGroupingsSettings.Groupings.Any())
                SetCorners(rows, typeOrderGroup, tablix, columns, generator);

            SetDataProperties(tablix);
            ApplyStyleToTablix(tablix);

            valuesGenerator.ApplyStyle();

            return tablix;
        }

        /// <summary>
        /// A size is empty only if both dimensions are zero or undefined; a set width with an
        /// undefined height is not empty.
        /// </summary>
        private bool IsEmpty(DesignSize size) => (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
    }
}
