using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// DesignFilter2 wraps an instance of a report model filter, providing
    /// synchronization methods to ensure the report model filter is correctly
    /// sycned to the wrapped instance and some convenience API to simplify application
    /// code. The DesignFilter2 is also observable and can be used stand alone as there
    /// are no WinForm dependencies. 
    /// </summary>
    /// <remarks>The DesignFilter2 does not use any events to notify of changes 
    /// because changes to the wrapped instance are tightly controlled API calls.</remarks>
    /// <para>See <seealso cref="DesignGrouping" /> for a more complex wrapper implementation.</para>
	internal sealed class DesignFilter2 : IPropertyWrapper, IDisposable
	{
		#region --- private fields ---

		ExpressionInfo filterExpression;
		FilterOperator filterOperator;
		Filter wrappedInstance;
		readonly DesignFilterCollection ownerInstance;
		int transactionLevel;
		bool pendingChanges;
		bool isDisposed;
		#endregion

		#region --- constructors ---

		DesignFilter2()
		{
			this.transactionLevel = 0;
			this.pendingChanges = false;
		}

		#endregion

		#region --- additional constructors ---


        /// <summary>
        /// Creates and initializes a new instance of <see cref="DesignFilter2"/>. The
        /// owner parameter is the wrapper that  wrapper the grouping which owns the filter collection.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="filter">The filter.</param>
        public DesignFilter2(DesignFilterCollection owner, Filter filter) 
			: this()
		{
			this.ownerInstance = owner;
			// Runs before the handlers are attached; the fields are set directly, so nothing is
			// committed here.
			SynchronizeWithFilter(filter);
			// Changes to the filter values go straight to the model list, and these handlers only
			// forward the change notice to the owner.
			wrappedInstance.FilterValues.ItemAdded += FilterValuesItemsChangedHandler;
			wrappedInstance.FilterValues.ItemRemoved += FilterValuesItemsChangedHandler;
		}
		#endregion

		#region --- coersions ---


        /// <summary>
		/// Conversion operator to allow the wrapped instance to be retrieved from a <see cref="DesignFilter2"/>
		/// instance.
		/// </summary>
		/// <param name="fromDesignFilter">The filter wrapper.</param>
		/// <returns>The wrapped filter instance.</returns>
		public  static explicit operator Filter(DesignFilter2 fromDesignFilter)
		{
			return fromDesignFilter.wrappedInstance;
		}
		#endregion

		#region --- public properties ---

        /// <summary>
		/// The expression to use in the filter.
		/// </summary>
		/// <value>The filter expression.</value>
		public ExpressionInfo FilterExpression
		{
			get
			{ return filterExpression; }
			set
			{
				filterExpression = value;
				this.UpdateProperty();
			}
		}

		/// <summary>
		/// The operator for the filter.
		/// </summary>
		/// <value>The operator.</value>
		public FilterOperator Operator
		{
			get
			{ return filterOperator; }
			set
			{
				filterOperator = value;
				this.UpdateProperty();
			}
		}

	
		/// <summary>
		/// A collection of values for the filter operation.
		/// </summary>
		/// <value>The filter values.</value>
		public ExpressionInfoCollection FilterValues
		{
			get { return this.wrappedInstance.FilterValues; }
		}
		#endregion

		#region --- IPropertyWrapper overrides ---

		object IPropertyWrapper.WrappedInstance
		{
			get { return wrappedInstance; }
		}

		string IPropertyWrapper.Name
		{ 
			// A fixed name; the owning collection receives every filter wrapper under this same
			// name.
			get{ return "Filter"; }
		}

		/// <summary>
		/// Gets the owner instance, i.e. the collection wrapper instance this filter is a part of.
		/// </summary>
		/// <value>The owner.</value>
		public object Owner
		{
			get { return this.ownerInstance; }
		}

		/// <summary>
		/// Gets the value for the given property name.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <returns>The value for the given property.</returns>
		public object GetValue(string propertyName)
		{
			// Throws a NullReferenceException for a name that is not a public property of this
			// class.
			return typeof(DesignFilter2).GetProperty(propertyName).GetValue(this, null);
		}

		/// <summary>
		/// Sets the value for the given property name.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="value">The object to set.</param>
		public void SetValue(string propertyName, object value)
		{
			typeof(DesignFilter2).GetProperty(propertyName).SetValue(this, value, null);
		}

		/// <summary>
		/// Begin a transaction.  A transaction needs to be ended with the EndUpdate method,
		/// transactions can be nested.
		/// </summary>
		public void BeginUpdate()
		{
			++transactionLevel;
		}

		/// <summary>
		/// Ends a transaction.
		/// </summary>
		public void EndUpdate()
		{
			--transactionLevel;
			// An unmatched EndUpdate is clamped to 0 and commits anything pending.
			if (transactionLevel < 0)
				transactionLevel = 0;
			if (transactionLevel == 0)
				Commit();
		}

		#endregion

		#region Convenience methods


        /// <summary>
        /// Gets a value indicating whether to automatically resync to the wrapped instance
		/// when changes are made.
		/// </summary>
		/// <value><c>true</c> if automatically commit changes; otherwise, <c>false</c>.</value>
		bool AutoCommitChanges
		{
			get
			{ return transactionLevel == 0; }
		}


        /// <summary>
		/// Synchronize the wrapped object to the wrapper object.
		/// </summary>
		void Commit()
		{
			if (!pendingChanges)
				return;
			SynchronizeValues();
			((IPropertyWrapper)ownerInstance).SetValue(((IPropertyWrapper)this).Name, this);
		}
		
        /// <summary>
		/// Updates the property.
		/// </summary>
		void UpdateProperty()
		{
			// With no open batch, the change commits at once.
			pendingChanges = true;
			if (AutoCommitChanges)
			{
				Commit();
				return;
			}
			// Only reached inside a batch; the final EndUpdate then writes the values.
		}
		#endregion

		#region --- private methods ---


        /// <summary>
		/// Handles collection change events for the filter values.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ExpressionInfoCollectionEventArgs" /> instance containing the event data.</param>
		void FilterValuesItemsChangedHandler(object sender, ExpressionInfoCollectionEventArgs args)
		{
			UpdateProperty();
		}



        /// <summary>
		/// Synchronize the wrapper object to the given wrapped object.
		/// </summary>
		/// <param name="filter">The filter.</param>
		void SynchronizeWithFilter(Filter filter)
		{
			wrappedInstance = filter;
			// The fields are set directly, so nothing is written back to the model.
			this.filterExpression = wrappedInstance.FilterExpression;
			this.filterOperator = wrappedInstance.Operator;
		}

		/// <summary>
		/// copy the wrapper values to the wrapped instance.
		/// </summary>
		void SynchronizeValues()
		{
			wrappedInstance.FilterExpression = FilterExpression;
			wrappedInstance.Operator = Operator;
			// Cleared after copying so a repeated Commit does nothing until the next batched
			// change.
			pendingChanges = false;
		}

		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			if (this.isDisposed)
				return;

			if (wrappedInstance != null)
			{
				// Detached so the model's value list no longer calls into a disposed wrapper.
				this.wrappedInstance.FilterValues.ItemAdded -= FilterValuesItemsChangedHandler;
				this.wrappedInstance.FilterValues.ItemRemoved -= FilterValuesItemsChangedHandler;
			}

			this.isDisposed = true;
		}

		#endregion
	}
}
