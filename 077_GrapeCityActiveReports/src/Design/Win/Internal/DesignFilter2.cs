/*
 * Wraps one report-model filter for editing in the designer, keeping its expression and operator
 * in local fields and writing them back to the model when a change is committed. A change to
 * either property marks a pending change; outside a BeginUpdate/EndUpdate batch it is committed at
 * once, and inside a batch it waits until the outermost EndUpdate. Committing copies the fields
 * into the model filter and then reports this wrapper to the owning collection through its
 * SetValue under the name "Filter". Filter values are not copied, because FilterValues is the
 * model's own collection; its add and remove events only mark a change.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using Expressions = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignFilter2 : IWrappedComponent, IDisposable
    {
        /// <summary>
        /// These are local copies edited by the designer; the model filter sees them only on
        /// commit.
        /// </summary>
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo filterExpression;
        private PageReportModel.FilterOperator filterOperator;
        private PageReportModel.Filter wrappedInstance;
        private readonly DesignFilterCollection ownerInstance;
        /// <summary>
        /// Holds the nesting depth of BeginUpdate calls; zero means each change commits
        /// immediately.
        /// </summary>
        private int transactionLevel = 0;
        private bool pendingChanges = false;
        private bool isDisposed;

        private DesignFilter2()
        {
        }

        public DesignFilter2(DesignFilterCollection ownerInstance, PageReportModel.Filter filter)
            : this()
        {
            this.ownerInstance = ownerInstance;
            // Loads the values before hooking events.
            SynchronizeWithFilter(filter);
            ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.FilterValues).ItemAdded += FilterValuesItemsChangedHandler;
            ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.FilterValues).ItemRemoved += FilterValuesItemsChangedHandler;
        }

        /// <summary>
        /// Unwraps to the model filter; the collection uses this to put the model objects into its
        /// wrapped list.
        /// </summary>
        public static explicit operator PageReportModel.Filter(DesignFilter2 fromDesignFilter)
        {
            return fromDesignFilter.wrappedInstance;
        }

        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FilterExpression
        {
            get { return filterExpression; }
            set
            {
                filterExpression = value; UpdateProperty();
            }
        }

        public PageReportModel.FilterOperator Operator
        {
            get { return filterOperator; }
            set
            {
                filterOperator = value; UpdateProperty();
            }
        }

        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection FilterValues
        {
            get { return (GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.FilterValues; }
        }

        #region Implementation of IWrappedComponent
        object IWrappedComponent.WrappedInstance
        {
            get { return wrappedInstance; }
        }

        string IWrappedComponent.Name
        {
            get { return "Filter"; }
        }

        public object Owner
        {
            get { return ownerInstance; }
        }

        /// <summary>
        /// Reads a property of this wrapper by name through reflection; a name with no matching
        /// public property makes GetProperty return null and the call throw.
        /// </summary>
        public object GetValue(string name)
        {
            return typeof(DesignFilter2).GetProperty(name).GetValue(this, null);
        }

        public void SetValue(string name, object val)
        {
            // Setting by name goes through the property setter, so it marks a change and may
            // commit exactly as a direct assignment would.
            typeof(DesignFilter2).GetProperty(name).SetValue(this, val, null);
        }

        public void BeginUpdate()
        {
            transactionLevel++;
        }

        public void EndUpdate()
        {
            transactionLevel--;
            // Extra EndUpdate calls are clamped at zero, and each one that leaves the level at
            // zero calls Commit, which does nothing unless a change is pending.
            if (transactionLevel < 0)
                transactionLevel = 0;
            if (transactionLevel == 0)
            {
                Commit();
            }
        }
        #endregion

        private bool AutoCommitChanges
        {
            get
            {
                return transactionLevel == 0;
            }
        }

        private void Commit()
        {
            // Every property change sets this flag, so a batch with no changes commits nothing.
            if (!pendingChanges)
            {
                return;
            }
            SynchronizeValues();
            ((IWrappedComponent)ownerInstance).SetValue(((IWrappedComponent)this).Name, this);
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
        private void FilterValuesItemsChangedHandler(object sender,
                                                      GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollectionEventArgs e)
        {
            UpdateProperty();
        }

        private void SynchronizeWithFilter(PageReportModel.Filter value)
        {
            wrappedInstance = value;
            // The fields are loaded directly, so nothing is committed to the owner here.
            filterExpression = wrappedInstance.FilterExpression;
            filterOperator = wrappedInstance.Operator;
        }

        private void SynchronizeValues()
        {
            wrappedInstance.FilterExpression = FilterExpression;
            wrappedInstance.Operator = Operator;
            // Clearing the flag here lets a following commit with no new edits return early.
            pendingChanges = false;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            // A second Dispose returns here without touching the events again.
            if (isDisposed)
            {
                return;
            }

            if (wrappedInstance != null)
            {
                ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.FilterValues).ItemAdded -=
                    FilterValuesItemsChangedHandler;
                ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.FilterValues).ItemRemoved -=
                    FilterValuesItemsChangedHandler;
            }

            isDisposed = true;
        }

        #endregion
    }
}
