namespace GrapeCity.ActiveReports.Chart
{
	using System;
	using System.Collections;
	using GrapeCity.ActiveReports.Chart.InternalC;
	using GrapeCity.ActiveReports.Chart.Internal;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;

	/// <summary>
	///     Represents a collection of titles.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
	public sealed class  TitlesCollection : CollectionBase, IGraphItem, ICloneable
	{
		/// <summary>
		///     Parent item.
		/// </summary>
		[NonSerialized]
		private object myParent;
		/// <summary>
		/// Event for change
		/// </summary>
		private System.EventHandler Change;
		/// <summary>
		/// For serialization property
		/// </summary>
		private bool isAttachable = true;

		/// <summary>
		/// Auto-naming tries suffixes 1 to 999 only.
		/// </summary>
		private const int MAX_NAME_COUNT = 1000;

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		internal event System.EventHandler Changed
		{
			add
			{
				Change += value;
			}
			remove
			{
				Change -= value;
			}
		}

		#region IGraphItem members

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsAttachable
		{
			get
			{
				return isAttachable;
			}
			set
			{
				isAttachable = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IGraphItem IGraphItem.Parent
		{
			get
			{
				return (IGraphItem)myParent;
			}
		}

		void IGraphItem.AttachParent(IGraphItem parent)
		{
			if (!isAttachable)
				return;

			myParent = parent;

			((IGraphItem)this).IsDirty = true;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
		{
			get
			{
				// Always reports dirty; only setting true has an effect, passing the flag to the
				// parent and raising Changed.
				return true;
			}
			set
			{
				if (value)
				{
					IGraphItem parent = (IGraphItem)myParent;

					if (parent != null)
						parent.IsDirty = true;

					if (Change != null)
					{
						Change(this, EventArgs.Empty);
					}
				}
			}
		}

		#endregion


		#region overriding property & methods

		/// <summary>
		///     Replaces the value in the list with the specified element.
		/// </summary>
		/// <param name="index">Position in the list.</param>
		/// <returns>Title object stored in the list.</returns>
		public Title this[int index]
		{
			get
			{
				return (Title)List[index];
			}
			set
			{
				// OnSetComplete has already attached the parent, so this second attach only marks
				// the collection dirty again.
				List[index] = value;

				((IGraphItem)value).AttachParent(this);
			}
		}
		
		/// <summary>
		///     Finds a title with the specified name and returns it.
		/// </summary>
		/// <param name="titleName">Title name.</param>
		/// <returns>If the title with the specified name exists, returns it, otherwise returns null.</returns>
		public Title this[string titleName]
		{
			get
			{
				foreach (Title title in List)
				{
					if (title.Name == titleName)
						return title;
				}

				return null;  
			}
		}

		/// <summary>
		///     Constructor.
		/// </summary>
		public TitlesCollection()
		{
		}

		/// <summary>
		///     Adds a new title to the collection.
		/// </summary>
		/// <param name="value">Title instance.</param>
		/// <returns>Returns the index position into which the new element was added.</returns>
		public int Add(Title value)
		{
			return List.Add(value);
		}

		/// <summary>
		///     Adds a set of Title instances to the collection.
		/// </summary>
		/// <param name="value">Array of title instances.</param>
		public void AddRange(Title[] value)
		{
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					Add(value[i]);
				}
			}
		}
		
		/// <summary>
		///     Determines whether the collection contains a specified title.
		/// </summary>
		/// <param name="value">Title instance to find in the collection.</param>
		/// <returns>True if the title exists, otherwise False.</returns>
		public bool Contains(Title value)
		{
			return List.Contains(value);
		}

		/// <summary>
		///     Copies the collection into a one-dimensional Array instance.
		/// </summary>
		/// <param name="array">Destination array.</param>
		/// <param name="index">Index position of the path from which to start copying.</param>
		public void CopyTo(Title[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the object.
		/// </summary>
		/// <returns>Copied object</returns>
		/// <remarks>Used in control's copy/paste process</remarks>
		public object Clone()
		{
			TitlesCollection titlesCollection = new TitlesCollection();
			foreach (Title title in this)
			{
				titlesCollection.Add((Title)title.Clone());
			}

			return titlesCollection;
		}

		/// <summary>
		///     Determines the index of a specified title.
		/// </summary>
		/// <param name="value">Title instance to locate in the collection.</param>
		/// <returns>If the title exists, returns its index position, otherwise -1.</returns>
		public int IndexOf(Title value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		///     Inserts a title instance to the collection.
		/// </summary>
		/// <param name="index">Title's position in the collection.</param>
		/// <param name="value">Title instance.</param>
		public void Insert(int index, Title value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		///     Removes the specified title from the collection.
		/// </summary>
		/// <param name="value">Title instance to remove from the collection.</param>
		public void Remove(Title value)
		{
			// Only existing titles are removed; a title not in the list is ignored with no
			// notification.
			if (List.Contains(value))
			{
				List.Remove(value);
				((IGraphItem)this).IsDirty = true;
			}
		}

		/// <summary>
		/// On Set Complete
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="oldValue">old Value</param>
		/// <param name="newValue">new Value</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Title title = (Title)newValue;
				
			// Naming happens before attaching, so the Name setter doesn't yet see this collection
			// and its uniqueness check is not run for generated names.
			DoNameCheck(title);
			
			((IGraphItem)title).AttachParent(this);
		}
		
		/// <summary>
		/// On insert completed
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="value">value</param>
		protected override void OnInsertComplete(int index, object value)
		{
			Title title = (Title)value;
			
			DoNameCheck(title);
			
			((IGraphItem)title).AttachParent(this);

			ISharpGraph chart = this.SharpGraph2;
			if (chart != null)
			{
				// A title with no explicitly set dock area is docked to the first chart area; that
				// setter marks it explicit, so later re-inserts keep it.
				if (!title.dockAreaSetExplicitly)
				{
					ChartArea firstArea = (chart.ChartAreas.Count > 0) ? chart.ChartAreas[0] : null;
					if (firstArea != null)
					{
						title.DockArea = firstArea;
					}
					// Returns even when there is no chart area, leaving DockArea null and the
					// design-mode check below skipped.
					return;
				}

				if (chart.IsDesignMode)
				{
					if (title.DockArea != null)
					{
						// In design mode, a dock area outside this chart is swapped for this
						// chart's area with the same name, such as after a paste.
						if (!chart.ChartAreas.Contains(title.DockArea))
							title.DockArea = chart.ChartAreas[title.DockArea.Name];
					}
				}
			}
		}

		private void DoNameCheck(Title title)
		{
			string tt = title.Name;

			// Only empty or whitespace names are replaced; a given name is kept even if it
			// duplicates another.
			if (tt == null || tt.Trim().Length == 0)
			{
				for (int i = 1; i < MAX_NAME_COUNT; i++)
				{
					string name = ResourceStringTable.GetResourceString(22676) + i.ToString();
					
					// The first free suffix wins, e.g. with suffixes 1 and 2 taken the title gets
					// suffix 3.
					if (this[name] == null)
					{
						title.Name = name;
						break;
					}
					
					// All 999 candidates taken means no name can be generated.
					if (i >= MAX_NAME_COUNT - 1)
						throw new ArgumentException(ResourceStringTable.GetResourceString(22702), ResourceStringTable.GetResourceString(22704));
				}
			}
		}

		/// <summary>
		/// On Clear Completed
		/// </summary>
		protected override void OnClearComplete()
		{
			((IGraphItem)this).IsDirty = true;

			base.OnClearComplete();
		}

		/// <summary>
		/// On remove completed
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="value">value</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			((IGraphItem)this).IsDirty = true;

			base.OnRemoveComplete(index, value);
		}
		#endregion

		internal void ValidateUniqueNames()
		{
			ArrayList nameList = new ArrayList();

			foreach (Title title in this)
			{
				string tt = title.Name;

				// Names are compared exactly and case-sensitively; two null names count as
				// duplicates.
				if (nameList.Contains(tt))
				{
					throw
						new ArgumentException(string.Format
											(Chart.Globalization.strings.boee, ResourceStringTable.GetResourceString(22709), tt),
											ResourceStringTable.GetResourceString(22607));
				}

				nameList.Add(tt);
			}
		}

		#region Internal properties
		
		/// <summary>
		/// Gets the SharpGraph control.
		/// </summary>
		internal ISharpGraph SharpGraph2
		{
			get
			{
				// Only a SharpGraphPropertyHolder parent leads to a chart; any other parent, or
				// none, gives null and skips docking on insert.
				SharpGraphPropertyHolder holder = this.myParent as SharpGraphPropertyHolder;
				if (holder != null)
					return holder.control;
				return null;
			}
			
		}
		
		#endregion
	}
}
