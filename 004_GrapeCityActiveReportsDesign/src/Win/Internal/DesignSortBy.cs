/*
 * Wraps one report-model sort entry so its sort expression and direction can be edited on local
 * copies and written back on commit. Setters mark changes as pending and commit at once unless a
 * BeginUpdate is open, in which case the last EndUpdate commits. A commit writes both values into
 * the wrapped sort entry and then passes this wrapper to the owner's ICompositeProperty.SetValue
 * under the name "SortBy".
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignSortBy : ICompositeProperty
    {
        private GrapeCity.ActiveReports.PageReportModel.SortBy wrappedInstance;
        private readonly object ownerInstance;

        private ExpressionInfo sortExpression;
        private SortByDirection direction;

        /// <summary>
        /// Nesting depth of BeginUpdate; zero means every change commits immediately.
        /// </summary>
        private int transactionLevel;
        private bool pendingChanges;

        private DesignSortBy()
        {
            transactionLevel = 0;
            pendingChanges = false;
        }

        public DesignSortBy(DesignSortByCollection ownerInstance, GrapeCity.ActiveReports.PageReportModel.SortBy wrappedInstance) : this()
        {
            this.ownerInstance = ownerInstance;

            // Loads the fields directly, so loading never calls the owner.
            SynchronizeWithSortBy(wrappedInstance);
        }

        /// <summary>
        /// Returns the live model object, not the edited fields; those reach it only on commit.
        /// </summary>
        public static explicit operator GrapeCity.ActiveReports.PageReportModel.SortBy (DesignSortBy designSortBy)
        {
            return designSortBy.wrappedInstance;
        }

        object ICompositeProperty.WrappedInstance => wrappedInstance;

        string ICompositeProperty.Name => "SortBy";

        public object Owner => ownerInstance;

        /// <summary>
        /// Looks the public property up by name through reflection; an unknown name makes
        /// GetProperty return null, and the call then throws.
        /// </summary>
        public object GetValue(string propertyName)
        {
            return typeof(DesignSortBy).GetProperty(propertyName).GetValue(this, null);
        }

        public void SetValue(string propertyName, object value)
        {
            typeof(DesignSortBy).GetProperty(propertyName).SetValue(this, value, null);
        }

        public void BeginUpdate()
        {
            transactionLevel += 1;
        }

        public void EndUpdate()
        {
            // Clamped at zero, so surplus EndUpdate calls keep attempting commits. Example: after
            // one BeginUpdate, setting SortExpression and Direction only marks them as pending;
            // EndUpdate then commits both in a single owner call.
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

        public ExpressionInfo SortExpression
        {
            get => sortExpression;
            set
            {
                sortExpression = value;
                UpdateProperty();
            }
        }

        public SortByDirection Direction
        {
            get => direction;
            set
            {
                direction = value;
                UpdateProperty();
            }
        }

        private bool AutoCommitChanges => transactionLevel == 0;

        private void Commit()
        {
            if (!pendingChanges)
            {
                return;
            }

            // The model is written first, so the owner is handed a sort entry that already holds
            // the new values.
            SynchronizeValues();
            (ownerInstance as ICompositeProperty).SetValue((this as ICompositeProperty).Name, this);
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
        
        private void SynchronizeWithSortBy(GrapeCity.ActiveReports.PageReportModel.SortBy newSortBy)
        {
            wrappedInstance = newSortBy;

            sortExpression = wrappedInstance.SortExpression;
            direction = wrappedInstance.Direction;
        }

        private void SynchronizeValues()
        {
            wrappedInstance.SortExpression = SortExpression;
            wrappedInstance.Direction = Direction;

            pendingChanges = false;
        }
    }
}
