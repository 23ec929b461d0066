using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// DesignSortBy wraps an instance of a report model SortBy, providing
	/// synchronization methods to ensure the report model SortBy is correctly
	/// sycned to the wrapped instance and some convenience API to simplify application
	/// code. The DesignSortBy is also observable and can be used stand alone as there
	/// are no WinForm dependencies. 
	/// </summary>
	/// <remarks>The DesignSortBy does not use any events to notify of changes 
	/// because changes to the wrapped instance are tightly controlled API calls.</remarks>
	/// <para>See <seealso cref="DesignGrouping" /> for a more complex wrapper implementation.</para>
	internal sealed class DesignSortBy : IPropertyWrapper
	{
		#region --- private fields ---

		SortBy wrappedInstance;
		readonly object ownerInstance;
		ExpressionInfo sortExpression;
		SortByDirection direction;
		int transactionLevel;
		bool pendingChanges;
		#endregion

		#region --- constructors ---

		DesignSortBy()
		{
			this.transactionLevel = 0;
			this.pendingChanges = false;
		}

		#endregion

		#region --- additional constructors ---


		/// <summary>
		/// Initializes a new instance of the <see cref="DesignSortBy"/> class.
		/// </summary>
		/// <param name="owner">The owner of the SortBy collection.</param>
		/// <param name="info">The SortBy info.</param>
		public DesignSortBy(DesignSortByCollection owner, SortBy info) : this()
		{
			// The owner is set before synchronizing; the fields are assigned directly, so nothing
			// is committed.
			this.ownerInstance = owner;
			this.SynchronizeWithSortBy(info);
		}
		#endregion

		#region --- coersions ---


		/// <summary>
		/// Conversion operator to allow the wrapped instance to be retrieved from a <see cref="DesignSortBy" />
		/// instance.
		/// </summary>
		/// <param name="designSortBy">The sortby wrapper.</param>
		/// <returns>The wrapped sortby instance.</returns>
		public static explicit operator SortBy(DesignSortBy designSortBy)
		{
			return designSortBy.wrappedInstance;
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
			// A fixed name; the owning collection receives every sort wrapper under this same
			// name.
			get{ return "SortBy"; }
		}

		/// <summary>
		/// Gets the owner of this instance wrapper.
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
			return typeof(DesignSortBy).GetProperty(propertyName).GetValue(this, null);
		}

		/// <summary>
		/// Sets the value for the given property name.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="value">The object to set.</param>
		public void SetValue(string propertyName, object value)
		{
			typeof(DesignSortBy).GetProperty(propertyName).SetValue(this, value, null);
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

		#region --- other public apis ---


		/// <summary>
		/// Gets or sets the expression info object which wraps the sort expression.
		/// </summary>
		/// <value>The sort expression.</value>
		public ExpressionInfo SortExpression
		{
			get
			{ return sortExpression; }
			set
			{
				sortExpression = value;
				this.UpdateProperty();
			}
		}

		/// <summary>
		/// Gets or sets the direction of the sorting using <see cref="SortByDirection"/>.
		/// </summary>
		/// <value>The direction.</value>
		public SortByDirection Direction
		{
			get
			{ return direction; }
			set
			{
				direction = value;
				this.UpdateProperty();
			}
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
			(ownerInstance as IPropertyWrapper).SetValue(((IPropertyWrapper)this).Name, this);
		}
		
		/// <summary>
		/// Updates the property.
		/// </summary>
		void UpdateProperty()
		{
			// With no open batch, the change is committed at once.
			pendingChanges = true;
			if (AutoCommitChanges)
			{
				Commit();
				return;
			}
			// Only reached inside a batch; the outermost EndUpdate writes the values.
		}
		#endregion

		#region --- private methods ---


		/// <summary>
		/// Synchronize the wrapper object to the given wrapped object.
		/// </summary>
		/// <param name="info">The SortBy info.</param>
		void SynchronizeWithSortBy(SortBy info)
		{
			wrappedInstance = info;
			this.sortExpression = wrappedInstance.SortExpression;
			this.direction = wrappedInstance.Direction;
		}

		/// <summary>
		/// copy the wrapper values to the wrapped instance.
		/// </summary>
		void SynchronizeValues()
		{
			wrappedInstance.SortExpression = SortExpression;
			wrappedInstance.Direction = Direction;
			// Cleared after copying so later commits without changes do nothing.
			pendingChanges = false;
		}

		#endregion
	}
}
