using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	///<summary>
	/// Specifies a collection of GrapeCity.ActiveReports.SectionReportModel.ARControl objects.
	///</summary>
	[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.ControlsCollectionTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
	[DescriptionKey("Desc_ControlCollection")]
	public class ControlCollection : CollectionBase, IDisposable
	{
		/// <summary>
		/// Backing delegate for the Changed event; handlers are combined into it with a
		/// compare-and-swap loop so concurrent add and remove calls do not lose each other's
		/// handlers.
		/// </summary>
		EventHandler _validateChange;
		/// <summary>
		/// While set, CheckLock throws, so every add, remove and clear path fails until the flag is
		/// cleared again.
		/// </summary>
		internal bool _bShapeLocked = false;
		Section _parent = null;
		bool _disposed;
		// keep styleSheet for new control (setting it after control has been created causes performance issues)
		private MivoVia.StyleSheet _styleSheet;
		/// <summary>
		/// Bumped by RaiseChanged on every structural change, so a caller can compare two readings
		/// to detect that the collection changed between them.
		/// </summary>
		private int _version;
		///<summary>
		/// Initializes a new instance of the GrapeCity.ActiveReports.SectionReportModel.ControlCollection class.
		///</summary>
		///<param name="section">A GrapeCity.ActiveReports.SectionReportModel.Section the control collection belongs to.</param>
		public ControlCollection(Section section)
		{
			_parent = section;
		}

		/// <include file='../docs/CommonCollections.xml' path='CommonCollections/Version/*'/>
		internal int Version
		{
			get { return _version; }
		}
		#region Internal Methods
		internal Section Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				// Re-parents each control only when the section actually changes, so assigning the
				// same section again does no work.
				if (_parent != value)
				{
					_parent = value;
					foreach (ARControl ctrl in this)
					{
						ctrl.Parent = _parent;
					}
				}
			}
		}
		#endregion
		#region IDisposable Members

		/// <summary>
		/// Releases all the resources used by the <see cref="T:GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> control.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases all the resources used by the <see cref="T:GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> control.
		/// </summary>
		/// <param name="disposing">Indicates whether the object is handling the call to the Dispose method or an override of Finalize.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only the explicit dispose path tears down the controls; the finalizer path does
			// nothing, and a second Dispose returns early.
			if (disposing)
			{
				if (_disposed)
				{
					return;
				}

				PropertyDescriptor member = null;
				IDesignerHost host = null;
				IComponentChangeService cs = null;
				if (_parent != null && _parent.Site != null)
				{
					host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					cs = _parent.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					member = TypeDescriptor.GetProperties(_parent)["Controls"];
				}
				// The removal is bracketed by changing and changed notifications so the designer
				// records it as one change to the section's Controls property.
				if (cs != null)
				{
					cs.OnComponentChanging(_parent, member);
				}

				// Walks backwards because destroying a component in the designer may remove it
				// from this list, which would skip items in a forward loop.
				for (int i = List.Count - 1; 0 <= i; --i)
				{
					ARControl ctrl = (ARControl)List[i];
					// Under a designer host the control is destroyed through the host so it also
					// leaves the design container; otherwise it is only disposed.
					if (host != null)
					{
						host.DestroyComponent(ctrl);
					}
					else
					{
						ctrl.Dispose();
					}
				}

				if (cs != null)
				{
					cs.OnComponentChanged(_parent, member, null, null);
				}

				_disposed = true;
			}
		}
		#endregion
		#region Private methods
		private void CheckLock()
		{
			if (_bShapeLocked)
			{
				var ex1 = new ReportException(Resources.ControlsException1);
				ex1.ErrorCode = ReportProcessingError.InvalidReport;
				throw ex1;
			}
		}

		/// <summary>
		/// Every successful mutation ends here, so Version and the Changed event always move
		/// together.
		/// </summary>
		private void RaiseChanged()
		{
			_version++;
			if (_validateChange != null)
			{
				_validateChange(this, null);
			}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Kept so controls added later get the same sheet on insert, and pushed now to the
		/// controls already present.
		/// </summary>
		internal void SetStyleSheet(MivoVia.StyleSheet value)
		{
			_styleSheet = value;
			for (int i = 0; i < List.Count; i++)
			{
				((ARControl)List[i]).SetStyleSheet(_styleSheet);
			}
		}

		/// <summary>
		/// Determines whether the specified GrapeCity.ActiveReports.SectionReportModel.ARControl object belongs to the GrapeCity.ActiveReports.SectionReportModel.ControlCollection collection.
		/// </summary>
		/// <param name="control">A GrapeCity.ActiveReports.SectionReportModel.ARControl object to locate in the GrapeCity.ActiveReports.SectionReportModel.ControlCollection collection.</param>
		/// <returns><b>True</b> if the control belongs to the collection; <b>false</b> otherwise.</returns>
		public bool Contains(ARControl control)
		{
			return List.Contains(control);
		}

		internal void AddWithoutNameCheck(ARControl control)
		{
			AddInternal(-1, control, false);
		}

		/// <summary>
		/// Public add paths go through here, which turns on the duplicate-name check.
		/// </summary>
		void AddInternal(ARControl control)
		{
			AddInternal(-1, control, true);
		}
		void AddInternal(int index, ARControl control, bool withNameCheck)
		{
			// The lock check runs before any validation, so a locked collection rejects even a
			// null control with the lock error.
			CheckLock();

			if (null == control)
				throw new System.Exception(Resources.ControlsException5);
			if (null == control.Name)
				throw new System.Exception(String.Format(Resources.ControlsException1, "null"));

			// Cross-section controls are accepted only in header, footer and detail sections; any
			// other section type throws.
			if ((control is CrossSectionControl) && 
				Parent.Type != SectionType.Header && 
				Parent.Type != SectionType.Footer && 
				Parent.Type != SectionType.Detail)
			{
				throw new InvalidOperationException(Resources.CrossSectionControlsInsertException);
			}

			// A control not yet sited is registered with the report's designer container. An empty
			// name lets the container generate one, and an existing component with the same name
			// throws.
			if (control.Site == null && _parent != null && _parent.Report != null)
			{
				System.ComponentModel.IComponent report = _parent.Report;
				if (report.Site != null)
				{
					IDesignerHost host = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						if (string.Empty == control.Name)
							host.Container.Add(control);
						else
						{
							if (null != host.Container.Components[control.Name])
								throw new System.Exception(String.Format(Resources.ControlsException4, control.Name));

							host.Container.Add(control, control.Name);
						}
					}
				}
				else if (_parent.Report.IsDuplicateName(control) && withNameCheck == true)
					throw new System.Exception(String.Format(Resources.ControlsException4, control.Name));
			}
			else
			{
				System.ComponentModel.IComponent report = _parent.Report;
				if (report != null && report.Site != null)
				{
					IDesignerHost host = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					// The designer is recognised by the site's type name; only that site allows
					// the early return below.
					bool isDesignMode = report.Site.ToString() == "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
					if (host != null && isDesignMode)
					{
						var comp = host.Container.Components[control.Name];
						// Adding a control that is already sited under its own name and already in
						// this list is a no-op, so it is never inserted twice.
						if (comp != null && comp == control && List.Contains(control))
						{
							return;
						}
					}
				}
			}

			control.Parent = _parent;

			// Without a report on the section, the report is taken from the designer's root
			// component, and only when the control has none yet.
			if (_parent.Report != null)
				control.m_theReport = _parent.Report;
			else if (control.m_theReport == null)
			{
				IDesignerHost host = _parent.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
				control.m_theReport = host?.RootComponent as SectionReport;
			}

			// An index of -1 means append; Insert has already bounds-checked any other index.
			if (index == -1)
			{
				List.Add(control);
			}
			else
			{
				List.Insert(index, control);
			}
		}

		/// <summary>
		/// Adds a new GrapeCity.ActiveReports.SectionReportModel.ARControl object to the GrapeCity.ActiveReports.SectionReportModel.ControlCollection collection.
		/// </summary>
		/// <param name="control">A GrapeCity.ActiveReports.SectionReportModel.ARControl object to add to the GrapeCity.ActiveReports.SectionReportModel.ControlCollection collection.</param>
		public void Add(ARControl control)
		{
			AddInternal(control);
			RaiseChanged();
		}

		/// <summary>
		/// Copies the items into a <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> object.
		/// </summary>
		/// <param name="controls">An array of <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> objects to add to the <b>ControlCollection</b>.</param>
		public void AddRange(ARControl[] controls)
		{
			// The whole array is added before a single Changed event is raised. If one control
			// fails, the controls before it stay added and no event fires; a null array throws
			// here.
			int len = controls.Length;
			for (int i = 0; i < len; ++i)
			{
				ARControl ctrl = controls[i] as ARControl;
				AddInternal(ctrl);
			}

			RaiseChanged();
		}

		/// <summary>
		/// Removes a specified <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object from the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.
		/// </summary>
		/// <param name="control">The <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object to remove from the <b>ControlCollection</b>.</param>
		public void Remove(ARControl control)
		{
			// Removing a control that is not in the collection does nothing and raises no event.
			CheckLock();
			int index = List.IndexOf(control);
			if (-1 == index) return;
			List.RemoveAt(index);
			RaiseChanged();
			// Runs after the list removal so Changed listeners already see the control gone before
			// it leaves the designer container.
			DestroyComponent(control);
		}

		#region hidden for OutputFormatter
		/// <summary>
		/// Removes a specified <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object from the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection without calling Destroy component.
		/// </summary>
		/// <param name="control">The <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object to remove from the <b>ControlCollection</b>.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void RemoveNoDestroy(ARControl control)
		{
			// Same as Remove but leaves the control registered in the designer container.
			CheckLock();
			int index = List.IndexOf(control);
			if (-1 == index) return;
			List.RemoveAt(index);
			RaiseChanged();
		}
		#endregion
		/// <summary>
		/// Removes a <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object at the specified index location from the   <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.
		/// </summary>
		/// <param name="index">The index location of the control to remove from the <b>ControlCollection</b>.</param>
		public void RemoveAt(int index)
		{
			CheckLock();
			// An index at or past Count is ignored; a negative index reaches List and throws
			// there.
			if (index >= List.Count)
			{
				return;
			}
			ARControl control = this.List[index] as ARControl;
			List.RemoveAt(index);
			RaiseChanged();
			DestroyComponent(control);
		}

		/// <summary>
		/// Gets a <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object for the specified index location from the  <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.
		/// </summary>
		/// <param name="index">The index location of the control to get from the <b>ControlCollection</b></param>
		/// <returns>A <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object from the  <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.</returns>
		public ARControl this[int index]
		{
			get
			{
				return this.List[index] as ARControl;
			}
		}

		/// <summary>
		/// Gets a <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object for the specified name of control from the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.
		/// </summary>
		/// <param name="name">The name of the control to get from the <b>ControlCollection</b></param>
		/// <returns>A <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object from the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.</returns>
		public ARControl this[String name]
		{
			get
			{
				// Matching is by exact, case-sensitive name and returns the first match; a missing
				// name throws rather than returning null.
				int num = this.Count;
				for (int i = 0; i < num; ++i)
				{
					ARControl ctrl = (ARControl)List[i];
					if (ctrl.Name == name)
					{
						return ctrl;
					}
				}
				throw new System.ArgumentException(Resources.ControlsException2, Resources.ControlsException3);
			}
		}

		/// <summary>
		/// Removes all items from a <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" />.
		/// </summary>
		public void Clear()
		{
			// The lock is checked before any removal event goes out. Under a designer host OnClear
			// reports the removals, so they are not reported here as well.
			CheckLock();
			bool hosted = _parent != null && _parent.Site != null && _parent.Site.GetService(typeof(IDesignerHost)) is IDesignerHost;
			int num = hosted ? 0 : this.Count;
			for (int i = 0; i < num; ++i)
			{
				ARControl control = this.List[i] as ARControl;
				if (_parent != null)
					_parent.OnControlRemoved(new ARControlEventArgs(control, i));
			}

			List.Clear();
			RaiseChanged();
		}

		/// <summary>
		/// Copies the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> elements to an array of type <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" />, starting at the specified index position.
		/// </summary>
		/// <param name="values">The one-dimensional <b>Array</b> that is the destination of the elements copied from <b>ControlCollection</b>.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(ARControl[] values, int index)
		{
			List.CopyTo(values, index);
		}


		/// <summary>
		/// Inserts a <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> into the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection"  />
		/// at the specified index.
		/// </summary>
		/// <remarks>
		/// <para>All the elements after the insertion point are moved down to
		/// accommodate the new element.</para>
		/// </remarks>
		/// <param name="index">The zero-based index where \c value should be
		/// \inserted.</param>
		/// <param name="control">A <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> to be inserted in the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" />.</param>
		public void Insert(int index, ARControl control)
		{
			// An index equal to Count is allowed and appends.
			int num = this.List.Count;
			if (index < 0 || index > num)
			{
				throw new System.ArgumentException("Index is out of bounds");
			}

			AddInternal(index, control, true);
			RaiseChanged();
		}

		/// <summary>
		/// Brings the control to front
		/// </summary>
		/// <param name="control">Control</param>
		internal void BringToFront(ARControl control)
		{
			// Later items draw on top, so moving a control to the end brings it to the front.
			// Adding before removing keeps the earlier index valid; a control already last raises
			// no event.
			int index = List.IndexOf(control);
			if (-1 != index)
			{
				if (index != List.Count - 1)
				{
					List.Add(control);
					List.RemoveAt(index);
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Copies the items into a <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> object.
		/// </summary>
		/// <param name="control">A <see cref="GrapeCity.ActiveReports.SectionReportModel.ARControl" /> object to locate in the <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" /> collection.</param>
		/// <returns>The index of the control if it exists in the collection; otherwise, -1.</returns>
		public int IndexOf(ARControl control)
		{
			return this.List.IndexOf(control);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the
		/// <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" />.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete(index, value);
			ARControl ctrl = value as ARControl;
			if (ctrl != null)
			{
				// Every inserted control gets a back-reference to this collection and the current
				// style sheet, and the section is told about the new position.
				ctrl.m_parentControls = this;
				if (_styleSheet != null)
				{
					ctrl.SetStyleSheet(_styleSheet);
				}
				if (_parent != null)
					_parent.OnControlAdded(new ARControlEventArgs(ctrl, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes before removing an element from the
		/// <see cref="GrapeCity.ActiveReports.SectionReportModel.ControlCollection" />.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected override void OnRemove(int index, Object value)
		{
			base.OnRemove(index, value);
			if (_parent != null)
				_parent.OnControlRemoved(new ARControlEventArgs(value as ARControl, index));
		}

		/// <summary>
		///  Removes the contents of the collection.
		///  Controls all the removal behavior.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();

			// Count is still the old size here because the items are removed only after OnClear
			// returns, so List[i] is valid.
			int count = Count;
			if (count < 1)
			{
				return;
			}
			else
			{
				// Removal events here fire only when the section is sited in a designer; Clear then
				// leaves them to this method.
				System.ComponentModel.IComponent report = _parent;
				if (report == null || report.Site == null)
				{
					return;
				}
				else
				{
					if (!(report.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host))
					{
						return;
					}
					else
					{
						for (int i = 0; i < count; i++)
						{
							if (_parent != null)
								_parent.OnControlRemoved(new ARControlEventArgs(List[i] as ARControl, i));
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends control to the back
		/// </summary>
		/// <param name="control">Control</param>
		internal void SendToBack(ARControl control)
		{
			int index = List.IndexOf(control);
			if (-1 != index)
			{
				if (0 != index)
				{
					// Index 0 is drawn first, i.e. at the back; a control already there raises no
					// event.
					List.RemoveAt(index);
					List.Insert(0, control);
					RaiseChanged();
				}
			}

		}

		///<summary>
		/// Occurs when the object state is changed
		///</summary>
		public event System.EventHandler Changed
		{
			add
			{
				EventHandler handler;
				EventHandler comparand;

				handler = _validateChange;
				do
				{
					comparand = handler;
					EventHandler value2 = (EventHandler)System.Delegate.Combine(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _validateChange, value2, comparand);
				} while (handler != comparand);
			}
			remove
			{
				EventHandler handler;
				EventHandler comparand;

				handler = _validateChange;
				do
				{
					comparand = handler;
					EventHandler value2 = (EventHandler)System.Delegate.Remove(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _validateChange, value2, comparand);
				} while (handler != comparand);
			}
		}

		#endregion
		#region Persistence
		internal void WriteXml(XmlElement sectionNode)
		{
			for (int i = 0; i < List.Count; i++)
			{
				ARControl control = (ARControl)List[i];
				// Names are verified with the report before each control is written, so every
				// written control has one.
				Parent.Report.VerifyReportComponentName(control);

				XmlElement elemControl = sectionNode.OwnerDocument.CreateElement("Control");
				sectionNode.AppendChild(elemControl);
				((IPersistControl)control).WriteXml(elemControl);
			}
		}

		/// <summary>
		/// Under a designer the control is created through the host so it is sited; a null name
		/// lets the host choose one.
		/// </summary>
		private static ARControl CreateARControl(IDesignerHost host, Type controlType, string controlName)
		{
			ARControl ctrl;
			if (host != null)
			{
				if (controlName != null)
				{
					ctrl = (ARControl)host.CreateComponent(controlType, controlName);
				}
				else
				{
					ctrl = (ARControl)host.CreateComponent(controlType);
				}
			}
			else
			{
				ctrl = (ARControl)Activator.CreateInstance(controlType);
			}
			return ctrl;
		}

		internal void ReadXml(XmlNode sectionNode, SectionReport report)
		{
			IDesignerHost host = null;
			// Despite its name this holds the section, and the change notifications below target
			// the section's Controls property.
			var report1 = _parent;
			IComponentChangeService changeService = null;
			PropertyDescriptor member = null;

			if (report1 != null && report1.Site != null)
			{
				host = report1.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				changeService = report1.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				member = TypeDescriptor.GetProperties(report1)["Controls"];
			}

			if (changeService != null && member != null)
			{
				changeService.OnComponentChanging(report1, member);
			}

			// Loading is set for the whole read and reset in finally, even when a control fails to
			// load.
			if (_parent != null)
				_parent.Loading = true;
			try
			{
				Clear();
				{
					int cnt = sectionNode.ChildNodes.Count;
					for (int i = 0; i < cnt; i++)
					{
						XmlNode currNode = sectionNode.ChildNodes[i];
						// Child nodes other than Control elements, and Control elements with no
						// Type attribute, are skipped.
						if (currNode.Name.CompareTo("Control") == 0)
						{
							XmlNode attrType = currNode.Attributes.GetNamedItem("Type");
							if (attrType != null)
							{
								ARControl ctrl = null;
								string type = attrType.Value;

								string name = null;
								XmlNode attrName = currNode.Attributes.GetNamedItem("Name");
								if (attrName != null && attrName.Value != null && attrName.Value != string.Empty)
								{
									name = attrName.Value;
								}

								// Type names match case-insensitively; AR.Frame loads nothing, and
								// an unknown type becomes a plain ARControl.
								switch (type.ToLower(CultureInfo.InvariantCulture))
								{
									case "ar.frame":
										break;
									case "ar.label":
										ctrl = CreateARControl(host, typeof(Label), name);
										break;
									case "ar.inputfieldtext":
										ctrl = CreateARControl(host, typeof(InputFieldText), name);
										break;
									case "ar.inputfieldcheckbox":
										ctrl = CreateARControl(host, typeof(InputFieldCheckBox), name);
										break;
									case "ar.field":
										ctrl = CreateARControl(host, typeof(TextBox), name);
										break;
									case "ar.checkbox":
										ctrl = CreateARControl(host, typeof(CheckBox), name);
										break;
									case "ar.shape":
										ctrl = CreateARControl(host, typeof(Shape), name);
										break;
									case "ar.pagebreak":
										ctrl = CreateARControl(host, typeof(PageBreak), name);
										break;
									case "ar.subreport":
										ctrl = CreateARControl(host, typeof(SubReport), name);
										break;
									case "ar.line":
										ctrl = CreateARControl(host, typeof(Line), name);
										break;
									case "ar.image":
										ctrl = CreateARControl(host, typeof(Picture), name);
										break;
									case "ar.barcode":
										ctrl = CreateARControl(host, typeof(Barcode), name);
										break;
									case "ar.rtf":
										ctrl = CreateARControl(host, typeof(RichTextBox), name);
										break;
									case "ar.customcontrol":
										ctrl = CreateARControl(host, typeof(CustomControl), name);
										break;
									// These legacy data controls become no control; at most they
									// set the report's data source.
									case "ar.dao":
									// ActiveReports 2 DAO Control
									case "ar.rdo":
									// ActiveReports 2 RDO Control
									case "ar.xml":
									// ActiveReports 2 XML Control
									case "ar.datacontrol":
										// ActiveReports 2 Data Control
										MigrateAR2DataSources(type, currNode, report);
										break;
									case "ar.chartcontrol":
										ctrl = CreateARControl(host, typeof(ChartControl), name);
										ctrl.m_theReport = report;
										break;
									case "ar.oleobject":
									case "ar.ole":
										ctrl = CreateARControl(host, typeof(OleObject), name);
										break;
									case "ar.activex":
									case "ar.reportinfo":
										ctrl = CreateARControl(host, typeof(ReportInfo), name);
										ctrl.m_theReport = report;
										break;
									case "ar.crosssectionbox":
										ctrl = CreateARControl(host, typeof(CrossSectionBox), name);
										break;
									case "ar.crosssectionline":
										ctrl = CreateARControl(host, typeof(CrossSectionLine), name);
										break;
									default:
										if (host != null)
											ctrl = (ARControl)host.CreateComponent(typeof(ARControl));
										else
											ctrl = new ARControl();
										break;
								}
								// A control is added only if its own ReadXml succeeds. The style
								// sheet is applied again after reading, presumably because reading
								// can overwrite style settings.
								if (ctrl != null)
								{
									ctrl.SetStyleSheet(_styleSheet);
									ctrl.m_theReport = report;
									if (((IPersistControl)ctrl).ReadXml(currNode))
									{
										ctrl.SetStyleSheet(_styleSheet);
										Add(ctrl);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				if (_parent != null)
					_parent.Loading = false;
			}

			// Raised only after Loading is cleared; if reading throws, neither this event nor the
			// changed notification runs.
			RaiseChanged();
			if (changeService != null && member != null)
			{
				changeService.OnComponentChanged(report1, member, null, null);
			}
		}

		static void MigrateAR2DataSources(string controlType, XmlNode controlNode, SectionReport report)
		{

			// These checks are case-sensitive, so only the exact spellings AR.XML and
			// AR.DataControl migrate, even though the caller matched the type without regard to
			// case.
			if (controlType == @"AR.XML")
			{
				var fileUrl = new XMLDataSource();
				string controlFileURL = null;
				XmlAttributeReader.ReadString(controlNode, "FileURL", ref controlFileURL);
				fileUrl.FileURL = controlFileURL;

				controlFileURL = null;
				XmlAttributeReader.ReadString(controlNode, "RecordsetPattern", ref controlFileURL);
				fileUrl.RecordsetPattern = controlFileURL;

				// The report's data source is replaced only when at least one attribute was
				// present.
				if (fileUrl.FileURL != null || fileUrl.RecordsetPattern != null)
					report.DataSource = fileUrl;

			}
			else if (controlType == @"AR.DataControl")
			{
				var oleDB = new OleDBDataSource();

				string connectionString = null;
				XmlAttributeReader.ReadString(controlNode, "ConnectionString", ref connectionString);
				oleDB.ConnectionString = connectionString;

				connectionString = null;
				XmlAttributeReader.ReadString(controlNode, "RecordSource", ref connectionString);
				oleDB.SQL = connectionString;

				if (oleDB.ConnectionString != null || oleDB.SQL != null)
					report.DataSource = oleDB;
			}

		}
		#endregion
		#region Internal Methods

		/// <include file='../docs/CommonCollections.xml' path='CommonCollections/SetReport/*'/>
		internal void SetReport()
		{
			foreach (var ctrl in List)
			{
				(ctrl as ARControl).m_theReport = Parent.Report;
			}
		}

		internal void DestroyComponents(IDesignerHost host)
		{
			if (host == null)
			{
				return;
			}
			// Destroys in reverse order so removals by the host do not shift controls still to be
			// visited; without a host nothing happens.
			for (int i = List.Count - 1; i > -1; i--)
			{
				host.DestroyComponent(List[i] as ARControl);
			}
		}
		#endregion
		#region Private methods
		private void DestroyComponent(ARControl control)
		{
			var report0 = _parent?.Report;
			if (report0 == null)
			{
				return;
			}

			var report = report0;
			if (report == null || report.Site == null)
			{
				return;
			}
			// Only under the designer's own site is the control taken out of the container.
			if (report.Site.ToString() != "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite")
			{
				return;
			}

			var host = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}
			// remove from designer's container, so the control is not destroyed and disposed
			if (host.Container.Components[control.Name] != null)
			{
				host.Container.Remove(control);
			}
		}
		#endregion
	}
}
