using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// This class represents the DynamicColumns or DynamicRows grouping in an ActiveReports page report.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class DynamicColumnsRows : ReportComponentContainer, IRdlContainer, IValidateable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicColumnsRows" /> class.
        /// </summary>
        public DynamicColumnsRows() : base()
        {
        }

        /// <summary>
        /// Gets or sets a named grouping for the dynamic layout.
        /// </summary>
        /// <value>The named grouping for the dynamic layout .</value>
        public Grouping Grouping
        {
            get
            {
                return _grouping;
            }
            set
            {
                _grouping = value;
            }

        }

        /// <summary>
        /// Gets a collection of <see cref="SortBy" /> objects.
        /// </summary>
        public SortByCollection Sorting
        {
            get
            {
                return _sorting;
            }
        }

        /// <summary>
        /// Gets or sets the definition for the subtotals in the dynamic layout.
        /// </summary>
        /// <value>The definition for the subtotals in the dynamic layout.</value>
        public Subtotal Subtotal
        {
            get
            {
                return _subtotal;
            }
            set
            {
                _subtotal = value;
                if (_subtotal != null)
                {
                    _subtotal.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value that defines the visibility for the dynamic layout.
        /// </summary>
        /// <value>The value that defines the visibility for the dynamic layout.</value>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                _visibility = value;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="ReportComponent" /> objects within this instance.
        /// </summary>
        /// <returns> A collection of <see cref="ReportComponent" /> objects.</returns>
        public override ReportComponentCollection Components
        {
            get
            {
                List<IReportComponent> comps = new List<IReportComponent>();
                comps.AddRange(base.Components);
                if (this.Subtotal != null)
                {
                    comps.AddRange(this.Subtotal.Components);
                }
                return new ReportComponentCollection(comps.ToArray());
            }
        }

        #region IValidateable Members

        /// <summary>
        /// Validates the grouping, subtotal, visibility and sorting of this dynamic layout.
        /// </summary>
        /// <param name="context"> <see cref="ValidationContext"/> for determining errors</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context">Context</paramref> is null.
        /// </exception>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            List<ValidationEntry> vtl = new List<ValidationEntry>();
            // Items with no group name give a missing-element error. Otherwise a named group must
            // hold exactly one item, so a named group with none is also an error.
            if (ReportItems.Count > 0 && (this.Grouping == null || this.Grouping.Name.Length == 0))
            {
                var mre = ValidationReportException.MissingRequiredElement("DynamicColumns/Rows", "Grouping");
                vtl.Add(new ValidationEntry(Severity.Error, mre.Message, mre, this));
            }
            else if (ReportItems.Count != 1 && this.Grouping != null && this.Grouping.Name.Length != 0)
            {
                string str = AssemblyResources.Resources.bprd;
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));

            }
            // A page break on a column group only gets a Warning. This applies only when a
            // Grouping is set.
            if (Parent is ColumnGrouping && Grouping != null)
            {
                if (Grouping.PageBreak.BreakLocation != BreakLocation.None)
                {
                    string str = AssemblyResources.Resources.bptt;
                    vtl.Add(new ValidationEntry(Severity.Warning, str, this));
                }
            }

            if (this.Subtotal != null)
            {
                vtl.AddRange(this.Subtotal.Validate(context));
            }
            // Grouping is validated only once it has a name or expressions; an empty default
            // grouping is skipped.
            if (this.Grouping != null && (this.Grouping.Name.Length > 0 || this.Grouping.GroupExpressions.Count > 0))
            {
                vtl.AddRange(this.Grouping.Validate(context));
            }
            if (_visibility != null)
            {
                vtl.AddRange(_visibility.Validate(context));
            }
            vtl.AddRange(_sorting.Validate(context));
            return vtl.ToArray();
        }
        #endregion

        internal ExpressionInfo[] GetExpressions()
        {
            // A missing visibility contributes ExpressionInfo.EmptyString so the Hidden slot is
            // always present. Sort expressions may be null here and are left for callers to
            // filter.
            var result = new[]{this.Visibility?.Hidden ?? ExpressionInfo.EmptyString}.Concat(
                this.Sorting.Select(s => s.SortExpression));
            var grErs = this.Grouping == null ? Enumerable.Empty<ExpressionInfo>() : this.Grouping.GetExpressions();
            result = result.Concat(grErs);
            var subTErs = this.Subtotal == null ? Enumerable.Empty<ExpressionInfo>() : ((IExpressionSource)this.Subtotal).GetExpressions();
            result = result.Concat(subTErs);
            return result.ToArray();
        }

        /// <summary>
        /// Grouping and visibility start non-null; Validate also accepts either being null.
        /// </summary>
        private Grouping _grouping = new Grouping();
        private SortByCollection _sorting = new SortByCollection();
        private Subtotal _subtotal;
        private Visibility _visibility = new Visibility();

    }
}
