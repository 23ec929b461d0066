/*
 * Wraps one report-model filter so the designer can edit its expression and operator on local
 * copies and push them back in a single step. The setters and the FilterValues item events mark
 * changes as pending. With no BeginUpdate open, each change commits at once; otherwise the last
 * EndUpdate commits. A commit writes the copies into the wrapped filter and then reports the whole
 * wrapper to its owning collection under the name "Filter". Dispose detaches the handlers that the
 * constructor subscribed.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignFilter2 : ICompositeProperty, IDisposable
    {
        private ExpressionInfo filterExpression;
        private FilterOperator filterOperator;
        private GrapeCity.ActiveReports.PageReportModel.Filter wrappedInstance;
        private readonly DesignFilterCollection ownerInstance;

        /// <summary>
        /// Depth of nested BeginUpdate calls; commits run only when it is zero.
        /// </summary>
        private int transactionLevel;
        /// <summary>
        /// Set by any change and cleared when values are written to the wrapped filter; a commit
        /// with nothing pending does nothing.
        /// </summary>
        private bool pendingChanges;
        private bool isDisposed;

        private DesignFilter2()
        {
            transactionLevel = 0;
            pendingChanges = false;
        }

        public DesignFilter2(DesignFilterCollection ownerInstance, GrapeCity.ActiveReports.PageReportModel.Filter wrappedInstance) : this()
        {
            this.ownerInstance = ownerInstance;

            // Loads the fields directly, so nothing is committed to the owner.
            SynchronizeWithFilter(wrappedInstance);

            // FilterValues are edited in the wrapped filter itself, so adding or removing items
            // only needs to mark a change and notify the owner.
            this.wrappedInstance.FilterValues.ItemAdded += FilterValuesItemsChangedHandler;
            this.wrappedInstance.FilterValues.ItemRemoved += FilterValuesItemsChangedHandler;
        }

        /// <summary>
        /// Hands back the live model filter, which lets a grouping rebuild its model filter list
        /// from these wrappers.
        /// </summary>
        public static explicit operator GrapeCity.ActiveReports.PageReportModel.Filter (DesignFilter2 fromDesignFilter)
        {
            return fromDesignFilter.wrappedInstance;
        }

        public ExpressionInfo FilterExpression
        {
            get => filterExpression;
            set
            {
                filterExpression = value;
                UpdateProperty();
            }
        }

        public FilterOperator Operator
        {
            get => filterOperator;
            set
            {
                filterOperator = value;
                UpdateProperty();
            }
        }

        public ExpressionInfoCollection FilterValues => wrappedInstance.FilterValues;

        object ICompositeProperty.WrappedInstance => wrappedInstance;

        string ICompositeProperty.Name => "Filter";

        public object Owner => ownerInstance;

        /// <summary>
        /// Resolves the public property by name through reflection; a name with no such property
        /// makes GetProperty return null, and the call then throws.
        /// </summary>
        public object GetValue(string propertyName)
        {
            return typeof(DesignFilter2).GetProperty(propertyName).GetValue(this, null);
        }

        public void SetValue(string propertyName, object value)
        {
            typeof(DesignFilter2).GetProperty(propertyName).SetValue(this, value, null);
        }

        public void BeginUpdate()
        {
            transactionLevel += 1;
        }

        public void EndUpdate()
        {
            // Extra EndUpdate calls are clamped at zero, so each one still attempts a commit.
            // Example: after BeginUpdate twice and setting Operator, the first EndUpdate leaves
            // the level at 1 with no commit; the second reaches 0 and commits.
            transactionLevel -= 1;
            if (transactionLevel < 0)
            {
                transactionLevel = 0;
            }

            if (transactionLevel == 0)
            {
                Commit();
            }
        }

        private bool AutoCommitChanges => transactionLevel == 0;

        private void Commit()
        {
            if (!pendingChanges)
            {
                return;
            }

            // Model values are written before the owner is told, so the owner sees the updated
            // filter.
            SynchronizeValues();
            ((ICompositeProperty)ownerInstance).SetValue((this as ICompositeProperty).Name, this);
        }

        private void UpdateProperty()
        {
            pendingChanges = true;
            if (!AutoCommitChanges)
            {
                return;
            }

            Commit();
        }

        private void FilterValuesItemsChangedHandler(object sender, ExpressionInfoCollectionEventArgs e)
        {
            UpdateProperty();
        }

        private void SynchronizeWithFilter(GrapeCity.ActiveReports.PageReportModel.Filter newFilter)
        {
            wrappedInstance = newFilter;

            filterExpression = wrappedInstance.FilterExpression;
            filterOperator = wrappedInstance.Operator;
        }

        private void SynchronizeValues()
        {
            wrappedInstance.FilterExpression = FilterExpression;
            wrappedInstance.Operator = Operator;

            pendingChanges = false;
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            if (wrappedInstance != null)
            {
                wrappedInstance.FilterValues.ItemAdded -= FilterValuesItemsChangedHandler;
                wrappedInstance.FilterValues.ItemRemoved -= FilterValuesItemsChangedHandler;
            }

            isDisposed = true;
        }
    }
}
