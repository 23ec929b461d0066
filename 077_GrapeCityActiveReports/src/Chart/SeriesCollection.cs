using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.InternalC;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The collection of <see cref="Series"/> instances for the chart.</summary>
	/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr2c3;_GcSeriesCollection_Overview_1"]/*' />
	/// <example>
	/// <para>The following example is a snippet of code from an XML file in the <see cfn="AR6ChartSample"/> sample.
	/// It shows the two <see cfn="Series"/> instances that are contained in the <see cfn="SeriesCollection"/> instance of a Pie Chart <see cfn="ChartBase"/> instance.
	/// One <see cfn="Series"/> instance is <c>Coal</c> consumption, another is <c>Natural Gas</c> consumption.
	/// In this example the <see cfn="Cfc.GrapeCity.ActiveReports.Chart.Series"/> instances display <see cfn="Legend"/> text and a Legend marker.</para>
	/// <para>See the <see cfn="AR6ChartSample"/> sample for another Pie Chart example and many others including line charts, bar charts, bubble charts, log charts, and combination charts.</para>
	/// <see cfn="AR6ChartSample" />
	/// <code>
	/// &lt;Series Name="Coal" DashStyle="Dash" LegendText="Coal Consumption" ShowInLegend="true" XCategoryBindingExpr=""dt := datetime.Parse(SQLTable/Row/YearStart); dt.ToString("yyyy")""&gt;
	/// &lt;Marker /&gt;
	/// &lt;Line AutoColor="true" Width="4" /&gt;
	/// &lt;!-- objects omitted from XML snippet --&gt;
	/// &lt;/Series&gt;
	/// &lt;Series Name="NaturalGas" DashStyle="Dash" LegendText="Natural Gas Consumption" ShowInLegend="true" XCategoryBindingExpr="SQLTable/Row/YearStart"&gt;
	/// &lt;Marker /&gt;
	/// &lt;Line AutoColor="true" Width="4" /&gt;
	/// &lt;!-- objects omitted from XML snippet --&gt;
	/// &lt;/Series&gt;
	/// </code>
	/// </example>
	[Serializable]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[TypeConverter(typeof(StdCollectionTypeConverter))]
	public sealed class SeriesCollection : CollectionBase, IGraphItem, ICloneable
	{
		[NonSerialized]
		private IGraphItem _parent;
		private const int MAX_NAME_COUNT = 1000;

		// Elements removed by Clear, kept until the clearing is complete.
		private IList deleteList = null;

		#region Events

		/// <summary>
		/// Occurs when the series data points is changed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event XYValueChangedEventHandler SeriesCollectionChangedHandler;

		#endregion

		private bool _isAttachable = true;

		#region Methods

		#region ICloneable Members

		/// <summary>
		/// Clones current object.
		/// </summary>
		/// <returns>Copy of current object.</returns>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr2c3;_GcSeriesCollection_Clone_1"]/*' />
		public object Clone()
		{
			// Clone all series in collection
			SeriesCollection col = new SeriesCollection();
			foreach (Series s in this)
			{
				col.Add((Series)s.Clone());
			}
			return col;
		}
		#endregion

		#region Property change listening
		// Used internally by legend to keep itself in sync with changes happening in series
		internal event EventHandler Change;
		#endregion
		#endregion
		#region IGraphItem Members
		/// <summary>
		/// Indicates will change series property to dirty when attach
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "Potential serialization issue.")]
		bool IGraphItem.IsAttachable
		{
			get { return _isAttachable; }
			set { _isAttachable = value; }
		}
		/// <summary>
		/// Gets item parent.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IGraphItem IGraphItem.Parent
		{
			get { return _parent; }
		}
		/// <summary>
		/// Attaches parent item.
		/// </summary>
		/// <param name="parent">Parent item.</param>
		void IGraphItem.AttachParent(IGraphItem parent)
		{
			// When attaching is turned off, the parent link is left as it was and no dirty
			// notification is sent.
			if (!_isAttachable)
			{
				return;
			}
			_parent = parent;
			((IGraphItem)this).IsDirty = true;
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
		{
			// Always reports dirty. Setting it to true pushes the flag to the parent and raises
			// Change so the legend can resync. Setting it to false does nothing.
			get
			{
				return true;
			}
			set
			{
				if (value)
				{
					if (((IGraphItem)this).Parent != null)
					{
						((IGraphItem)this).Parent.IsDirty = true;
					}
					if (Change != null)
					{
						Change(this, EventArgs.Empty);
					}
				}
			}
		}
		#endregion
		#region Properties

		#region Public Properties
		/// <summary>
		/// Gets a reference to object at the specified index.
		/// </summary>
		public Series this[int index]
		{
			get { return ((Series)(this.List[index])); }
			set { this.List[index] = value; }
		}
		/// <summary>
		/// Replacing an element by index names and attaches the new series. Unlike insert, it does
		/// not assign a default area or legend and does not subscribe to value changes.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			CheckName((Series)newValue);
			((IGraphItem)newValue).AttachParent(this);
		}

		/// <summary>
		/// Only empty or whitespace names are replaced. A non-empty name is kept even when it
		/// duplicates another, and duplicates are caught only by CheckValidity.
		/// </summary>
		private void CheckName(Series s)
		{
			if (s.Name == null || s.Name.Trim().Length == 0)
			{
				// Tries Series1 to Series999. When all 999 are taken, the method throws instead of
				// producing a longer name.
				for (int i = 1; i < MAX_NAME_COUNT; i++)
				{
					string newName = "Series" + i.ToString(CultureInfo.InvariantCulture);
					// Lookup by name is a linear scan, so naming one series costs up to 999 scans
					// of the list.
					if (this[newName] == null)
					{
						s.Name = newName;
						return;
					}
				}
				throw new ArgumentException("Name should be unique", "Name");
			}
		}

		/// <summary>
		/// Gets a reference to object with the specified name.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Series this[string seriesName]
		{
			get
			{
				foreach (Series s in this.List)
				{
					if (s.Name == seriesName)
					{
						return s;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Adds a new <see cref="Series"/> object to the collection.
		/// </summary>
		/// <param name="value">A <see cref="Series"/> instance being added to the collection.</param>
		/// <returns>An integer index into the collection of <see cref="Series"/> instances in which the new instance is added.</returns>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_Add_1-1"]/*' />
		public int Add(Series value)
		{
			return this.List.Add(value);
		}

		/// <summary>
		/// Adds a group of <see cref="Series"/> instances to the collection.
		/// </summary>
		/// <param name="value">An array of <see cref="Series"/> instances being added to the collection.</param>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_AddRange_1-1"]/*' />
		public void AddRange(Series[] value)
		{
			if (value != null && value.Length > 0)
			{
				foreach (Series t in value)
				{
					Add(t);
				}

				// In design mode, references are fixed once after the whole batch is added, not
				// after each series. A null or empty array skips this step.
				ISharpGraph pC = ParentControl;
				if (pC != null && pC.IsDesignMode)
				{
					pC.FixReferences();
				}
			}
		}
		/// <summary>
		/// Returns a value indicating if the collection contains the specified <see cref="Series"/> object.
		/// </summary>
		/// <param name="value"><see cref="Series"/> object to check if it is contained in the collection.</param>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_Contains_1-1"]/*' />
		public bool Contains(Series value)
		{
			return this.List.Contains(value);
		}
		/// <summary>
		/// Transfers all elements from collection to the target array,
		/// starting at the specified index in the target.
		/// </summary>
		/// <param name="array">Target array.</param>
		/// <param name="index">Index in the target array to start.</param>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_CopyTo_1-1"]/*' />
		public void CopyTo(Series[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index in the collection of the specified <see cref="Series"/> object.
		/// </summary>
		/// <param name="value">The <see cref="Series"/> object in the collection whose index is to be returned.</param>
		/// <returns>An integer zero based index value of the specified <see cref="Series"/> instance in the collection.</returns>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_IndexOf_1-1"]/*' />
		public int IndexOf(Series value)
		{
			return this.List.IndexOf(value);
		}
		/// <summary>
		/// Inserts a <see cref="Series"/> object to the collection.
		/// </summary>
		/// <param name="index">Index in the collection to insert the object.</param>
		/// <param name="value"><see cref="Series"/> object to insert to the collection.</param>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_Insert_1-1"]/*' />
		public void Insert(int index, Series value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified <see cref="Series"/> object from the collection.
		/// </summary>
		/// <param name="value"><see cref="Series"/> object to remove from the collection.</param>
		/// <include file='Doc/GcSeriesCollection.xml' path='doc/members[@name="clr;_GcSeriesCollection_Remove_1-1"]/*' />
		public void Remove(Series value)
		{
			// Removing a series that is not in the list is a no-op and raises no change.
			if (this.List.Contains(value))
			{
				this.List.Remove(value);
				((IGraphItem)this).IsDirty = true;
			}
		}
		#endregion

		#region Internal Properties
		// ISharpGraph object that contains this collection
		internal ISharpGraph ParentControl
		{
			get
			{
				SharpGraphPropertyHolder p = _parent as SharpGraphPropertyHolder;
				return (p == null) ? null : p.control;
			}
		}
		#endregion
		#endregion

		#region Events handlers

		#region Override events handlers

		/// <summary>
		/// Each inserted series gets a name if it lacks one, is attached to this collection, and
		/// subscribes to value changes. The ChartArea and Legend are only filled when the series
		/// did not set them explicitly and the parent control has at least one.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			Series s = (Series)value;
			CheckName(s);
			((IGraphItem)s).AttachParent(this);
			// It is necessary to set default chart area and legend as recommended.
			// This should be done each time, because previous series cannot have
			// association to any chart area, while the second series in collection
			// should have this association to the first chart area.
			ISharpGraph pControl = ParentControl;
			// ParentControl is null until this collection is attached under a
			// SharpGraphPropertyHolder, so series added earlier get no default area or legend.
			if (pControl != null)
			{
				ChartArea defaultArea = (pControl.ChartAreas.Count > 0) ? pControl.ChartAreas[0] : null;
				Legend defaultLegend = (pControl.Legends.Count > 0) ? pControl.Legends[0] : null;
				if (!s.chartAreaSetExplicitly && defaultArea != null)
				{
					s.ChartArea = defaultArea;
				}
				if (!s.legendSetExplicitly && defaultLegend != null)
				{
					s.Legend = defaultLegend;
				}
			}
			// The cast above already dereferenced s, so this check only guards the subscription.
			// Each insert adds one handler, and OnRemoveComplete removes it.
			if (s != null)
			{
				s.ValueChangedEvent += OnSeriesXChange;
			}
		}

		private void OnSeriesXChange(object sender, XYVAlueChangedEventArgs e)
		{
			if (this.SeriesCollectionChangedHandler != null)
			{
				this.SeriesCollectionChangedHandler(sender, e);
			}
		}

		/// <summary>
		/// Snapshot of the elements before CollectionBase empties the inner list, held only until
		/// OnClearComplete resets it.
		/// </summary>
		protected override void OnClear()
		{
			// Keep copy of the old array.
			deleteList = (IList)InnerList.Clone();

			base.OnClear();
		}

		protected override void OnClearComplete()
		{
			// Clear old array.
			if (deleteList != null)
			{
				foreach (Series s in deleteList)
				{
					s.ValueChangedEvent -= OnSeriesXChange;
				}
			}
			deleteList = null;

			((IGraphItem)this).IsDirty = true;

			base.OnClearComplete();
		}

		/// <summary>
		/// Runs after the element has left the list. If the remaining series fail CheckValidity,
		/// the ArgumentException is rethrown and the base class puts the series back at its old
		/// index, so the removal does not happen.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			try
			{
				CheckValidity();

				((IGraphItem)this).IsDirty = true;
				base.OnRemoveComplete(index, value);
				Series s = (Series)value;
				if (s != null)
				{
					s.ValueChangedEvent -= OnSeriesXChange;
				}
			}
			catch (ArgumentException)
			{
				// Rethrows the original exception; the base class restores the deleted series, so the
				// caller still sees the failure.
				throw;
			}
		}

		#endregion


		#endregion

		#region Public methods
		// Disposes all series in collection and detaches them from this collection
		public void Dispose()
		{
			foreach (Series g in this)
			{
				((IGraphItem)g).AttachParent(null);
				g.Dispose();
			}

			GC.SuppressFinalize(this);
		}
		#endregion


		#region Internal methods
		// When binding changes, all dependent series should update their data-binding dependencies and sequential number generator
		internal void IncreaseBindDataGenerationOnChildren(Series source)
		{
			foreach (Series s in this)
			{
				if (s == source)
				{
					continue;
				}
				if (s.DependsOnSeries.Contains(source))
				{
					s.IncreaseBindDataGeneration(false);
				}
			}
		}

		/// <summary>
		/// Names are compared exactly, and two null names also count as a duplicate. The second
		/// pass walks up to the root holder and rechecks every series of the control, not only
		/// those in this collection.
		/// </summary>
		internal void CheckValidity()
		{
			// Check that all names are unique.
			System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>();
			foreach (Series s in this)
			{
				String n = s.Name;
				if (names.Contains(n))
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, strings.ExceptionNonUniqueName, "Series", n), "Name");
				}
				names.Add(n);
			}
			// Check validity of other series that use this series as a source (because this series may have changed, invalidating their properties)
			IGraphItem it = this;
			while (it.Parent != null)
			{
				it = it.Parent;
			}
			SharpGraphPropertyHolder holder = it as SharpGraphPropertyHolder;
			if (holder != null && holder.control != null)
			{
				foreach (Series s in holder.control.Series)
				{
					s.CheckPropertiesValidity();
				}
			}
		}

		#endregion
		/// <summary>
		/// Equal only when both have the same count and equal series in the same order.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is SeriesCollection)
			{
				SeriesCollection p = (SeriesCollection)obj;
				if (this.Count != p.Count)
				{
					return false;
				}
				for (int i = 0; i < this.Count; i++)
				{
					if (!this[i].Equals(p[i]))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// The constant hash stays consistent with the order-based Equals, but every collection
		/// shares one bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}
	}
}
