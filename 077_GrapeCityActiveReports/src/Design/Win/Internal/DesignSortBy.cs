/*
 * Wraps one report-model sort entry for editing in the designer, holding its sort expression and
 * direction locally and copying them into the model when a change commits. Setting either property
 * marks a pending change. That change commits at once outside a BeginUpdate/EndUpdate batch, or at
 * the outermost EndUpdate inside one. A commit writes the model entry first and then passes this
 * wrapper to the owning collection's SetValue under the name "SortBy".
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using Expressions = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignSortBy : IWrappedComponent
    {
        private PageReportModel.SortBy wrappedInstance;
        private readonly object ownerInstance;
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo sortExpression;
        private PageReportModel.SortByDirection direction;
        /// <summary>
        /// Holds the BeginUpdate nesting depth; zero means each change commits immediately.
        /// </summary>
        private int transactionLevel = 0;
        private bool pendingChanges = false;

        private DesignSortBy()
        {
        }

        public DesignSortBy(DesignSortByCollection ownerInstance, PageReportModel.SortBy sortby)
            : this()
        {
            this.ownerInstance = ownerInstance;
            SynchronizeWithSortBy(sortby);
        }

        /// <summary>
        /// Unwraps to the model sort entry, which the collection stores in its wrapped list.
        /// </summary>
        public static explicit operator PageReportModel.SortBy(DesignSortBy designSortBy)
        {
            return designSortBy.wrappedInstance;
        }

        #region Implementation of IWrappedComponent
        object IWrappedComponent.WrappedInstance
        {
            get { return wrappedInstance; }
        }

        string IWrappedComponent.Name
        {
            get { return "SortBy"; }
        }

        public object Owner
        {
            get { return ownerInstance; }
        }

        public object GetValue(string name)
        {
            // Reads a property by name through reflection; a name with no public property makes
            // GetProperty return null and the call throw.
            return typeof(DesignSortBy).GetProperty(name).GetValue(this, null);
        }

        public void SetValue(string name, object val)
        {
            // Goes through the property setter, so it marks a change and may commit.
            typeof(DesignSortBy).GetProperty(name).SetValue(this, val, null);
        }

        public void BeginUpdate()
        {
            transactionLevel++;
        }

        public void EndUpdate()
        {
            transactionLevel--;
            // Extra EndUpdate calls are clamped at zero; reaching zero commits only if a change is
            // pending.
            if (transactionLevel < 0)
                transactionLevel = 0;
            if (transactionLevel == 0)
            {
                Commit();
            }
        }
        #endregion
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SortExpression
        {
            get { return sortExpression; }
            set
            {
                sortExpression = value; UpdateProperty();
            }
        }

        public PageReportModel.SortByDirection Direction
        {
            get { return direction; }
            set
            {
                direction = value; UpdateProperty();
            }
        }

        private bool AutoCommitChanges
        {
            get
            {
                return transactionLevel == 0;
            }
        }

        private void Commit()
        {
            // A batch with no changes sends nothing to the owner.
            if (!pendingChanges)
            {
                return;
            }
            // The model entry is updated before the owning collection is told, so the collection
            // sees the new values.
            SynchronizeValues();
            (ownerInstance as IWrappedComponent).SetValue(((IWrappedComponent)this).Name, this);
        }

        private void UpdateProperty()
        {

            // Outside a batch the change is committed at once; inside a batch it is written to the
            // SortBy at the end of the batch.
            pendingChanges = true;
            if (!AutoCommitChanges)
            {
                return;
            }
            Commit();
        }

        private void SynchronizeWithSortBy(PageReportModel.SortBy value)
        {
            wrappedInstance = value;
            // Loads the model's values into the fields directly, so nothing is
            // committed.
            sortExpression = wrappedInstance.SortExpression;
            direction = wrappedInstance.Direction;
        }

        private void SynchronizeValues()
        {
            wrappedInstance.SortExpression = SortExpression;
            wrappedInstance.Direction = Direction;
            // Cleared so a later commit without new edits returns early.
            pendingChanges = false;
        }
    }
}
