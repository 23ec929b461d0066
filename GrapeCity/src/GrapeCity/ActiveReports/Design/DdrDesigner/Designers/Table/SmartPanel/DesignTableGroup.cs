namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.PageReportModel;

    /// <summary>
	/// Represents a table group, that can be shown on the table group panel.
	/// </summary>
    internal class DesignTableGroup
    {
        #region Fields
        private readonly DesignTableGroupCollection _owner;
        private readonly TableGroup _realTableGroup;

        /// <summary>
        /// Defines the unique member name, that should be used for displaying the object in grid view or combobox view.
        /// </summary>
        public const string DisplayMemberPropertyName = @"Name";
        private GroupingWrapper _grouping;
        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of the <see cref="DesignTableGroup"/> class.
        /// </summary>
        /// <param name="group">The related table group.</param>
        /// <param name="owner">The related collection of the groups.</param>
        public DesignTableGroup(
TableGroup group, 
DesignTableGroupCollection owner)
        {
            _realTableGroup = group;
            _owner = owner;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the wrapper on first access from the real group's Grouping and its parent, which
        /// is cast to Table. A parent of any other type makes this cast throw.
        /// </summary>
        public GroupingWrapper Grouping
        {
            get 
            {
                if (_grouping == null)
                {
                    _grouping = new GroupingWrapper();
                    _grouping.Initialize(_realTableGroup.Grouping, (Table)_realTableGroup.Parent);
                }
                return _grouping; 
            }
        }

        /// <summary>
        /// Determines whether the group has at least one non-empty group expression.
        /// </summary>
        public bool HasNotEmptyGroupExpression
        {
            get
            {
                // Reads through the property, so the wrapper is built on demand and reflects the
                // real grouping.
                if (Grouping == null || Grouping.GroupExpressions == null)
                    return false;

                return System.Linq.Enumerable.Any(System.Linq.Enumerable.Cast<ExpressionInfoWrapper>(Grouping.GroupExpressions), expression => (!string.IsNullOrEmpty(expression.Expression)));
            }
        }

        /// <summary>
        /// Gets the Sorting.
        /// </summary>
        public SortByCollection Sorting
        {
            get { return _realTableGroup.Sorting; }
        }

        public Visibility Visibility
        {
            get { return _realTableGroup.Visibility; }
        }

        /// <summary>
        /// Gets the name of the table group.
        /// </summary>
        /// <value>This value is set by the TableGroupsPropertyDialog or the TableSmartPanelTableGroups.</value>
        public string Name
        {
            set
            {
                // Assigning the same name again is ignored, so no change notification is raised.
                if (Grouping.Name == value)
                    return;
                else
                    Grouping.Name = value;

                RaiseItemChanged();
            }
            get { return Grouping.Name; }
        }

        /// <summary>
        /// Gets the header.
        ///</summary>
        public Header Header
        {
            get { return _realTableGroup.Header; }
        }

        /// <summary>
        /// Gets the footer.
        ///</summary>
        public Footer Footer
        {
            get { return _realTableGroup.Footer; }
        }

        /// <summary>
        /// Gets or sets the PreventOrphanedFooter property.
        ///</summary>
        public bool PreventOrphanedFooter
        {
            // Unlike Name and KeepTogether, the PreventOrphaned setters raise no ItemChanged, so
            // bound lists are not refreshed by them.
            get { return _realTableGroup.PreventOrphanedFooter; }
            set { _realTableGroup.PreventOrphanedFooter = value;}
        }

        /// <summary>
        /// Gets or sets the PreventOrphanedHeader property.
        ///</summary>
        public bool PreventOrphanedHeader
        {
            get { return _realTableGroup.PreventOrphanedHeader; }
            set { _realTableGroup.PreventOrphanedHeader = value; }
        }

        /// <summary>
        /// Gets or sets the KeepTogether property.
        ///</summary>
        public bool KeepTogether
        {
            get { return _realTableGroup.KeepTogether; }
            // Setting through the property descriptor, rather than assigning directly, goes
            // through the component model, so change notifications can fire. Owner listeners are
            // then told the item changed.
            set
            {
                var handler = System.ComponentModel.TypeDescriptor.GetProperties(typeof(TableGroup))[@"KeepTogether"];
                handler?.SetValue(_realTableGroup, value);

                RaiseItemChanged();
            }
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Raise the ItemChanged event.
        /// </summary>
        private void RaiseItemChanged()
        {
            // A group with no owning collection is changed silently.
            if (_owner == null) return;

            // notify the owner about the change
            _owner.NotifyListItemChanged(this);
        }
        #endregion 

        /// <summary>
        /// Explicitly converts the object to the RealTableGroup.
        /// </summary>
        /// <param name="designTableGroup">The object to convert.</param>
        /// <returns>The converted object.</returns>
        public static explicit operator TableGroup(
DesignTableGroup designTableGroup)
        {
            // Unwraps to the model group. A null argument throws NullReferenceException.
            return designTableGroup._realTableGroup;
        }
    }
}
