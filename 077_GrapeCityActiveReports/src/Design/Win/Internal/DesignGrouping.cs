/*
 * Wraps a report-model grouping for editing in the designer, holding its label, page break flags,
 * custom data, name, parent and data output settings in local fields and copying them back to the
 * model when a change is committed. Group expressions are read straight from the model's own
 * collection, whose add and remove events mark a change. Filters are held in a
 * DesignFilterCollection that reports to this object under the name "Filters". Changes commit at
 * once unless a BeginUpdate/EndUpdate batch is open, in which case they wait for the outermost
 * EndUpdate. After writing the model, Commit notifies whichever kind of owner holds the grouping:
 * a component change service, a wrapping owner, or the owner's property descriptor.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using Expressions = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignGrouping : IWrappedComponent, IDisposable
    {
        private PageReportModel.Grouping wrappedInstance;
        private readonly string wrappedPropertyName;
        private readonly object ownerInstance;
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo label;
        private bool pageBreakAtStart;
        private bool pageBreakAtEnd;
        private PageReportModel.Custom custom;
        /// <summary>
        /// Wraps the model grouping's own filter list and is rebuilt whenever the grouping is
        /// synchronized.
        /// </summary>
        private DesignFilterCollection filters;
        private string name;
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo parent;
        private string dataElementName;
        private string dataCollectionName;
        private PageReportModel.DataElementOutput dataElementOutput;

        /// <summary>
        /// Found through the owner's site only when the owner is a sited component; otherwise it
        /// stays null.
        /// </summary>
        private readonly IComponentChangeService componentChangeService;
        /// <summary>
        /// Looked up by wrappedPropertyName on the owner's type, and only when the owner is not
        /// itself an IWrappedComponent.
        /// </summary>
        private readonly PropertyDescriptor propertyDescriptor;
        private const string FiltersPropertyName = "Filters";
        private int transactionLevel = 0;
        private bool pendingChanges = false;
        /// <summary>
        /// True while SynchronizeWithGrouping loads the fields through the property setters, so
        /// those assignments neither mark a change nor commit.
        /// </summary>
        private bool inSelfUpdate = false;
        private bool isDisposed;

        private DesignGrouping()
        {
        }

        /// <summary>
        /// Constructor to wrap a Grouping object.
        /// </summary>
        /// <param name="ownerInstance">The "owner" instance of this Group.</param>
        /// <param name="propertyName">The "owner property" that holds the Grouping.</param>
        /// <param name="grouping">The Grouping object this object wraps.</param>
        public DesignGrouping(object ownerInstance, string propertyName, PageReportModel.Grouping grouping)
            : this()
        {
            if (ownerInstance == null) throw new ArgumentNullException("ownerInstance");
            if (grouping == null) throw new ArgumentNullException("wrappedInstance");
            this.ownerInstance = ownerInstance;
            wrappedPropertyName = propertyName;
            // The grouping is loaded before the owner lookups below; those lookups only decide how
            // later commits are reported.
            SynchronizeWithGrouping(grouping);
            if (!(ownerInstance is IWrappedComponent))
            {
                // Only owners that do not wrap take the descriptor path, because their commits set
                // the property through it.
                var properties = TypeDescriptor.GetProperties(ownerInstance.GetType());
                if (properties != null && properties.Count > 0)
                {
                    propertyDescriptor = properties[wrappedPropertyName];
                }
            }
            if ((ownerInstance is IComponent) && ((IComponent)ownerInstance).Site != null)
            {
                componentChangeService = (((IComponent)ownerInstance).Site.GetService(typeof(IComponentChangeService))) as IComponentChangeService;
            }
        }

        /// <summary>
        /// Get the value of a property of this object.
        /// </summary>
        object IWrappedComponent.GetValue(string name)
        {
            return typeof(DesignGrouping).GetProperty(name).GetValue(this, null);
        }

        object IWrappedComponent.WrappedInstance
        {
            get { return wrappedInstance; }
        }

        string IWrappedComponent.Name
        {
            get { return wrappedPropertyName; }
        }

        object IWrappedComponent.Owner
        {
            get { return ownerInstance; }
        }

        /// <summary>
        /// Set the value of a property of this object.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="val">Value of the property.</param>
        void IWrappedComponent.SetValue(string name, object val)
        {
            // The filter collection reports its changes under "Filters"; because Filters has no
            // setter, the change is only marked and committed rather than assigned by reflection.
            if (name == FiltersPropertyName)
            {
                UpdateProperty();
            }
            else
            {
                // Any other name is set through the public setter of the same name, so it marks a
                // change and commits as a direct assignment would.
                typeof(DesignGrouping).GetProperty(name).SetValue(this, val, null);
            }
        }

        void IWrappedComponent.BeginUpdate()
        {
            transactionLevel++;
        }

        void IWrappedComponent.EndUpdate()
        {
            transactionLevel--;
            // An unbalanced EndUpdate is clamped at zero, and reaching zero commits any pending
            // change.
            if (transactionLevel < 0)
                transactionLevel = 0;
            if (transactionLevel == 0)
            {
                Commit();
            }
        }

        /// <summary>
        /// Get or Set the label of the group.
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Label
        {
            get { return label; }
            set { label = value; UpdateProperty(); }
        }

        /// <summary>
        /// Get the group expressions.
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection GroupExpressions
        {
            // This is the model's own collection, not a copy, so edits reach the model at once and
            // its add and remove events mark a change.
            get { return (GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions; }
        }

        /// <summary>
        /// Get or Set PageBreakAtStart flag.
        /// </summary>
        public bool PageBreakAtStart
        {
            get { return pageBreakAtStart; }
            set { pageBreakAtStart = value; UpdateProperty(); }
        }

        /// <summary>
        /// Get or Set PageBreakAtEnd flag.
        /// </summary>
        public bool PageBreakAtEnd
        {
            get { return pageBreakAtEnd; }
            set { pageBreakAtEnd = value; UpdateProperty(); }
        }

        /// <summary>
        /// Get or Set the custom information of the group.
        /// </summary>
        public PageReportModel.Custom Custom
        {
            get { return custom; }
            set { custom = value; UpdateProperty(); }
        }

        /// <summary>
        /// Get the filters.
        /// </summary>
        public DesignFilterCollection Filters
        {
            get
            {
                return filters;
            }
        }

        /// <summary>
        /// Get or Set the group name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Null is stored as an empty string, so the model receives an empty name rather
                // than null.
                if (value == null)
                    value = string.Empty;
                name = value;
                UpdateProperty();
            }
        }

        /// <summary>
        /// Get or Set the parent group name.
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Parent
        {
            get { return parent; }
            set { parent = value; UpdateProperty(); }
        }

        /// <summary>
        /// Get or Set the data element name.
        /// </summary>
        public string DataElementName
        {
            get { return dataElementName; }
            set
            {
                // Follows the same null-to-empty rule as Name.
                if (value == null)
                    value = string.Empty;
                dataElementName = value;
                UpdateProperty();
            }
        }

        /// <summary>
        ///  Get or Set the data collection name.
        /// </summary>
        public string DataCollectionName
        {
            get { return dataCollectionName; }
            set
            {
                // Follows the same null-to-empty rule as Name.
                if (value == null)
                    value = string.Empty;
                dataCollectionName = value;
                UpdateProperty();
            }
        }

        /// <summary>
        ///  Get or Set the data element output.
        /// </summary>
        public PageReportModel.DataElementOutput DataElementOutput
        {
            get { return dataElementOutput; }
            set { dataElementOutput = value; UpdateProperty(); }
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
            // A batch that changed nothing sends nothing to the owner.
            if (!pendingChanges)
            {
                return;
            }
            // The model grouping is written first, so every notification below sees the new
            // values.
            UpdateWrappedGrouping();
            // For a report item owner, the change service is told about the property only when the
            // descriptor's component type is not a ReportItem subclass and a change service was
            // found.
            if (ownerInstance is PageReportModel.ReportItem)
            {
                if (
                   !propertyDescriptor.ComponentType.IsSubclassOf(typeof(PageReportModel.ReportItem))
                   && componentChangeService != null)
                {
                    componentChangeService.OnComponentChanged(ownerInstance,
                                                               propertyDescriptor, null, null);
                }
            }
            else if (ownerInstance is IWrappedComponent)
            {
                var designState = ownerInstance as IWrappedComponent;
                // Owners deriving from CompositePropertyBase take the three-argument SetValue with
                // true; other wrapping owners get the plain interface SetValue with this object's
                // property name.
                if (ownerInstance is CompositePropertyBase)
                {
                    (ownerInstance as CompositePropertyBase).SetValue(((IWrappedComponent)this).Name, this, true);
                }
                else
                {
                    designState.SetValue(((IWrappedComponent)this).Name, this);
                }
            }
            else
            {
                // Owners that do not wrap get this wrapper assigned to their property through the
                // descriptor.
                propertyDescriptor.SetValue(ownerInstance, this);
            }
        }
        private void UpdateProperty()
        {
            // Changes made while loading from the model are ignored, so synchronizing never writes
            // back.
            if (inSelfUpdate)
                return;
            pendingChanges = true;
            if (!AutoCommitChanges)
                return;
            Commit();
        }

        private void UpdateWrappedGrouping()
        {
            wrappedInstance.Custom = Custom;
            wrappedInstance.Label = Label;
            // The break location is written from PageBreakAtStart and PageBreakAtEnd; with neither
            // set, a Between break is kept.
            var breakLocation = PageBreakAtStart || PageBreakAtEnd ? PageReportModel.BreakLocation.None : wrappedInstance.PageBreak.BreakLocation & ~PageReportModel.BreakLocation.StartAndEnd;
            // For example, PageBreakAtStart true with PageBreakAtEnd false gives Start, and both
            // true gives Start combined with End.
            if (PageBreakAtStart)
                breakLocation |= PageReportModel.BreakLocation.Start;
            if (PageBreakAtEnd)
                breakLocation |= PageReportModel.BreakLocation.End;
            // Assigned into the model's existing PageBreak object rather than replacing it.
            wrappedInstance.PageBreak.BreakLocation = breakLocation;
            wrappedInstance.Name = Name;
            wrappedInstance.Parent = Parent;
            wrappedInstance.DataCollectionName = DataCollectionName;
            wrappedInstance.DataElementName = DataElementName;
            wrappedInstance.DataElementOutput = DataElementOutput;
            if (null != Filters)
            {
                // Rebuilds the model filter list in the design collection's order, using each
                // wrapper's model filter.
                wrappedInstance.Filters.Clear();
                foreach (DesignFilter2 filter in Filters)
                {
                    wrappedInstance.Filters.Add((PageReportModel.Filter)filter);
                }
            }
        }

        private void SynchronizeWithGrouping(PageReportModel.Grouping value)
        {
            inSelfUpdate = true;
            try
            {
                // Unhooks from a previously wrapped grouping, so only the current one raises
                // change events here.
                if (wrappedInstance != null)
                {
                    ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemAdded -= GroupExpressionsItemsChangedHandler;
                    ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemRemoved -= GroupExpressionsItemsChangedHandler;
                }
                wrappedInstance = value;
                if (wrappedInstance != null)
                {
                    ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemAdded += GroupExpressionsItemsChangedHandler;
                    ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemRemoved += GroupExpressionsItemsChangedHandler;
                }

                // Each assignment goes through its setter, so Name, DataElementName and
                // DataCollectionName get the null-to-empty rule here as well.
                Custom = wrappedInstance.Custom;
                Label = wrappedInstance.Label;
                // Each flag is true when its bit is set in the model's break location; a location
                // holding both the Start and End bits sets both flags.
                PageBreakAtStart = (wrappedInstance.PageBreak.BreakLocation & PageReportModel.BreakLocation.Start)
                                   == PageReportModel.BreakLocation.Start;
                PageBreakAtEnd =
                    (wrappedInstance.PageBreak.BreakLocation & PageReportModel.BreakLocation.End) ==
                    PageReportModel.BreakLocation.End;
                Name = wrappedInstance.Name;
                Parent = wrappedInstance.Parent;
                DataCollectionName = wrappedInstance.DataCollectionName;
                DataElementName = wrappedInstance.DataElementName;
                DataElementOutput = wrappedInstance.DataElementOutput;
                // A fresh filter collection is built over the model's filter list with this object
                // as its state owner, so filter edits come back through SetValue("Filters").
                filters = new DesignFilterCollection(wrappedInstance.Filters, FiltersPropertyName, this);
                // Cleared so a freshly loaded grouping starts with nothing to commit.
                pendingChanges = false;
            }
            finally
            {
                inSelfUpdate = false;
            }
        }
        /// <summary>
        /// Allow conversion from a DesignGrouping to a Grouping
        /// </summary>
        /// <param name="designGrouping">The DesignGrouping object to convert.</param>
        public static explicit operator PageReportModel.Grouping(DesignGrouping designGrouping)
        {
            // Unwraps to the model grouping.
            return designGrouping.wrappedInstance;
        }

        private void GroupExpressionsItemsChangedHandler(object sender,
                                                       GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollectionEventArgs e)
        {
            UpdateProperty();
        }

        #region Implementation of IDisposable
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Unhooks from the group expressions and disposes the filter wrappers; a second call
            // returns early.
            if (wrappedInstance != null)
            {
                ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemAdded -= GroupExpressionsItemsChangedHandler;
                ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfoCollection)wrappedInstance.GroupExpressions).ItemRemoved -= GroupExpressionsItemsChangedHandler;
            }

            if (filters != null)
            {
                filters.Dispose();
            }

            isDisposed = true;
        }
        #endregion
    }
}
