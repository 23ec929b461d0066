using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignGrouping : ICompositeProperty, IDisposable
    {
        private GrapeCity.ActiveReports.PageReportModel.Grouping wrappedInstance;
        /// <summary>
        /// Name of the owner property that holds this grouping; it serves as the composite name and
        /// as the key for the descriptor lookup.
        /// </summary>
        private readonly string wrappedPropertyName;
        private readonly object ownerInstance;

        private ExpressionInfo label;
        private bool pageBreakAtStart;
        private bool pageBreakAtEnd;
        private Custom custom;
        private DesignFilterCollection filters;
        
        private string name;
        private ExpressionInfo parent;
        private string dataElementName;
        private string dataCollectionName;
        private DataElementOutput dataElementOutput;

        /// <summary>
        /// Set only when the owner is a sited IComponent; otherwise it stays null and no change
        /// notification is raised.
        /// </summary>
        private readonly IComponentChangeService componentChangeService;
        /// <summary>
        /// Looked up only when the owner is not an ICompositeProperty, and it can stay null if the
        /// owner type has no property with the wrapped name.
        /// </summary>
        private readonly PropertyDescriptor propertyDescriptor;

        private const string FiltersPropertyName = "Filters";
        
        private int transactionLevel;
        private bool pendingChanges;
        /// <summary>
        /// True while SynchronizeWithGrouping loads values through the public setters, so those
        /// setters neither mark changes as pending nor commit.
        /// </summary>
        private bool inSelfUpdate;
        private bool isDisposed;

        private DesignGrouping()
        {
            transactionLevel = 0;
            pendingChanges = false;
            inSelfUpdate = false;
        }

        public DesignGrouping(object ownerInstance, string name, GrapeCity.ActiveReports.PageReportModel.Grouping wrappedInstance) : this()
        {
            if (ownerInstance == null) 
            { 
                throw new ArgumentNullException("ownerInstance"); 
            }

            if (wrappedInstance == null) 
            { 
                throw new ArgumentNullException("wrappedInstance"); 
            }

            this.ownerInstance = ownerInstance;
            wrappedPropertyName = name;

            // Loading happens before the descriptor and change service are resolved; the
            // inSelfUpdate guard keeps this load from reaching Commit, which uses them.
            SynchronizeWithGrouping(wrappedInstance);

            if (!(ownerInstance is ICompositeProperty))
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(ownerInstance.GetType());
                if (properties != null && properties.Count > 0)
                {
                    this.propertyDescriptor = properties[wrappedPropertyName];
                }
            }

            if (ownerInstance is IComponent && (ownerInstance as IComponent).Site != null)
            {
                componentChangeService = (ownerInstance as IComponent).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
        }

        object ICompositeProperty.WrappedInstance => wrappedInstance;

        string ICompositeProperty.Name => wrappedPropertyName;

        object ICompositeProperty.Owner => ownerInstance;

        object ICompositeProperty.GetValue(string propertyName)
        {
            return typeof(DesignGrouping).GetProperty(propertyName).GetValue(this, null);
        }

        void ICompositeProperty.SetValue(string propertyName, object value)
        {
            // Filters has no setter, so a change report from the filter collection, which passes
            // this property name, marks the grouping as changed instead of going through
            // reflection.
            if (propertyName == FiltersPropertyName)
            {
                UpdateProperty();
                return;
            }
            
            typeof(DesignGrouping).GetProperty(propertyName).SetValue(this, value, null);
        }

        void ICompositeProperty.BeginUpdate()
        {
            transactionLevel += 1;
        }

        void ICompositeProperty.EndUpdate()
        {
            // Unbalanced EndUpdate calls are clamped at zero and commit again if anything is
            // pending.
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

        public ExpressionInfo Label
        {
            get => label;
            set
            {
                label = value;
                UpdateProperty();
            }
        }

        /// <summary>
        /// Exposes the wrapped grouping's own collection, so edits land in the model directly and
        /// its item events trigger a commit.
        /// </summary>
        public ExpressionInfoCollection GroupExpressions => wrappedInstance.GroupExpressions;

        public bool PageBreakAtStart
        {
            get => pageBreakAtStart;
            set
            {
                pageBreakAtStart = value;
                UpdateProperty();
            }
        }

        public bool PageBreakAtEnd
        {
            get => pageBreakAtEnd;
            set
            {
                pageBreakAtEnd = value;
                UpdateProperty();
            }
        }

        public Custom Custom
        {
            get => custom;
            set
            {
                custom = value;
                UpdateProperty();
            }
        }

        public DesignFilterCollection Filters => filters;

        public string Name
        {
            get => name;
            set
            {
                // Null is stored as an empty string, here and in the two data name setters below.
                if (value == null)
                {
                    value = "";
                }

                name = value;
                UpdateProperty();
            }
        }

        public ExpressionInfo Parent
        {
            get => parent;
            set
            {
                parent = value;
                UpdateProperty();
            }
        }

        public string DataElementName
        {
            get => dataElementName;
            set
            {
                if (value == null)
                {
                    value = "";
                }

                dataElementName = value;
                UpdateProperty();
            }
        }

        public string DataCollectionName
        {
            get => dataCollectionName;
            set
            {
                if (value == null)
                {
                    value = "";
                }

                dataCollectionName = value;
                UpdateProperty();
            }
        }

        public DataElementOutput DataElementOutput
        {
            get => dataElementOutput;
            set
            {
                dataElementOutput = value;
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
            UpdateWrappedGrouping();
            // The owner gets a change notification carrying the descriptor with null old and new
            // values. This happens only when the descriptor's component type is not a ReportItem
            // subclass and a change service exists.
            if (ownerInstance is GrapeCity.ActiveReports.PageReportModel.ReportItem)
            {
                if (!propertyDescriptor.ComponentType.IsSubclassOf(typeof(GrapeCity.ActiveReports.PageReportModel.ReportItem)))
                {
                    if (componentChangeService != null)
                    {
                        componentChangeService.OnComponentChanged(ownerInstance, propertyDescriptor, null, null);
                    }
                }
            }
            else if (ownerInstance is ICompositeProperty wrapper)
            {
                // CompositeProperty owners get the three-argument SetValue overload; any other
                // composite owner gets the interface call.
                if (wrapper is CompositeProperty)
                {
                    (wrapper as CompositeProperty).SetValue((this as ICompositeProperty).Name, this, true);
                    return;
                }

                wrapper.SetValue((this as ICompositeProperty).Name, this);
                return;
            }
            else
            {
                // Owners that are neither report items nor composites are updated by assigning
                // this wrapper back through the descriptor.
                propertyDescriptor.SetValue(ownerInstance, this);
            }
        }

        private void UpdateProperty()
        {
            // Skipped while loading from the model, so reading values back never counts as a
            // change.
            if (inSelfUpdate)
            {
                return;
            }

            pendingChanges = true;

            if (!AutoCommitChanges)
            {
                return;
            }

            Commit();
        }

        private void UpdateWrappedGrouping()
        {
            wrappedInstance.Custom = Custom;
            wrappedInstance.Label = Label;
            // The break location is written from PageBreakAtStart and PageBreakAtEnd; with neither
            // set, a Between break is kept.
            var breakLocation = PageBreakAtStart || PageBreakAtEnd ? BreakLocation.None : wrappedInstance.PageBreak.BreakLocation & ~BreakLocation.StartAndEnd;
            // Example: with the wrapped location Between, PageBreakAtStart true and PageBreakAtEnd
            // false, the base becomes None and Start is added, so the result is Start and Between
            // is dropped. With both false, Between stays and any Start or End bits are cleared.
            if (PageBreakAtStart)
                breakLocation |= BreakLocation.Start;
            if (PageBreakAtEnd)
                breakLocation |= BreakLocation.End;
            wrappedInstance.PageBreak.BreakLocation = breakLocation;
            wrappedInstance.Name = Name;
            wrappedInstance.Parent = Parent;
            wrappedInstance.DataCollectionName = DataCollectionName;
            wrappedInstance.DataElementName = DataElementName;
            wrappedInstance.DataElementOutput = DataElementOutput;

            if (Filters != null)
            {
                // The model list is rebuilt in collection order from each wrapper's live model
                // filter, so removals and reordering in the design collection carry over.
                wrappedInstance.Filters.Clear();
                foreach (DesignFilter2 filter in Filters)
                {
                    wrappedInstance.Filters.Add((GrapeCity.ActiveReports.PageReportModel.Filter)filter);
                }
            }
        }

        private void SynchronizeWithGrouping(GrapeCity.ActiveReports.PageReportModel.Grouping newGrouping)
        {
            inSelfUpdate = true;
            try
            {
                // Handlers move from the previous grouping to the new one, so only one model
                // raises change events into this wrapper.
                if (wrappedInstance != null)
                {
                    wrappedInstance.GroupExpressions.ItemAdded -= GroupExpressionsItemsChangedHandler;
                    wrappedInstance.GroupExpressions.ItemRemoved -= GroupExpressionsItemsChangedHandler;
                }

                wrappedInstance = newGrouping;

                if (wrappedInstance != null)
                {
                    wrappedInstance.GroupExpressions.ItemAdded += GroupExpressionsItemsChangedHandler;
                    wrappedInstance.GroupExpressions.ItemRemoved += GroupExpressionsItemsChangedHandler;
                }

                // Values go through the public setters, so null strings become empty strings,
                // while inSelfUpdate keeps the setters from committing.
                Custom = wrappedInstance.Custom;
                Label = wrappedInstance.Label;
                // Start and End are read as separate flags; a location holding both sets both
                // properties.
                PageBreakAtStart = (wrappedInstance.PageBreak.BreakLocation.HasFlag(BreakLocation.Start));
                PageBreakAtEnd = (wrappedInstance.PageBreak.BreakLocation.HasFlag(BreakLocation.End));
                Name = wrappedInstance.Name;
                Parent = wrappedInstance.Parent;
                
                DataCollectionName = wrappedInstance.DataCollectionName;
                DataElementName = wrappedInstance.DataElementName;
                DataElementOutput = wrappedInstance.DataElementOutput;


                // The filter collection is created with this grouping as its owner and the name
                // Filters, which routes its change reports to the Filters branch in SetValue.
                filters = new DesignFilterCollection(wrappedInstance.Filters, FiltersPropertyName, this);

                // Anything pending before the reload is dropped, since the wrapper now matches the
                // model.
                pendingChanges = false;
            }
            finally
            {
                inSelfUpdate = false;
            }
        }

        public static explicit operator GrapeCity.ActiveReports.PageReportModel.Grouping (DesignGrouping designGrouping)
        {
            return designGrouping.wrappedInstance;
        }

        private void GroupExpressionsItemsChangedHandler(object sender, ExpressionInfoCollectionEventArgs e)
        {
            UpdateProperty();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            if (wrappedInstance != null)
            {
                wrappedInstance.GroupExpressions.ItemAdded -= GroupExpressionsItemsChangedHandler;
                wrappedInstance.GroupExpressions.ItemRemoved -= GroupExpressionsItemsChangedHandler;
            }

            // The filter collection is disposed together with the grouping.
            if (filters != null)
            {
                ((IDisposable)filters).Dispose();
            }
            
            isDisposed = true;
        }
    }
}
