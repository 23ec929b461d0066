/*
 * A List data region repeats its child report items per row or group, holding a Grouping, a
 * SortByCollection and a ReportItemCollection. Each item added to the collection gets this list as
 * its Parent and clears the sorted flag, so SortReportItems knows to re-sort by position. Validate
 * gathers entries in a fixed order: grouping, child size, page-break and section checks first,
 * then entries from Grouping, each SortBy, and the base class. GetExpressions merges the base,
 * sort and grouping expressions and drops nulls.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;   

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A data region that creates one copy of the attached report items for each row within a grouping or for each value from a list of values.
    /// </summary>
    [LocalizedDisplayName("ListDisplayName")]
    [ToolboxItem(false)]
    public sealed class List : DataRegion, IRdlContainer
    {
        private bool _sorted;
        private GrowDirection _growDirection;

        /// <summary>
        /// This starts as a fresh Grouping, but the setter accepts null, which is why Validate and
        /// GetExpressions both test for null before using it.
        /// </summary>
        private Grouping _grouping = new Grouping();
        private readonly SortByCollection _sorting = new SortByCollection();
        private ReportItemCollection _reportItems = new ReportItemCollection();

        private string _dataInstanceName = string.Empty;
        private DataElementOutput _dataInstanceElementOutput = DataElementOutput.Output;
        /// <summary>
        /// The default of 1 keeps DivideBy in Validate away from a zero divisor; the setter limits
        /// later values to 1 through 1000.
        /// </summary>
        private int _rowsOrColumnsCount = 1;

        /// <summary>
        /// A List class constructor.
        /// </summary>
        public List()
        {
            // Subscribing here means every item added later, including those added during
            // deserialization, is re-parented and marks the list as unsorted.
            _reportItems.ItemAdded += _reportItems_ItemAdded;
        }

        /// <summary>
        /// Clearing _sorted means the next SortReportItems call re-sorts rather than trusting a
        /// stale order.
        /// </summary>
        private void _reportItems_ItemAdded(object sender, ReportItemCollectionEventArgs e)
        {
            _sorted = false;
            e.Value.Parent = this;
        }

        /// <summary>
        /// Defines an instance of <see cref="Grouping"/> to apply.
        /// </summary>
        public Grouping Grouping
        {
            get { return _grouping; }
            set { _grouping = value; }
        }

        /// <summary>
        /// Defines a collection of <see cref="SortBy"/> to apply.
        /// </summary>
        public SortByCollection Sorting
        {
            get { return _sorting; }
        }

        /// <summary>
        /// Defines a collection of <see cref="ReportItem"/>.
        /// </summary>
        public ReportItemCollection ReportItems
        {
            get { return _reportItems; }
        }

        /// <summary>
        /// Sorts <see cref="ReportItem"/> from <see cref="ReportItems"/> by geometric position.
        /// </summary>
        public void SortReportItems()
        {
            // The handler, the collection field and the flag are passed together, the last two by
            // reference, so the helper can replace the collection and set the flag in place.
            RomUtils.SortReportItems(_reportItems_ItemAdded, ref _reportItems, ref _sorted);
        }

        /// <summary>
        /// Localized name of the data set instance for the report item.
        /// </summary>
        public string DataInstanceName
        {
            get { return _dataInstanceName; }
            set
            {
                // A null value is stored as an empty string, so the getter never returns null.
                if (value == null)
                    value = "";
                _dataInstanceName = value;
            }
        }

        /// <summary>
        /// When whitespaces will be recognised as values.
        /// </summary>
        public bool ConsumeWhiteSpace { get; set; }

        /// <summary>
        /// Specifies how many rows to divide the List into when Grouping isn't specified.
        /// </summary>
        public int RowsOrColumnsCount
        {
            get { return _rowsOrColumnsCount; }
            set
            {
                ReportValidator.ValidateInteger(value, 1, 1000);
                _rowsOrColumnsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets a section-grow direction.
        /// </summary>
        public GrowDirection GrowDirection
        {
            get { return _growDirection; }
            set { _growDirection = value; }
        }

        /// <summary>
        /// States whether data instance can be recognized as output.
        /// </summary>
        public DataElementOutput DataInstanceElementOutput
        {
            get { return _dataInstanceElementOutput; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
                _dataInstanceElementOutput = value;
            }
        }

        /// <summary>
        /// Each access copies the current items into a new array, so the returned collection
        /// reflects the items at the moment of the call.
        /// </summary>
        public ReportComponentCollection Components
        {
            get
            {
                var array = ReportItems.ToArray();
                return new ReportComponentCollection(array);
            }
        }

        /// <summary>
        /// The result is limited to the items in scope that also implement IScopeDefinition.
        /// </summary>
        public override System.Collections.IEnumerable ChildScopes => ReportItemsInScope.OfType<IScopeDefinition>();

        public override System.Collections.IEnumerable ReportItemsInScope => RomUtils.GetReportItemsFromScopeRecursively(ReportItems);

        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var entries = new List<ValidationEntry>();

            if (ReportComponentValidation.ContainsUnboundDataRegion(this))
            {
                // The null-conditional turns a null Grouping into a null comparison, which is
                // false, so an unbound list with no Grouping object adds no error here; only an
                // existing Grouping with an empty name does.
                if (Grouping?.Name.Length == 0)
                {
                    var exception = ValidationReportException.DataRegionWithNoGrouping(Name);
                    entries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
                }
            }

            // An undefined or invalid Length counts as 0 twips, the same as Empty, so this check
            // runs only when both sizes are positive.
            if (ReportItems.Count > 0 && Width > Length.Empty && Height > Length.Empty)
            {
                // Only the axis the list repeats along is divided. For example, with Width 6in,
                // RowsOrColumnsCount 3 and a non-row direction, each item must fit within 2in
                // (2880 twips) horizontally and within the full height.
                var reportItemWidthToCheck = GrowDirection == GrowDirection.Row || GrowDirection == GrowDirection.RowReverse ? Width : Length.DivideBy(Width, RowsOrColumnsCount);
                var reportItemHeightToCheck = GrowDirection == GrowDirection.Row || GrowDirection == GrowDirection.RowReverse ? Length.DivideBy(Height, RowsOrColumnsCount) : Height;
                foreach (var reportItem in ReportItems)
                {
                    // Both sides are truncated to whole twips before comparing, so overshoots
                    // smaller than one twip are ignored.
                    if ((int)(reportItem.Left + reportItem.Width).ToTwips() > (int)reportItemWidthToCheck.ToTwips() ||
                        (int)(reportItem.Top + reportItem.Height).ToTwips() > (int)reportItemHeightToCheck.ToTwips())
                    {
                        var message = string.Format(AssemblyResources.ReportItemSizeExceedsDataRegionSize, reportItem.Name, Name);
                        entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                        // Only the first item that does not fit is reported.
                        break;
                    }
                }
            }

            // An empty list that still requests a page break gets an information entry, not an
            // error.
            if (ReportItems.Count == 0)
            {
                if (PageBreakAtEnd ||PageBreakAtStart)
                {
                    var message = string.Format(AssemblyResources.EmptyDataRegionWithPageBreak, nameof(List), Name);
                    entries.Add(new ValidationEntry(Severity.Information, message, this));
                }
            }

            // A Grouping with no group expressions counts as ungrouped, so its group-level checks
            // and validation are skipped.
            var hasGrouping = this.Grouping != null && this.Grouping.GroupExpressions.Count > 0;

            if (NewSection)
            {
                var section = ReportComponentValidation.FindNewSectionName(this);

                if (!string.IsNullOrEmpty(section))
                {
                    string message = string.Format(AssemblyResources.NewSectionPropertyCorrespondentCollectionIsPresent, Name, section);

                    entries.Add(new ValidationEntry(Severity.Information, message, this));
                }

                // This check is made only when the list itself has NewSection set, so a grouping
                // flag alone adds no entry.
                if(hasGrouping && this.Grouping.NewSection)
                {
                    string message = string.Format(AssemblyResources.NewGroupSectionPropertyCorrespondentCollectionIsPresent, Name, this.Grouping.Name);

                    entries.Add(new ValidationEntry(Severity.Information, message, this));
                }
            }

            // Inside a fixed page, any page break on the list adds an information entry, whether
            // or not the list has items.
            if (ReportComponentValidation.IsInFixedPage(this))
            {
                if (PageBreakAtEnd || PageBreakAtStart)
                {
                    var message = string.Format(AssemblyResources.EmptyDataRegionWithPageBreak, GetType(), Name);
                    entries.Add(new ValidationEntry(Severity.Information, message, this));
                }
            }

            if (hasGrouping)
                entries.AddRange(Grouping.Validate(context));

            foreach (var ss in Sorting)
                entries.AddRange(ss.Validate(context));

            // Base-class entries come last, after this list's own entries and those of its
            // grouping and sorts.
            entries.AddRange(base.Validate(context));

            return entries.ToArray();
        }

        public override ExpressionInfo[] GetExpressions()
        {
            // The grouping's expressions are added only when Grouping is not null; the sort
            // expressions are taken as they are, which is why nulls are removed afterward.
            var expressions = base.GetExpressions().Concat(Sorting.Select(s => s.SortExpression))
                .Concat(Grouping == null ? Enumerable.Empty<ExpressionInfo>() : Grouping.GetExpressions());

            return expressions.Where(x => x != null).ToArray();

        }
    }
}
