using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Wraps a report model Grouping for the property grid: edits go to local fields first and are
	/// copied to the grouping on Commit, either at once or when the outermost EndUpdate closes a
	/// batch.
	/// </summary>
	internal sealed class DesignGrouping : IPropertyWrapper, IDisposable
	{
		#region --- private fields ---

		ExpressionInfo label;
		bool pageBreakAtStart;
		bool pageBreakAtEnd;
		Custom custom;
		DesignFilterCollection filters;
		string name;
		ExpressionInfo parent;
		string dataElementName;
		string dataCollectionName;
		DataElementOutput dataElementOutput;

		private readonly IComponentChangeService componentChangeService;
		private readonly PropertyDescriptor propertyDescriptor;
		#endregion

		#region --- constructors ---

		DesignGrouping()
		{
			// transactionLevel 0 means every property change commits immediately; BeginUpdate
			// raises it so changes accumulate in pendingChanges.
			transactionLevel = 0;
			pendingChanges = false;
			// While inSelfUpdate is true, UpdateProperty ignores setter calls, so loading values
			// from the grouping does not write them straight back.
			inSelfUpdate = false;
		}

		/// <summary>
		/// Creates and initializes a new instance of <see cref="DesignGrouping"/>.
		/// </summary>
		/// <param name="owner">The object which owns the wrapped grouping.</param>
		/// <param name="propertyName">The name of the wrapped property.</param>
		/// <param name="grouping">The grouping to wrap.</param>
		/// <exception cref="ArgumentNullException">if the owner or the grouping is null.</exception>
		public DesignGrouping(object owner, string propertyName, Grouping grouping)
			: this()
		{
			if (owner == null)
				throw new ArgumentNullException("ownerInstance");
			if (grouping == null)
				throw new ArgumentNullException("wrappedInstance");
			ownerInstance = owner;
			wrappedPropertyName = propertyName;
			// Runs before the descriptor and change service are looked up, which is only sound
			// because inSelfUpdate suppresses any Commit that would need them.
			SynchronizeWithGrouping(grouping);
			// An owner that is itself a wrapper is written back through IPropertyWrapper.SetValue,
			// so no descriptor is needed for it.
			if (!(owner is IPropertyWrapper))
			{
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(owner.GetType());
				if (properties != null && properties.Count != 0)
					propertyDescriptor = properties[wrappedPropertyName];
			}
			// The change service is found only for a sited component; when it is absent, Commit
			// skips the change notification.
			IComponent component = owner as IComponent;
			if (component != null && component.Site != null)
				componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}

		#endregion

		#region --- IPropertyWrapper overrides ---

		object IPropertyWrapper.WrappedInstance
		{
			get
			{ return wrappedInstance; }
		}

		string IPropertyWrapper.Name
		{
			get
			{ return wrappedPropertyName; }
		}

		object IPropertyWrapper.Owner
		{
			get
			{ return ownerInstance; }
		}

		/// <summary>
		/// Gets the value for the given property name.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <returns>The value for the given property.</returns>
		object IPropertyWrapper.GetValue(string propertyName)
		{
			return typeof(DesignGrouping).GetProperty(propertyName).GetValue(this, null);
		}

		/// <summary>
		/// Sets the value for the given property name.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="value">The object to set.</param>
		void IPropertyWrapper.SetValue(string propertyName, object value)
		{
			// Filters has no setter, so a write to it is taken as a signal that the filter
			// collection changed and triggers a commit instead of reflection.
			if (propertyName == FiltersPropertyName)
			{
				UpdateProperty();
				return;
			}
			// Reflection throws a NullReferenceException if propertyName does not name a public
			// property of this class.
			typeof(DesignGrouping).GetProperty(propertyName).SetValue(this, value, null);
		}

		/// <summary>
		/// Begin a transaction.  A transaction needs to be ended with the EndUpdate method,
		/// transactions can be nested.
		/// </summary>
		void IPropertyWrapper.BeginUpdate()
		{
			++transactionLevel;
		}

		/// <summary>
		/// Ends a transaction.
		/// </summary>
		void IPropertyWrapper.EndUpdate()
		{
			// Extra EndUpdate calls clamp at 0, so an unbalanced EndUpdate commits again rather
			// than going negative.
			--transactionLevel;
			if (transactionLevel < 0)
				transactionLevel = 0;
			if (transactionLevel == 0)
				Commit();
		}

		#endregion

		/// <summary>
		/// The label for the group.
		/// </summary>
		/// <value>The label.</value>
		public ExpressionInfo Label
		{
			get
			{ return label; }
			set
			{
				label = value;
				UpdateProperty();
			}
		}

        /// <summary>
		/// A collection of ExpressionInfo objects describing the grouping expressions.
		/// </summary>
		/// <value>The group expressions.</value>
		public ExpressionInfoCollection GroupExpressions
		{
			// Returns the live collection of the wrapped grouping; its add and remove events reach
			// UpdateProperty through the handlers attached in SynchronizeWithGrouping.
			get
			{ return wrappedInstance.GroupExpressions; }
		}


        /// <summary>
		/// Indicates a page break occurring at the start of the grouped object
		/// </summary>
		/// <value>True if a page break occurs at the start of this group, false otherwise.</value>
		public bool PageBreakAtStart
		{
			get
			{ return pageBreakAtStart; }
			set
			{
				pageBreakAtStart = value;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Indicates a page break occurring at the end of the grouped object.
		/// </summary>
		/// <value>True if a page break occurs at the end of this group, false otherwise.</value>
		public bool PageBreakAtEnd
		{
			get
			{ return pageBreakAtEnd; }
			set
			{
				pageBreakAtEnd = value;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Custom information about this group instance.
		/// </summary>
		/// <value>The custom object.</value>
		public Custom Custom
		{
			get
			{ return custom; }
			set
			{
				custom = value;
				UpdateProperty();
			}
		}


        /// <summary>
		/// Filters for this group instance.
		/// </summary>
		/// <value>The filter collection.</value>
		public DesignFilterCollection Filters
		{
			get
			{ return filters; }
		}

		/// <summary>
		/// The name of this group instance.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{ return name; }
			set
			{
				// Null is stored as an empty string, so the model never receives a null name.
				if (value == null)
					value = "";
				name = value;
				UpdateProperty();
			}
		}


        /// <summary>
		/// The parent group for this group expression.
		/// </summary>
		/// <value>The ExpressionInfo for the parent name of the group.</value>
		public ExpressionInfo Parent
		{
			get
			{ return parent; }
			set
			{
				parent = value;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Specifies the named <see cref="T:GrapeCity.ActiveReports.PageReportModel.DataElement" /> associated with
		/// the group. Properties of the associated DataElement are visible for use in expressions
		/// and fields scoped to this grouping.
		/// </summary>
		/// <value>The data element name.</value>
		public string DataElementName
		{
			get
			{ return dataElementName; }
			set
			{
				if (value == null)
					value = "";
				dataElementName = value;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Name of the <see cref="T:GrapeCity.ActiveReports.PageReportModel.DataCollection" /> used when grouping.
		/// </summary>
		/// <value>The data collection name.</value>
		public string DataCollectionName
		{
			get
			{ return dataCollectionName; }
			set
			{
				if (value == null)
					value = "";
				dataCollectionName = value;
				UpdateProperty();
			}
		}

		/// <summary>
		/// Indicates the outputs of the data element that are to be included in the
		/// <see cref="T:GrapeCity.ActiveReports.PageReportModel.DataCollection" /> used for this grouping.
		/// </summary>
		/// <value>The data element output.</value>
		public DataElementOutput DataElementOutput
		{
			get
			{ return dataElementOutput; }
			set
			{
				dataElementOutput = value;
				UpdateProperty();
			}
		}



		bool AutoCommitChanges
		{
			get
			{ return transactionLevel == 0; }
		}
		void Commit()
		{
			// Nothing to write back when no setter ran since the last commit or synchronization.
			if (!pendingChanges)
				return; // don't need to do anything !
			// The model is updated first so that the notifications below see the new values.
			UpdateWrappedGrouping();
			if (ownerInstance is ReportItem)
			{
				// propertyDescriptor is only set for owners that are not wrappers; for a
				// ReportItem owner it must be non-null here or this line throws.
				if (!propertyDescriptor.ComponentType.IsSubclassOf(typeof(ReportItem)))
				{
					if (componentChangeService != null)
						componentChangeService.OnComponentChanged(ownerInstance, propertyDescriptor, null, null);
				}
			}
			else if (ownerInstance is IPropertyWrapper)
            {
				IPropertyWrapper wrapper = ownerInstance as IPropertyWrapper;
				CompositeProperty compositeProperty = ownerInstance as CompositeProperty;
				// A CompositeProperty owner gets the three-argument SetValue; any other wrapper
				// gets the plain interface call.
				if (compositeProperty != null)
					compositeProperty.SetValue(((IPropertyWrapper)this).Name, this, true);
				else
					wrapper.SetValue(((IPropertyWrapper)this).Name, this);
			}
			else
				propertyDescriptor.SetValue(ownerInstance, this);
		}
		void UpdateProperty()
		{
			// Setter calls made while loading from the grouping must not mark changes or commit.
			if (inSelfUpdate)
				return;
			pendingChanges = true;
			if (AutoCommitChanges)
				Commit();
		}

		void UpdateWrappedGrouping()
		{
			wrappedInstance.Custom = Custom;
			wrappedInstance.Label = Label;
			// The break location is built from PageBreakAtStart and PageBreakAtEnd; with neither
			// set, a Between break is kept.
			BreakLocation breakLocation = PageBreakAtStart || PageBreakAtEnd ? BreakLocation.None : wrappedInstance.PageBreak.BreakLocation & ~(BreakLocation.Start | BreakLocation.End);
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
			// The model's filter list is rebuilt from the wrappers so its order and contents match
			// the design collection.
			if (Filters != null)
			{
				wrappedInstance.Filters.Clear();
				foreach (DesignFilter2 info in Filters)
					wrappedInstance.Filters.Add((Filter)info);
			}
		}

		#region Synchronization

		/// <summary>
		/// Synchronize this object to the given grouping.
		/// </summary>
		/// <param name="grouping">The grouping to synchronize this object to.</param>
		void SynchronizeWithGrouping(Grouping grouping)
		{
            this.inSelfUpdate = true;
            try
			{
                // Handlers from a previously wrapped grouping are detached first so it no longer
                // raises UpdateProperty on this wrapper.
                if (this.wrappedInstance != null)
				{
                    this.wrappedInstance.GroupExpressions.ItemAdded -= new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
                    this.wrappedInstance.GroupExpressions.ItemRemoved -= new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
				}
                this.wrappedInstance = grouping;
                if (this.wrappedInstance != null)
				{
                    this.wrappedInstance.GroupExpressions.ItemAdded += new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
                    this.wrappedInstance.GroupExpressions.ItemRemoved += new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
				}
                // Dereferences wrappedInstance without the null check above, so grouping must be
                // non-null; the constructor enforces this.
                this.Custom = this.wrappedInstance.Custom;
                this.Label = this.wrappedInstance.Label;
                // The two flags are split out of one BreakLocation value: Start gives true/false,
                // StartAndEnd gives true/true.
                this.PageBreakAtStart = this.wrappedInstance.PageBreak.BreakLocation.HasFlag(BreakLocation.Start);
                this.PageBreakAtEnd = this.wrappedInstance.PageBreak.BreakLocation.HasFlag(BreakLocation.End);
                this.Name = this.wrappedInstance.Name;
                this.Parent = this.wrappedInstance.Parent;
                this.DataCollectionName = this.wrappedInstance.DataCollectionName;
                this.DataElementName = this.wrappedInstance.DataElementName;
                this.DataElementOutput = this.wrappedInstance.DataElementOutput;
                // Each synchronization builds a new filter collection; the previous one is not
                // disposed here.
                this.filters = new DesignFilterCollection(this.wrappedInstance.Filters, "Filters", this);
                // Setters above ran under inSelfUpdate, so this only clears any flag left from
                // before the reload.
                this.pendingChanges = false;
			}
			finally
			{
                this.inSelfUpdate = false;
			}
		}

		#endregion

		#region --- other public apis ---


        /// <summary>
		/// Conversion operator to allow the wrapped instance to be retrieved from a <see cref="DesignGrouping" />
		/// instance.
		/// </summary>
		/// <param name="designGrouping">The group wrapper.</param>
		/// <returns>The wrapped grouping instance.</returns>
		public  static explicit operator Grouping(DesignGrouping designGrouping)
		{
			return designGrouping.wrappedInstance;
		}
		#endregion

		#region --- EventHandlers ---


        /// <summary>
		/// Event handler to indicate one of the collections has changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ExpressionInfoCollectionEventArgs" /> instance containing the event data.</param>
		void GroupExpressionsItemsChangedHandler(object sender, ExpressionInfoCollectionEventArgs args)
		{
			UpdateProperty();
		}
		#endregion

		#region --- fields ---
		const string FiltersPropertyName = "Filters";
		Grouping wrappedInstance;
		readonly string wrappedPropertyName;
		readonly object ownerInstance;
		int transactionLevel;
		bool pendingChanges;
		bool inSelfUpdate;
		bool isDisposed;
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
            // Repeat calls do nothing.
            if (this.isDisposed)
				return;

            if (this.wrappedInstance != null)
			{
                // Detaching the handlers stops the model's collection from keeping this wrapper
                // alive and calling it after disposal.
                this.wrappedInstance.GroupExpressions.ItemAdded -= new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
                this.wrappedInstance.GroupExpressions.ItemRemoved -= new ExpressionInfoCollectionEventHandler(this.GroupExpressionsItemsChangedHandler);
			}

            if (this.filters != null)
                this.filters.Dispose();

            this.isDisposed = true;
		}

		#endregion
	}
}
