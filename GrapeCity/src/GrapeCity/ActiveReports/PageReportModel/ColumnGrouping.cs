using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// One level of column headers. A column grouping holds either static columns or a dynamic
    /// group; Validate rejects having items in both.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class ColumnGrouping : ReportComponent, IReportComponentContainer, IValidateable, IScopeDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnGrouping" /> class.
        /// </summary>
        public ColumnGrouping() : base()
        {
            // A dynamic part always exists at construction, so a fresh grouping never has null
            // DynamicColumns.
            _dynamicColumns = new DynamicColumnsRows();
            _dynamicColumns.Parent = this;
            // if users set Collection property to a non-null object in designer,
            // we want to make sure the parent is still set properly
            StaticColumns.ItemAdded += new ItemChangedHandler<StaticRowColumn>(this.StaticColumns_ItemAdded);
        }

        private void StaticColumns_ItemAdded(object sender, ItemChangeEventArgs<StaticRowColumn> e)
        {
            e.Value.Parent = this;
        }

        /// <summary>
        /// Gets or sets the height of the column group. 
        /// </summary>
        /// <value>The height of the column group .</value>
        public Length Height
        {
            get
            {
                return _height;
            }
            set
            {
                ReportValidator.ValidateLength(value);
                _height = value;
            }
        }

        /// <summary>
        /// Defines the dynamic columns for this instance.
        /// </summary>
        /// <value>The value that defines the dynamic columns for this instance.</value>
        public DynamicColumnsRows DynamicColumns
        {
            get
            {
                return _dynamicColumns;
            }
            set
            {
                _dynamicColumns = value;
                if (_dynamicColumns != null)
                {
                    _dynamicColumns.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="StaticRowColumn" /> objects.
        /// </summary>
        public StaticRowColumnCollection StaticColumns
        {
            get
            {
                return _staticColumns;
            }
        }

        public ReportComponentCollection Components
        {
            get
            {
                return new ReportComponentCollection(StaticColumns.Cast<IReportComponent>().Concat(DynamicColumns.Components).ToArray());
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the column header should be repeated on each page.
        /// </summary>
        public bool FixedHeader
        {
            get
            {
                return _fixedHeader;
            }
            set
            {
                _fixedHeader = value;
            }
        }

        #region IScopeDefinition Members

        string IScopeDefinition.ScopeName
        {
            get
            {
                // An empty string is returned when there is no named group, so callers never get
                // null.
                if (DynamicColumns == null || DynamicColumns.Grouping == null)
                    return "";
                return DynamicColumns.Grouping.Name;
            }
        }

        IScopeDefinition IScopeDefinition.ParentScope
        {
            get
            {
                return this.Parent as Matrix;
            }
        }

        IEnumerable IScopeDefinition.ChildScopes
        {
            get
            {
                ArrayList grp = new ArrayList();
                ColumnGrouping nxt = GetNextGrouping();

                if (nxt != null)
                {
                    grp.Add(nxt);
                }

                foreach (ReportItem ri in ((IScopeDefinition)this).ReportItemsInScope)
                {
                    if (ri is IScopeDefinition)
                    {
                        grp.Add(ri);
                    }
                }

                return grp;
            }
        }

        /// <summary>
        /// Returns the column grouping after this one in the parent matrix, or null if this is the
        /// last or there is no matrix parent. IndexOf returns -1 when absent, so idx becomes 0, but
        /// the parent link set on add keeps this grouping in the list.
        /// </summary>
        ColumnGrouping GetNextGrouping()
        {
            ColumnGrouping result = null;

            Matrix m = this.Parent as Matrix;

            if (m != null)
            {
                int idx = m.ColumnGroupings.IndexOf(this) + 1;
                if (idx >= 0 && idx < m.ColumnGroupings.Count)
                {
                    result = m.ColumnGroupings[idx];
                }
            }

            return result;
        }

        IEnumerable IScopeDefinition.ReportItemsInScope
        {
            get
            {
                ArrayList reportItems = new ArrayList();
                //  Add report items contained in parent grouping   
                if (DynamicColumns != null)
                {
                    reportItems.AddRange(DynamicColumns.ReportItems);
                }
                // Handle static columns
                if (StaticColumns != null)
                {
                    if (StaticColumns.Count > 0)
                    {
                        foreach (StaticRowColumn r in StaticColumns)
                        {
                            reportItems.AddRange(r.ReportItems);
                        }
                    }
                }
                return reportItems;
            }
        }
        #endregion

        #region IValidateable Members

        /// <summary>
        /// Validates the static and dynamic columns of this column grouping.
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
            // Static columns together with dynamic report items is an error.
            if (StaticColumns.Count > 0)
            {
                if (DynamicColumns != null && DynamicColumns.ReportItems.Count > 0)
                {
                    string str = AssemblyResources.Resources.bprb;
                    vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
                }
            }
            // Also validate the dynamic columns
            if (DynamicColumns != null)
            {
                // An unused dynamic part, one with no items and no group name, is skipped rather
                // than reported as missing a grouping.
                if (DynamicColumns.ReportItems.Count > 0 || (DynamicColumns.Grouping != null && DynamicColumns.Grouping.Name.Length > 0))
                    vtl.AddRange(DynamicColumns.Validate(context));
            }

            return vtl.ToArray();
        }
        #endregion

        private Length _height;
        private DynamicColumnsRows _dynamicColumns;
        private bool _fixedHeader;
        private StaticRowColumnCollection _staticColumns = new StaticRowColumnCollection();
    }
}
