using System;
using System.Collections;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	[LocalizedDescription("Desc_ControlCollection")]
	[System.ComponentModel.Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.ControlsCollectionTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof (System.Drawing.Design.UITypeEditor))]
	public class ControlCollection : CollectionBase, IDisposable
	{
		/// <summary>
		/// Event raised when a control is added or removed from the collection.
		/// </summary>
		public event EventHandler Changed;
		internal bool _bShapeLocked;
		private Section _parent;
		private bool _disposed;
		private MivoVia.StyleSheet _styleSheet;
		private int _version;

		/// <summary>
		/// Inititializes a new instance of the <see cref="ControlCollection">CollectionBase</see> class.
		/// </summary>
		public ControlCollection(Section section)
		{
			// Only stores the section; controls already in the list are not re-parented here,
			// unlike the Parent setter.
			this._parent = section;
		}

		/// <summary>
		/// Incremented by every RaiseChanged, so a caller can compare two reads to tell whether the
		/// collection changed in between.
		/// </summary>
		internal int Version
		{
			get
			{
				return this._version;
			}
		}

		internal Section Parent
		{
			get
			{
				return this._parent;
			}
			set
			{
				// Re-parenting runs only on a real change, so assigning the same section again
				// does not touch every control.
				if (this._parent != value)
				{
					this._parent = value;
					foreach (ARControl control in this)
					{
						control.Parent = this._parent;
					}
				}
			}
		}

		/// <summary>
		/// Releases the resources used by this control collection.
		/// </summary>
		public void Dispose() 
		{ 
			Dispose(true); 
		}

		/// <summary>
		/// Releases the resources used by this control collection.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				// A second Dispose returns here, so the designer host never destroys the same
				// controls twice.
				if (this._disposed)
					return;

				// get IComponentChangeService and PropertyDescriptor if possible
				// so undo/redo works, add other sections
				PropertyDescriptor memberDesc = null;
				IDesignerHost designerHost = null;
				IComponentChangeService changeService = null;
				if (this._parent != null && this._parent.Site != null)
				{
					designerHost = this._parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					changeService = this._parent.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					// The "Controls" descriptor of the section lets the changing/changed pair
					// below be recorded as one undoable change.
					PropertyDescriptorCollection propDescs = TypeDescriptor.GetProperties(this._parent);
					memberDesc = propDescs["Controls"];
				}

				// notify of change if possible
				if (changeService != null)
				{
					changeService.OnComponentChanging(this._parent, memberDesc);
				}

				// dispose all components, must do it backwards so fields get disposed properly
				// additional check for Count due to AR91 case where controls already been removed
				for (int i = this.List.Count - 1; i > -1; i--)
				{
					ARControl control = (ARControl)this.List[i];
					if (designerHost != null)
						designerHost.DestroyComponent(control);
					else
						control.Dispose();
				}
				// notify changed
				if (changeService != null)
				{
					changeService.OnComponentChanged(this._parent, memberDesc, null, null);
				}

				// Set only after every control is destroyed; if destruction throws, a later
				// Dispose tries again.
				this._disposed = true;
			}
		}

		private void CheckLock()
		{
			if (this._bShapeLocked)
			{
				throw new ReportException(Resources.ControlsException1) { ErrorCode = ReportProcessingError.InvalidReport };
			}
		}

		/// <summary>
		/// Raised with null event args; handlers must not rely on them.
		/// </summary>
		private void RaiseChanged()
		{
			this._version++;
			if (Changed != null)
			{
				Changed(this, null);
			}
		}

		internal void SetStyleSheet(MivoVia.StyleSheet a)
		{
			this._styleSheet = a;
			int i = 0;
			while (i != this.List.Count)
			{
				ARControl e = (ARControl)this.List[i];
				e.SetStyleSheet(this._styleSheet);
				i++;
			}
		}

		/// <summary>
		/// Determines whether an element is in the collection.
		/// </summary>
		/// <param name="control">The <see cref="ARControl">control</see> object to locate.</param>
		/// <returns>true if the <see cref="ARControl">control</see> is found in the collection; otherwise, false.</returns>
		[LocalizedDescription("Desc_ControlCollection_Contains")]
		public bool Contains(ARControl control)
		{
			return this.List.Contains(control);
		}

		/// <summary>
		/// Skips the duplicate-name check that applies when the report is not hosted in a designer,
		/// for callers that manage names themselves.
		/// </summary>
		internal void AddWithoutNameCheck(ARControl a)
		{
			AddInternal(-1, a, false);
		}

		private void AddInternal(ARControl a)
		{
			AddInternal(-1, a, true);
		}

		/// <summary>
		/// a is the insert position, with -1 meaning append; c enables the duplicate-name check
		/// when there is no designer site.
		/// </summary>
		private void AddInternal(int a, ARControl b, bool c)
		{
			CheckLock();
			if (b == null)
			{
				throw new Exception(Resources.ControlsException5);
			}
			if (b.Name == null)
			{
				throw new Exception(string.Format(Resources.ControlsException1, "null"));
			}

			// Cross-section controls are accepted only in Detail, PageHeader and GroupHeader
			// sections; any other section type throws before anything is changed.
			if (b is CrossSectionControl && this.Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.Detail
				&& this.Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader
				&& this.Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader)
			{
				throw new InvalidOperationException(Resources.CrossSectionControlsInsertException);
			}

			// A control without a site is registered with the report's designer container, which
			// gives it a site and makes it part of undo and naming.
			if (((System.ComponentModel.IComponent)b).Site == null && this._parent != null && this._parent._report != null)
			{
				System.ComponentModel.IComponent root = this._parent._report;
				if (root.Site != null)
				{
					System.ComponentModel.Design.IDesignerHost ifc = root.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
					if (ifc != null)
					{
						// An empty name lets the container generate a unique one; a given name
						// must not already exist in the container.
						if (string.Empty == b.Name)
						{
							ifc.Container.Add(b);
						}
						else
						{
							if (ifc.Container.Components[b.Name] != null)
							{
								throw new Exception(string.Format(Resources.ControlsException4, b.Name));
							}
							ifc.Container.Add(b, b.Name);
						}
					}
				}
				else if (_parent._report.IsDuplicateName(b) && c)
				{
					throw new Exception(string.Format(Resources.ControlsException4, b.Name));
				}

			}
			else
			{
				System.ComponentModel.IComponent root = this._parent._report;
				if (root != null && root.Site != null)
				{
					// sometimes we have double Add call with the same ARControl. 
					// to avoid it, explicitly check that control already added and Site is not changed
					IDesignerHost designerHost = root.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					bool isDesignSite = root.Site.ToString() == "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
					// Only under the designer's own site type: a control that is already sited
					// under its own name and already in this list is ignored, so a repeated Add
					// does not insert it twice.
					if (designerHost != null && isDesignSite)
					{
						IComponent component = designerHost.Container.Components[b.Name];
						if (component != null && component == b && List.Contains(b))
						{
							return;
						}
					}
				}
			}

			// set controls parent 
			b.Parent = this._parent;
			b.m_theReport = _parent._report;

			// add control to the collection
			if (a == -1)
			{
				this.List.Add(b);
			}
			else
			{
				this.List.Insert(a, b);
			}
		}

		/// <summary>
		/// Adds a <see cref="ARControl">control</see> to the collection.
		/// </summary>
		/// <param name="control">The <see cref="ARControl">control</see> to add.</param>
		[LocalizedDescription("Desc_ControlCollection_Add")]
		public void Add(ARControl control)
		{
			AddInternal(control);
			RaiseChanged();
		}

		/// <summary>
		/// Adds an array of <see cref="ARControl">control</see> objects to the collection.
		/// </summary>
		/// <param name="controls">The <see cref="ARControl">control</see> objects to add.</param>
		[LocalizedDescription("Desc_ControlCollection_AddRange")]
		public void AddRange(ARControl[] controls)
		{
			// Controls are added one by one, and Changed fires once for the whole batch. If one
			// add throws, the earlier ones stay in the list without a Changed event.
			for (int i = controls.Length, c = 0; c < i; c++)
			{
				ARControl control = controls[c];
				AddInternal(control);
			}
			RaiseChanged();
		}

		/// <summary>
		/// Removes a <see cref="ARControl">control</see> from the collection.
		/// </summary>
		/// <param name="control">The <see cref="ARControl">control</see> to remove.</param>
		[LocalizedDescription("Desc_ControlCollection_Remove")]
		public void Remove(ARControl control)
		{
			CheckLock();
			int i = this.List.IndexOf(control);
			if (i == -1)
			{
				return;
			}
			// Removal raises Changed before the component is taken out of the designer container.
			this.List.RemoveAt(i);
			RaiseChanged();
			DestroyComponent(control);
		}

		// ActiveReports Web Designer needs to remove a control without destroying it to be able to remove controls from the collection
		// and add again to sort controls
		/// <summary>
		/// <para>Removes a <see cref="ARControl">control</see> from the collection without destroying it.</para>
		/// <para>This method has been deprecated. Use the <see cref="Remove"/> method instead.</para>
		/// </summary>
		/// <param name="control">The <see cref="ARControl">control</see> to remove.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.")]
		public void RemoveNoDestroy(ARControl control)
		{
			// Same as Remove but the control stays alive and sited, so it can be added back, for
			// example to reorder.
			CheckLock();
			int index = this.List.IndexOf(control);
			if (index == -1)
			{
				return;
			}
			this.List.RemoveAt(index);
			RaiseChanged();
		}

		/// <summary>
		/// Removes the <see cref="ARControl">control</see> at the specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the <see cref="ARControl">control</see> to remove.</param>
		[LocalizedDescription("Desc_ControlCollection_RemoveAt")]
		public void RemoveAt(int index)
		{
			CheckLock();
			// An index at or past the end is ignored rather than rejected.
			if (index >= this.List.Count)
			{
				return;
			}
			ARControl control = this.List[index] as ARControl;
			this.List.RemoveAt(index);
			RaiseChanged();
			DestroyComponent(control);
		}

		/// <summary>
		/// Gets the <see cref="ARControl">control</see> at the specified index.
		/// </summary>
		[LocalizedDescription("Desc_ControlCollection_Item")]
		public ARControl this[int index]
		{
			get
			{
				return this.List[index] as ARControl;
			}
		}

		/// <summary>
		/// Gets the control with the specified name. 
		/// </summary>
		[LocalizedDescription("Desc_ControlCollection_Item")]
		public ARControl this[string name]
		{
			get
			{
				int count = this.Count;
				for (int i = 0; i < count; i++)
				{
					ARControl c = (ARControl)this.List[i];
					if (c.Name == name)
					{
						return c;
					}
				}
				// A missing name throws instead of returning null, so callers that probe for a
				// name must use Contains or IndexOf first.
				throw new ArgumentException(Resources.ControlsException2, Resources.ControlsException3);
			}
		}

		/// <summary>
		/// Removes all the controls from the collection.
		/// </summary>
		[LocalizedDescription("Desc_ControlCollection_Clear")]
		public void Clear()
		{
			// D1620. Under a designer host OnClear reports the removals, so they are not reported
			// here as well.
			CheckLock();
			bool hosted = this._parent != null && this._parent.Site != null && this._parent.Site.GetService(typeof(IDesignerHost)) is IDesignerHost;
			for (int i = 0; !hosted && i < this.Count; i++)
			{
				ARControl control = this.List[i] as ARControl;
				if (this._parent != null)
				{
					this._parent.OnControlRemoved(new ARControlEventArgs(control, i));
				}
			}

			this.List.Clear();
			RaiseChanged();
		}

		/// <summary>
		/// Copies the elements of the collection to an array, starting at a particular array index.
		/// </summary>
		/// <param name="values">The array is the destination of the copy.</param>
		/// <param name="index">The index in the values array at which to begin copying.</param>
		public void CopyTo(ARControl[] values, int index)
		{
			this.List.CopyTo(values, index);
		}
		
		/// <summary>
		/// Inserts a <see cref="ARControl">control</see> into the collection at the specified index.
		/// </summary>
		/// <param name="index">The location to insert the <see cref="ARControl">control</see>.</param>
		/// <param name="control">The <see cref="ARControl">control</see> to insert at the specified index.</param>
		public void Insert(int index, ARControl control)
		{
			int c = this.List.Count;
			// index equal to Count is allowed and appends at the end.
			if (index < 0 || index > c)
			{
				throw new ArgumentException("Index is out of bounds");
			}
			AddInternal(index, control, true);
			RaiseChanged();
		}

		internal void BringToFront(ARControl a)
		{
			int i = this.List.IndexOf(a);
			if (i != -1)
			{
				// Already last means already in front, so nothing changes and Version is not
				// bumped.
				if (i != this.List.Count - 1)
				{
					// Appending first and then removing the old slot moves the control to the end.
					// Removing at i is correct because i is below the old last index. For [A,B,C]
					// with A: [A,B,C,A], then RemoveAt(0) gives [B,C,A].
					this.List.Add(a);
					this.List.RemoveAt(i);
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Searches for the specified <see cref="ARControl">control</see> and returns the zero-based index in the collection.
		/// </summary>
		/// <param name="control">The <see cref="ARControl">control</see> to locate in the collection.</param>
		/// <returns>The zero-based index in the collection, or -1 if the <see cref="ARControl">control</see> is not found.</returns>
		[LocalizedDescription("Desc_ControlCollection_IndexOf")]
		public int IndexOf(ARControl control)
		{
			return this.List.IndexOf(control);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the CollectionBase instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
             
			ARControl control = value as ARControl;
			if (control == null)
			{
				return;
			}
			// Back-reference from the control to the collection that holds it, set on every
			// insert, including Add, Insert and ReadXml.
			control.m_parentControls = this;
			// for pg:2050 
			if (this._styleSheet != null)
			{
				control.SetStyleSheet(this._styleSheet);
			}

			if (this._parent != null)
			{
				this._parent.OnControlAdded(new ARControlEventArgs(control, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes when removing a value from the CollectionBase instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
			if (this._parent != null)
			{
				this._parent.OnControlRemoved(new ARControlEventArgs(value as ARControl, index));
			}
		}
		
		/// <summary>
		/// Performs additional custom processes after clearing the contents of the CollectionBase instance.
		/// </summary>
		protected override void OnClear()
		{
			// CollectionBase calls OnClear before the items are removed, so Count and List still
			// hold the controls here.
			base.OnClear();
			int c = this.Count;
			if (c < 1)
			{
				return;
			}
			IComponent root = this._parent;
			if (root == null || root.Site == null)
			{
				return;
			}
			System.ComponentModel.Design.IDesignerHost ifc = root.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			if (ifc == null)
			{
				return;
			}
			// Removal notices here are sent only when the section is hosted in a designer.
			for (int i = 0; i < c; i++)
			{
				if (this._parent != null)
				{
					this._parent.OnControlRemoved(new ARControlEventArgs(this.List[i] as ARControl, i));
				}
			}
			
		}
		
		internal void SendToBack(ARControl a)
		{
			int i = this.List.IndexOf(a);
			if (i != -1)
			{
				// Already first means already at the back; no change and no version bump.
				if (i != 0)
				{
					this.List.RemoveAt(i);
					this.List.Insert(0, a);
					RaiseChanged();
				}
			}
		}

		internal void WriteXml(XmlElement a)
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				ARControl c = (ARControl)this.List[i];
				// Each control's name is checked against the report before it is written, so saved
				// names follow the report's naming rules.
				Parent._report.VerifyReportComponentName(c);
				XmlElement childElement = a.OwnerDocument.CreateElement("Control");
				a.AppendChild(childElement);
				((GrapeCity.ActiveReports.Controls.Design.IPersistControl) c).WriteXml(childElement);
			}
		}

		private static ARControl CreateARControl(IDesignerHost a, Type b, string c)
		{
			ARControl ret;
			if (a != null)
			{
				// With a host, the component is created sited and named; a null name lets the host
				// choose one. Without a host, a plain instance is created.
				if (c != null)
				{
					ret = (ARControl)a.CreateComponent(b, c);
				}
				else
				{
					ret = (ARControl)a.CreateComponent(b);
				}
			}
			else
			{
				ret = (ARControl)Activator.CreateInstance(b);
			}
			return ret;
		}

		internal void ReadXml(XmlNode a, SectionReport b)
		{
			IDesignerHost ifc = null;
			IComponent root = this._parent;
			IComponentChangeService changeService = null;
			PropertyDescriptor memberDesc = null;
			if (root != null && root.Site != null)
			{
				ifc = root.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				changeService = root.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				PropertyDescriptorCollection propDescs = TypeDescriptor.GetProperties(root);
				memberDesc = propDescs["Controls"];
			}
			// notify of change if possible
			if (changeService != null && memberDesc != null)
			{
				changeService.OnComponentChanging(root, memberDesc);
			}
			// controls are not now ready to be initialized for measure. loading = true
			if (this._parent != null)
				this._parent.Loading = true;
			try
			{
				// Existing controls are dropped first; reading replaces the collection rather than
				// merging into it.
				Clear();
				int count = a.ChildNodes.Count;
				string type;
				XmlNode node, nodePropVal;
				ARControl control;
				for (int i = 0; i < count; i++)
				{
					nodePropVal = a.ChildNodes[i];
					// Only "Control" elements with a Type attribute are read; anything else is
					// skipped silently.
					if (nodePropVal.Name.CompareTo("Control") != 0)
					{
						continue;
					}
					node = nodePropVal.Attributes.GetNamedItem("Type");
					if (node == null)
					{
						continue;
					}
					control = null;
					type = node.Value;
					string ctlName = null;
					XmlNode nodeName = nodePropVal.Attributes.GetNamedItem("Name");
					// An empty Name is treated as no name, so the designer generates one instead
					// of registering an empty string.
					if (nodeName != null && nodeName.Value != null && nodeName.Value != string.Empty)
					{
						ctlName = nodeName.Value;
					}

					// Type names are compared lower-cased with the invariant culture, so
					// "AR.Label" and "ar.label" map to the same class.
					switch (type.ToLower(CultureInfo.InvariantCulture))
					{
						// Frame entries produce no control and are dropped from the loaded layout.
						case ("ar.frame"):
							// Frame control is removed, just ignore it
							continue;
						case ("ar.label"):
							control = CreateARControl(ifc, typeof(Label), ctlName);
							break;
                        case ("ar.inputfieldtext"):
                            control = CreateARControl(ifc, typeof(InputFieldText), ctlName);
                            break;
                        case ("ar.inputfieldcheckbox"):
                            control = CreateARControl(ifc, typeof(InputFieldCheckBox), ctlName);
                            break;
						case ("ar.field"):
							control = CreateARControl(ifc, typeof(TextBox), ctlName);
							break;
						case ("ar.checkbox"):
							control = CreateARControl(ifc, typeof(CheckBox), ctlName);
							break;
						case ("ar.shape"):
							control = CreateARControl(ifc, typeof(Shape), ctlName);
							break;
						case ("ar.pagebreak"):
							control = CreateARControl(ifc, typeof(PageBreak), ctlName);
							break;
						case ("ar.subreport"):
							control = CreateARControl(ifc, typeof(SubReport), ctlName);
							break;
						case ("ar.line"):
							// the control name in 8.0 is AR.Line but the type no ControlLocalizedName 
							control = CreateARControl(ifc, typeof(Line), ctlName);
							break;
						case ("ar.image"):
							control = CreateARControl(ifc, typeof(Picture), ctlName);
							break;
						case ("ar.barcode"):
							control = CreateARControl(ifc, typeof(Barcode), ctlName);
							break;
						case ("ar.rtf"):
							control = CreateARControl(ifc, typeof(RichTextBox), ctlName);
							break;
						case ("ar.customcontrol"):
							control = CreateARControl(ifc, typeof(CustomControl), ctlName);
							break;

						// These legacy entries are turned into the report's data source instead of
						// becoming controls.
						case ("ar.dao"):
						case ("ar.rdo"):
						case ("ar.xml"):
						case ("ar.datacontrol"):
							MigrateAR2DataSources(type, nodePropVal, b);
							continue;
						case ("ar.chartcontrol"):
							control = CreateARControl(ifc, typeof(ChartControl), ctlName);
							control.m_theReport = b;
							break;
						case ("ar.oleobject"):
						case ("ar.ole"):
							control = CreateARControl(ifc, typeof(OleObject), ctlName);
							break;
						case ("ar.activex"):
						case ("ar.reportinfo"):
							control = CreateARControl(ifc, typeof(ReportInfo), ctlName);
							control.m_theReport = b;
							break;
						case ("ar.crosssectionbox"):
							control = CreateARControl(ifc, typeof(CrossSectionBox), ctlName);
							break;
						case ("ar.crosssectionline"):
							control = CreateARControl(ifc, typeof(CrossSectionLine), ctlName);
							break;
						// Unknown type names still load, as a base ARControl, so their element's
						// data is read rather than skipped.
						default:
							if (ifc != null)
							{
								control = (ARControl)ifc.CreateComponent(typeof(ARControl));
							}
							else
							{
								control = new ARControl();
							}
							break;
					}
					if (control != null)
					{
						// The style sheet is applied before ReadXml so styled properties resolve
						// while reading, and again afterwards so it wins over anything the read
						// changed.
						control.SetStyleSheet(_styleSheet);
						control.m_theReport = b;
						// A control whose ReadXml returns false is not added. With a designer it
						// was still created through the host.
						if (((GrapeCity.ActiveReports.Controls.Design.IPersistControl) control).ReadXml(nodePropVal))
						{
							control.SetStyleSheet(this._styleSheet);
							Add(control);
						}
					}
				}
			}
			finally
			{
				if (this._parent != null)
					this._parent.Loading = false;
			}

			// One Changed for the whole load, on top of the one each Add raised.
			RaiseChanged();
			// notify change if possible
			if (changeService != null && memberDesc != null)
			{
				changeService.OnComponentChanged(root, memberDesc, null, null);
			}
		}

		private static void MigrateAR2DataSources(string type, XmlNode node, SectionReport b)
		{
			// Type is compared case-sensitively here, so only the exact spellings "AR.XML" and
			// "AR.DataControl" produce a data source; other spellings leave the report unchanged.
			if (type == "AR.XML")
			{
				XMLDataSource dataSource = new XMLDataSource();
				string prop = null;
				PropertyNames2.ReadString(node, "FileURL", ref prop);
				dataSource.FileURL = prop;
				prop = null;
				PropertyNames2.ReadString(node, "RecordsetPattern", ref prop);
				dataSource.RecordsetPattern = prop;

				// A data source is assigned only if at least one property was present. A later
				// entry of either kind replaces an earlier one.
				if (dataSource.FileURL != null || dataSource.RecordsetPattern != null)
					b.DataSource = dataSource;
			}
			else if (type == "AR.DataControl")
			{
				OleDBDataSource dataSource = new OleDBDataSource();
				string prop = null;
				PropertyNames2.ReadString(node, "ConnectionString", ref prop);
				dataSource.ConnectionString = prop;
				prop = null;
				PropertyNames2.ReadString(node, "RecordSource", ref prop);
				dataSource.SQL = prop;

				if (dataSource.ConnectionString != null || dataSource.SQL != null)
					b.DataSource = dataSource;
			}
		}

		internal void SetReport()
		{
			foreach (ARControl control in this.List)
			{
				control.m_theReport = Parent._report;
			}
		}

		internal void DestroyComponents(IDesignerHost p)
		{
			if (p == null)
			{
				return;
			}
			
			// Backwards for the same reason as in Dispose: destroying may remove the control from
			// this list.
			for (int i = this.List.Count - 1; i > -1; i--)
			{
				// avoids a crash when a section with controls is deleted
				p.DestroyComponent(this.List[i] as ARControl);
			}
		}


		private void DestroyComponent(ARControl a)
		{
			if (this._parent == null || this._parent._report == null)
			{
				return;
			}
			// avoids a crash when a section with controls is deleted
			IComponent root = this._parent._report;
			if (root == null || root.Site == null)
			{
				return;
			}
			bool isDesignSite = root.Site.ToString() == "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
			if (!isDesignSite)
			{
				return;
			}
			System.ComponentModel.Design.IDesignerHost ifc = root.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			if (ifc == null)
			{
				return;
			}
			// avoids a crash after a shape control is deleted
			if (ifc.Container.Components[a.Name] != null)
			{
				ifc.Container.Remove(a);
			}
		}
	}
}
