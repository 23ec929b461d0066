/*
 * Supplies the report wizard's helpers for creating, naming, cloning, sizing and styling report
 * items. ReportNameCreationService builds names from a type prefix and an index, remembering the
 * highest index it returned for each type so that repeated calls keep counting upward.
 * ReportItemFactory and ReportItemCloner both take their names from an INameCreationService2, and
 * NameCreationServiceAdapter exposes such a service through the other naming interface. The cloner
 * round-trips an item through designer serialization and gives the copy, its cell text boxes and
 * its groupings fresh names. The remaining static helpers split width among columns within fixed
 * bounds, set text box alignment, format and padding, and turn per-column summary flags into
 * column maps and summary expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    using INameCreationService = GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services.INameCreationService;

    /// <summary>
    /// Provides functionality for creating report items.
    /// </summary>
    internal abstract class ReportItemFactory
    {
        /// <summary>
        /// Class constructor with nameCreationService containing the logic to generate element name
        /// </summary>
        /// <param name="nameCreationService">The service to create unique names.</param>
        public ReportItemFactory(INameCreationService2 nameCreationService)
        {
            // The service may be null; in that case CreateComponent gives every item an empty name
            // instead of failing.
            NameCreationService = nameCreationService;
        }

        private INameCreationService2 NameCreationService { get; }

        /// <summary>
        /// Creates a report item of the specified type
        /// </summary>
        /// <param name="type">Component type</param>
        /// <returns>Report item</returns>
        internal ReportItem CreateComponent(Type type)
        {
            // Matching uses exact type equality, so only these four types are created and any
            // subclass of them reaches the exception below.
            if (type == typeof(TextBox))
            {
                return new TextBox
                {
                    Name = NameCreationService?.CreateName(type) ?? string.Empty
                };
            }

            if (type == typeof(Table))
            {
                return new Table
                {
                    Name = NameCreationService?.CreateName(type) ?? string.Empty
                };
            }

            if (type == typeof(Chart))
            {
                return new Chart
                {
                    Name = NameCreationService?.CreateName(type) ?? string.Empty
                };
            }

            if (type == typeof(Tablix))
            {
                return new Tablix
                {
                    Name = NameCreationService?.CreateName(type) ?? string.Empty
                };
            }

            // Any other type throws here. A null type also fails at this line, because all four
            // comparisons are false and type.Name is then read from null.
            throw new ArgumentException("Unsupported type is detected: " + type.Name);
        }
    }

    /// <summary>
    /// Adapts the <see cref="INameCreationService2"/> interface to the 
    /// <see cref="INameCreationService"/> interface.
    /// </summary>
    internal class NameCreationServiceAdapter : INameCreationService
    {
        private INameCreationService2 _reportWizardNameCreationService;

        /// <summary>
        /// Initializes a new instance of the NameCreationServiceAdapter class.
        /// </summary>
        /// <param name="reportWizardNameCreationService">The name creation service instance to wrap.</param>
        public NameCreationServiceAdapter(INameCreationService2 reportWizardNameCreationService)
        {
            // Null is rejected when the adapter is built, so CreateName can forward calls without
            // checking.
            _reportWizardNameCreationService = reportWizardNameCreationService ?? throw new ArgumentNullException(nameof(reportWizardNameCreationService));
        }

        /// <summary>
        /// Creates a unique name based on the specified type.
        /// </summary>
        /// <param name="controlType">The type of control for which to create a name.</param>
        /// <returns>A string representing the unique name.</returns>
        public string CreateName(Type controlType)
        {
            return _reportWizardNameCreationService.CreateName(controlType);
        }
    }

    /// <summary>
    /// Clones report items and gives the copies, their nested text boxes and their groups new unique names.
    /// Report item can be chart, table, tablix, indicator and etc.
    /// </summary>
    internal class ReportItemCloner : GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.IReportItemCloner
    {
        private readonly INameCreationService2 _nameCreationService;
        private readonly IDesignerHost _designerHost;
        private readonly Report _report;

        internal ReportItemCloner(INameCreationService2 nameCreationService, IDesignerHost designerHost, Report report)
        {
            _nameCreationService = nameCreationService ?? throw new ArgumentNullException(nameof(nameCreationService));
            _designerHost = designerHost ?? throw new ArgumentNullException(nameof(designerHost));
            _report = report ?? throw new ArgumentNullException(nameof(report));

            // Registers a serialization provider only if the host has none; the lambda reads
            // _report lazily. An already-registered provider is reused as is, and Clone relies on
            // a provider being present.
            if (_designerHost.GetService(typeof(IComponentSerializationProvider)) == null)
            {
                _designerHost.AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider(() => _report));
            }
        }

        /// <inheritdoc/>
        public ReportItem Clone(ReportItem source)
        {
            var provider = _designerHost.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
            // Serializes the source, then deserializes it into the host. RenameNamedItems is
            // handed over as the callback that renames what the deserializer produces.
            return new SerializedReportItem(source, provider).Deserialize(_designerHost, RenameNamedItems);
        }

        private void RenameNamedItems(ReportItem item)
        {
            if (item == null)
                return;

            // The new name is created first, while item.Name still holds the old name. The table
            // and tablix renamers read that old name to rewrite group names, which is why
            // item.Name is assigned only after the switch.
            string newName = _nameCreationService.CreateName(item.GetType());

            switch (item)
            {
                case Table table:
                    // Only tables and tablixes have their nested text boxes and groups renamed;
                    // other items, such as charts, receive just the new top-level name.
                    RenameTableTextBoxes(table, newName);
                    break;
                case Tablix tablix:
                    RenameTablixTextBoxes(tablix, newName);
                    break;
            }

            item.Name = newName;
        }

        private void RenameTableTextBoxes(Table table, string newName)
        {
            // Gathers the header, detail and footer rows, plus each table group's header and
            // footer rows, into one sequence; a missing section contributes no rows.
            var rows = (table.Header?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.Footer?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.TableGroups.SelectMany(g => (g.Header?.TableRows ?? Enumerable.Empty<TableRow>()).Concat(g.Footer?.TableRows ?? Enumerable.Empty<TableRow>())));

            foreach (var row in rows)
                foreach (var cell in row.TableCells)
                    foreach (ReportItem reportItem in cell.ReportItems)
                        if (reportItem is TextBox textBox)
                        {
                            // Each nested text box gets its own new name, and DataElementName is
                            // kept identical to it.
                            textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                            textBox.DataElementName = textBox.Name;
                        }

            foreach (var grouping in table.TableGroups.Where(x => x.Grouping != null))
            {
                // Replaces every occurrence of the old table name within a group name. For
                // example, "Table1_Group" becomes "Table3_Group" when Table1 is renamed to Table3.
                // Group names that do not contain the old name stay the same.
                grouping.Grouping.Name = grouping.Grouping.Name.Replace(table.Name, newName);
            }
        }

        private void RenameTablixTextBoxes(Tablix tablix, string newName)
        {
            if (tablix.TablixBody != null)
            {
                // Only a TextBox sitting directly in a body cell's contents is renamed; other
                // report items in cells keep their names.
                foreach (var row in tablix.TablixBody.TablixRows)
                    foreach (var cell in row.TablixCells)
                        if (cell.CellContents?.ReportItem is TextBox textBox)
                        {
                            textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                            textBox.DataElementName = textBox.Name;
                        }
            }

            // Applies the same substring substitution as for tables, but a null group name stays
            // null.
            Func<string, string> getNewGroupName = (name) => name?.Replace(tablix.Name, newName) ?? name;
            // Walks both the row and the column hierarchy; either may be absent, in which case a
            // null member list is passed and ignored.
            RenameHierarchyTextBoxes(tablix.TablixRowHierarchy?.TablixMembers, getNewGroupName);
            RenameHierarchyTextBoxes(tablix.TablixColumnHierarchy?.TablixMembers, getNewGroupName);

            // Corner cells are renamed last; their names do not depend on the tablix name.
            RenameTablixCornerTextBoxes(tablix.TablixCorner);
        }

        private void RenameHierarchyTextBoxes(System.Collections.Generic.IEnumerable<TablixMember> members, Func<string, string> getNewGroupName)
        {
            if (members == null) return;
            foreach (var member in members)
            {
                // Renames the member's grouping through the supplied mapping before renaming its
                // header text box.
                if (member.Grouping != null)
                    member.Grouping.Name = getNewGroupName?.Invoke(member.Grouping.Name);

                if (member.TablixHeader?.CellContents?.ReportItem is TextBox textBox)
                {
                    textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                    textBox.DataElementName = textBox.Name;
                }
                // Recurses into nested members, so the call depth equals the depth of the member
                // hierarchy.
                RenameHierarchyTextBoxes(member.TablixMembers, getNewGroupName);
            }
        }

        private void RenameTablixCornerTextBoxes(TablixCorner corner)
        {
            if (corner == null) return;
            // Only text boxes placed directly in corner cell contents are renamed.
            foreach (var cornerRow in corner.TablixCornerRows)
                foreach (var cornerCell in cornerRow.TablixCornerCell)
                    if (cornerCell.CellContents?.ReportItem is TextBox textBox)
                    {
                        textBox.Name = _nameCreationService.CreateName(typeof(TextBox));
                        textBox.DataElementName = textBox.Name;
                    }
        }

    }

    /// <summary>
    /// A class responsible for creating identifiers for the ReportWizard.
    /// </summary>
    internal sealed class ReportNameCreationService : INameCreationService2
    {
        /// <summary>
        /// Refers to the same collection object as _existingReportComponents; GetUniqueId computes
        /// its next index from it.
        /// </summary>
        private ComponentCollection _components;
        /// <summary>
        /// Holds, per type, the highest index returned since construction or the last ResetMemory.
        /// </summary>
        private Dictionary<Type, int> _indexMap;
        private ComponentCollection _existingReportComponents;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportNameCreationService" /> class.
        /// </summary>
        /// <param name="existingReportComponents">Set of existing report component collection.</param>
        public ReportNameCreationService(ComponentCollection existingReportComponents)
        {
            // A null argument is replaced by an empty collection, so GetUniqueId always receives a
            // collection.
            _existingReportComponents = existingReportComponents ?? new ComponentCollection(new IComponent[] { });
            CreateMemoryIndex();
        }

        /// <summary>
        /// Create Memory index for components.
        /// </summary>
        private void CreateMemoryIndex()
        {
            // Resetting keeps the same component collection and discards only the cached indices.
            _components = _existingReportComponents;
            _indexMap = new Dictionary<Type, int>();
        }

        /// <summary>
        /// Creates an identifier 
        /// </summary>
        /// <param name="type">The type of an identifier.</param>
        /// <returns>An identifier.</returns>
        public string CreateName(Type type)
        {
            (int nameIndex, string idPrefix) = GrapeCity.ActiveReports.Design.DesignerHost.NameCreationService.GetUniqueId(_components, type);

            // For the four known types, the prefix is replaced by the toolbox resource name; other
            // types keep the prefix returned by GetUniqueId.
            idPrefix = GetPredefinedReportItemName(type, idPrefix);

            // if cached index is more than calculated then use cached and increment it 
            int resultIndex = nameIndex;
            // Example: the first TextBox call gets 1 from GetUniqueId, caches 1 and returns index
            // 1. If the collection has not changed, the next call gets 1 again, and because 1 <= 1
            // it returns 2 and caches 2. If the collection has grown so that the computed index is
            // 5, 5 is used and cached.
            if (_indexMap.ContainsKey(type))
            {
                int cachedIndex = _indexMap[type];

                if (nameIndex <= cachedIndex)
                {
                    resultIndex = cachedIndex + 1;
                    nameIndex = resultIndex;
                }

                _indexMap[type] = nameIndex;
            }
            else
            {
                _indexMap.Add(type, nameIndex);
            }


            // Both index variables hold the same value here. Every occurrence of its digits is
            // removed from the prefix before the index is appended; for example, prefix "Item"
            // with index 3 gives "Item3".
            return idPrefix.Replace(nameIndex.ToString(), string.Empty) + resultIndex;
        }

        private string GetPredefinedReportItemName(Type type, string sourceName)
        {
            var name = string.Empty;
            if (type == typeof(TextBox))
            {
                name = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources.TextBox;
            }
            else if (type == typeof(Table))
            {
                name = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources.Table;
            }
            else if (type == typeof(Chart))
            {
                name = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources.Chart;
            }
            else if (type == typeof(Tablix))
            {
                name = GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources.Tablix;
            }

            // A blank resource string falls back to the prefix computed by GetUniqueId.
            return string.IsNullOrWhiteSpace(name) ? sourceName : name;
        }

        /// <summary>
        /// Clears the memory of report item name creation.
        /// </summary>
        public void ResetMemory()
        {
            CreateMemoryIndex();
        }
    }    

    internal static class ColumnWidthCalculator
    {
        /// <summary>
        /// Bounds of 0.25 inch and 1 inch expressed in twips (1440 per inch), that is, 360 and
        /// 1440.
        /// </summary>
        private static readonly int MinWidth = (int)new Length(0.25, Length.Unit.Inches).ToTwips();
        private static readonly int MaxWidth = (int)new Length(1, Length.Unit.Inches).ToTwips();

        internal static Length CalculateColumnWidth(Report report, Length leftOffset, int columnsCount, Length initialSize, bool limitColumnMaxSize = false)
        {
            // A zero or negative column count returns Length.Empty rather than dividing by zero.
            if (columnsCount <= 0)
                return Length.Empty;
            var x = leftOffset.ToTwips();
            var rightOffset = Length.Empty.ToTwips();
            var workspaceWidth = ReportLayoutHelper.CalculateReportWorkspaceWidth(report).ToTwips();
            // Without an initial size, the available workspace width is split evenly; otherwise
            // the initial size is split. Integer division truncates. Example: a 9360-twip
            // workspace, zero left offset, a right offset converting to 0 and 4 columns give 2340
            // twips each.
            var width = initialSize.IsUndefined || initialSize.IsZero ? (int)(workspaceWidth - x - rightOffset) / columnsCount : (int)initialSize.ToTwips() / columnsCount;
            // The minimum always applies. The maximum applies only on request; with it, the
            // 2340-twip example is clamped to 1440.
            if (width < MinWidth)
                width = MinWidth;
            if (limitColumnMaxSize && width > MaxWidth)
                width = MaxWidth;
            return Length.FromTwips(width, Length.Unit.Inches);
        }
    }

    internal static class TextBoxStyleHelper2
    {
        /// <summary>
        /// Converts the enum pair to alignment and format expressions through ColumnFormatting,
        /// then delegates to the string overload.
        /// </summary>
        internal static void ApplyStylesToTextBox((AlignmentType alignmentType, FormatType formatType) style, TextBox textBox)
        {
            if (textBox == null)
                return;
            var alignmentStyle = ColumnFormatting.CreateAlignmentExpression(style.alignmentType);
            var formatStyle = ColumnFormatting.CreateFormatExpression(style.formatType);
            ApplyStylesToTextBox(alignmentStyle, formatStyle, textBox);
        }

        internal static void ApplyStylesToTextBox(string textAlign, string format, TextBox textBox)
        {
            if (textBox == null)
                return;
            // Both values are overwritten even when empty or null; Style is expected to be
            // non-null here.
            textBox.Style.TextAlign = textAlign;
            textBox.Style.Format = format;
        }

        internal static void SetDefaultStyleToTextBox(TextBox textBox)
        {
            if (textBox == null)
                return;

            textBox.CanGrow = ReportDefaults.TextBoxCanGrow;

            // Creates a Style when the text box has none, so the padding assignments below have a
            // target.
            if (textBox.Style == null)
                textBox.Style = new Style();
            textBox.Style.PaddingBottom = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingLeft = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingRight = ReportDefaults.TextBoxPadding;
            textBox.Style.PaddingTop = ReportDefaults.TextBoxPadding;
        }

        internal static TextBox CloneTextBox(TextBox sourceTextBox, Func<Type, ReportItem> createElementFunc)
        {
            if (sourceTextBox == null)
            {
                // With no source, the result is whatever the factory produced; the cast throws if
                // the factory returns a different item type.
                return (TextBox)createElementFunc(typeof(TextBox));
            }

            // Copies only the value, CanGrow, alignment, format and the four paddings. All other
            // properties, including the name, come from the factory.
            var newTextBox = (TextBox)createElementFunc(typeof(TextBox));
            newTextBox.Value = sourceTextBox.Value;
            newTextBox.CanGrow = sourceTextBox.CanGrow;
            newTextBox.Style.TextAlign = sourceTextBox.Style.TextAlign;
            newTextBox.Style.Format = sourceTextBox.Style.Format;
            newTextBox.Style.PaddingTop = sourceTextBox.Style.PaddingTop;
            newTextBox.Style.PaddingBottom = sourceTextBox.Style.PaddingBottom;
            newTextBox.Style.PaddingLeft = sourceTextBox.Style.PaddingLeft;
            newTextBox.Style.PaddingRight = sourceTextBox.Style.PaddingRight;

            return newTextBox;
        }
    }

    internal static class TableSummaryHelper
    {
        /// <summary>
        /// Get the map of summaries for specific table columns.
        /// </summary>
        /// <param name="tableColumnsSettings">The settings of the table columns.</param>
        /// <param name="columnsCount">The number of columns in the table.</param>
        /// <returns>A map of summary types to sets of column indices that have those summaries.</returns>
        internal static Dictionary<string, HashSet<int>> GetSummaryMap(ColumnsModel tableColumnsSettings, int columnsCount)
        {
            // Keys are the flag names, each mapped to the set of column indices that request that
            // summary. For example, Sum on columns 0 and 2 and Max on column 2 give {"IncludeSum":
            // {0, 2}, "IncludeMax": {2}}. A summary no column requests gets no key.
            Dictionary<string, HashSet<int>> summariesMap = new Dictionary<string, HashSet<int>>();
            for (int i = 0; i < columnsCount; i++)
            {
                // ElementAt throws if the model has fewer than columnsCount columns, so the count
                // must not exceed the number of settings.
                var setting = tableColumnsSettings.Columns.ElementAt(i);

                if (setting.IncludeCount)
                    AddValueToSummaryMap(summariesMap, "IncludeCount", i);
                if (setting.IncludeMin)
                    AddValueToSummaryMap(summariesMap, "IncludeMin", i);
                if (setting.IncludeAverage)
                    AddValueToSummaryMap(summariesMap, "IncludeAverage", i);
                if (setting.IncludeMax)
                    AddValueToSummaryMap(summariesMap, "IncludeMax", i);
                if (setting.IncludeSum)
                    AddValueToSummaryMap(summariesMap, "IncludeSum", i);
            }
            return summariesMap;
        }


        private static void AddValueToSummaryMap(Dictionary<string, HashSet<int>> summariesMap, string key, int value)
        {
            // The set for a key is created on first use; later columns are added to it, and the
            // HashSet ignores duplicates.
            if (!summariesMap.ContainsKey(key))
            {
                summariesMap.Add(key, new HashSet<int>() { value });
                return;
            }
            summariesMap[key].Add(value);
        }

        /// <summary>
        /// Gets a summary expression TextBox.Value for specific column after grouping with.
        /// </summary>
        /// <param name="summary">Summary type.</param>
        /// <param name="sourceFieldName">Name of the source field.</param>
        /// <param name="formatValue">A string representing the format value to apply.</param>
        /// <returns>Summary exrpession TextBox.Value.</returns>
        internal static string GetSummaryExpression(string summary, string sourceFieldName, string formatValue)
        {
            // The keys match those produced by GetSummaryMap. The count pattern receives only the
            // field expression, the other patterns also receive formatValue as a second argument,
            // and an unknown key returns an empty string.
            switch (summary)
            {
                case "IncludeCount":
                    return string.Format(ReportDefaults.CountSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, false));
                case "IncludeSum":
                    return string.Format(ReportDefaults.SumSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, false), formatValue);
                case "IncludeMax":
                    return string.Format(ReportDefaults.MaxSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, false), formatValue);
                case "IncludeAverage":
                    return string.Format(ReportDefaults.AvgSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, false), formatValue);
                case "IncludeMin":
                    return string.Format(ReportDefaults.MinSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, false), formatValue);
                default:
                    return string.Empty;
            }
        }
    }
}
