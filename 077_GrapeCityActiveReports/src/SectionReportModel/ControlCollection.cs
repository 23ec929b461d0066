using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Collection of controls contained in a section of a report.
	/// </summary>
	[DescriptionResource("Desc_ControlCollection")]
	[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.ControlsCollectionTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public class ControlCollection : CollectionBase, IDisposable
	{
		#region Private Members

		/// <summary>
		/// Occurs when the collection has changed.
		/// </summary>
		public event EventHandler Changed;

		internal bool _bShapeLocked = false;
		private Section _parent = null;

		private bool _disposed = false;
		private MivoVia.StyleSheet _styleSheet;
		private int _version;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlCollection"/> class.
		/// </summary>
		/// <param name="section">The section.</param>
		public ControlCollection(Section section)
		{
			_parent = section;
		}

		#endregion

		#region Public Properties

		internal int Version
		{
			get
			{
				return _version;
			}
		}

		internal Section Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				if (_parent != value)
				{
					_parent = value;

					foreach (object ctrl in this)
					{
						((ARControl)ctrl).Parent = _parent;
					}
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Performs the necessary disposable operation of the control.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Performs the actual disposable operation of the control.
		/// </summary>
		/// <param name="disposing">Indicates whether managed or unmanaged resources should be disposed.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A second Dispose call does nothing.
				if (this._disposed)
					return;

				PropertyDescriptor member = null;
				IDesignerHost host = null;
				IComponentChangeService service = null;
				if (null != _parent && null != _parent.Site)
				{
					host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

					service = _parent.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

					member = TypeDescriptor.GetProperties(_parent)["Controls"];
				}

				// Changing and Changed bracket the whole teardown so the designer records it as
				// one change to the Controls property.
				if (null != service)
					service.OnComponentChanging(_parent, member);

				// Controls are released from last to first so removing each one from the list does
				// not shift the indexes still to be visited. With a designer host they are
				// destroyed through it so the designer's container and undo state stay in step.
				for (int count = List.Count - 1; count > -1; --count)
				{
					ARControl ctrl = (ARControl)List[count];
					if (null != host)
						host.DestroyComponent(ctrl);
					else
						ctrl.Dispose();
				}

				if (null != service)
					service.OnComponentChanged(_parent, member, null, null);

				this._disposed = true;
			}
		}

		#endregion

		#region Non Public Methods/Properties
		/// <summary>
		/// While shapes are locked, every add, remove and clear throws with an invalid-report error
		/// code.
		/// </summary>
		private void CheckLock()
		{
			if (_bShapeLocked)
				throw new ReportException(Resources.ControlsException1)
				{
					ErrorCode = ReportProcessingError.InvalidReport
				};
		}

		private void RaiseChanged()
		{
			// Version counts every change, so a reader can tell that the collection moved on since
			// it last looked.
			++_version;
			if (Changed != null)
				Changed(this, null);
		}

		internal void SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			_styleSheet = styleSheet;
			for (int i = 0; i < this.List.Count; i++)
			{
				((ARControl)this.List[i]).SetStyleSheet(_styleSheet);
			}
		}
		#endregion

		#region IList implementation

		/// <summary>
		/// Determines whether the <see cref="ControlCollection"/> contains a specific value.
		/// </summary>
		/// <param name="control">The control.</param>
		[DescriptionResource("Desc_ControlCollection_Contains")]
		public bool Contains(ARControl control)
		{
			return List.Contains(control);
		}
		/// <summary>
		/// Adds the without name check.
		/// </summary>
		/// <param name="control">The control.</param>
		internal void AddWithoutNameCheck(ARControl control)
		{
			AddInternal(-1, control, false);
		}

		private void AddInternal(ARControl control)
		{
			AddInternal(-1, control, true);
		}

		private void AddInternal(int index, ARControl control, bool checkName)
		{
			CheckLock();
			if (control == null)
			{
				throw new Exception(Resources.ControlsException5);
			}

			//if the name is null, we need to throw the exception
			if (control.Name == null)
			{
				throw new Exception(string.Format(Resources.ControlsException1, "null"));
			}
			// Cross-section controls may only sit in Detail, PageHeader or GroupHeader sections;
			// any other section type rejects them before anything is registered.
			if (control is CrossSectionControl && Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.Detail && Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader && Parent.Type != GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader)
			{
				throw new InvalidOperationException(Resources.CrossSectionControlsInsertException);
			}
			if (control.Site == null && _parent != null && _parent.Report != null)
			{
				var report = _parent.Report;
				if (report.Site != null)
				{
					var designerHost = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (designerHost != null)
					{
						// An empty name lets the container generate one; a non-empty name must not
						// already be used by another component in the container, or adding fails.
						if (string.Empty == control.Name)
						{
							designerHost.Container.Add(control);
						}
						else
						{
							if (designerHost.Container.Components[control.Name] != null)
							{
								throw new Exception(string.Format(Resources.ControlsException4, control.Name));
							}
							designerHost.Container.Add(control, control.Name);
						}
					}
				}
				else
				{
					// Without a designer, duplicate names are checked against the whole report,
					// but only when checkName is true; AddWithoutNameCheck skips this.
					if (_parent.Report.IsDuplicateName(control) && checkName)
					{
						throw new Exception(string.Format(Resources.ControlsException4, control.Name));
					}
				}
			}
			else
			{
				var report = _parent.Report;
				if (report != null && report.Site != null)
				{
					var designerHost = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					// Design mode is recognised only by the site's type name; under any other site
					// a control that is already registered and already in the list is not
					// short-circuited and goes on to be added again.
					bool inDesign = report.Site.ToString() == "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite";
					if (designerHost != null && inDesign)
					{
						var c = designerHost.Container.Components[control.Name];
						// A control already sited in the designer and already held here is left as
						// is, so re-adding it does not put a second entry in the list.
						if (c != null && ReferenceEquals(c, control) && List.Contains(control))
							return;
					}
				}
			}

			control.Parent = _parent;
			// A control added to a section not yet attached to a report falls back to the
			// designer's root component, and keeps any report it already had.
			if (_parent.Report != null)
			{
				control.m_theReport = _parent.Report;
			}
			else
			{
				if (control.m_theReport == null)
				{
					IDesignerHost designer = _parent.Site == null ?
						null : _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					control.m_theReport = designer == null ? null : designer.RootComponent;
				}
			}

			// Index -1 means append; Insert has already checked that other indexes lie between 0
			// and Count.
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
		/// Adds the specified <see cref="ARControl"/> to the 
		/// <see cref="ControlCollection"/>.
		/// </summary>
		/// <param name="control">The <see cref="ARControl"/> to add.</param>
		[DescriptionResource("Desc_ControlCollection_Add")]
		public void Add(ARControl control)
		{
			AddInternal(control);
			RaiseChanged();
		}

		/// <summary>
		/// Copies the elements of an array to the end of the <see cref="ControlCollection"/>. 
		/// </summary>
		/// <param name="controls">An array of <see cref="ARControl"/>.</param>
		[DescriptionResource("Desc_ControlCollection_AddRange")]
		public void AddRange(ARControl[] controls)
		{
			for(int i=0;i<controls.Length;i++)
			{
				ARControl control = controls[i];
				AddInternal(control);
			}
			RaiseChanged();
		}

		/// <summary>
		/// Removes a specific item from the <see cref="ControlCollection"/>.
		/// </summary>
		/// <param name="control">The control to remove.</param>
		[DescriptionResource("Desc_ControlCollection_Remove")]
		public void Remove(ARControl control)
		{
			CheckLock();
			int index = List.IndexOf(control);

			if (index == -1)
				return;

			List.RemoveAt(index);

			RaiseChanged();

			// The designer component is removed only after the list entry is gone and listeners
			// have been told.
			DestroyComponent(control);
		}

		/// <summary>
		/// Removes the item in the list with the given reference equality <see cref="ControlCollection"/> without performing the <see cref="IDesignerHost.DestroyComponent(IComponent)"/> operation.
		/// This is useful when you are removing items from a ControlCollection in the case that the control you are removing will immediately be re-added.
		/// </summary>
		/// <param name="control">The control to remove.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.", false)]
		public void RemoveNoDestroy(ARControl control)
		{
			CheckLock();
			int index = List.IndexOf(control);

			if (index == -1)
				return;

			List.RemoveAt(index);

			RaiseChanged();
		}

		/// <summary>
		/// Removes the control at the specified index within the 
		/// <see cref="ControlCollection"/>.
		/// </summary>
		/// <param name="index">The index of the control to remove.</param>
		[DescriptionResource("Desc_ControlCollection_RemoveAt")]
		public void RemoveAt(int index)
		{
			CheckLock();
			// Indexes at or past the end are ignored, but a negative index still reaches the list
			// and throws.
			if (index >= List.Count)
			{
				return;
			}

			ARControl control = List[index] as ARControl;
			List.RemoveAt(index);

			RaiseChanged();

			DestroyComponent(control);
		}

		/// <summary>
		/// Gets the control at the specified indexed location within the 
		/// <see cref="ControlCollection"/>.
		/// </summary>
		[DescriptionResource("Desc_ControlCollection_Item")]
		public ARControl this[int index]
		{
			get	{ return List[index] as ARControl; }
		}

		/// <summary>
		/// Gets the control in <see cref="ControlCollection"/> by its name.
		/// </summary>
		[DescriptionResource("Desc_ControlCollection_Item")]
		public ARControl this[string name]
		{
			get
			{
				int count = Count;
				for (int ctr = 0; ctr < count; ctr++)
				{
					ARControl ctrl = (ARControl)List[ctr];
					if (ctrl.Name == name)
						return ctrl;
				}

				// An unknown name throws instead of returning null.
				throw new ArgumentException(Resources.ControlsException2,
					Resources.ControlsException3);
			}
		}

		/// <summary>
		/// Removes all elements from the <see cref="ControlCollection"/>.
		/// </summary>
		[DescriptionResource("Desc_ControlCollection_Clear")]
		public void Clear()
		{
			// The lock is checked before any removal event goes out. Under a designer host OnClear
			// reports the removals, so they are not reported here as well.
			CheckLock();
			bool hosted = _parent != null && _parent.Site != null && _parent.Site.GetService(typeof(IDesignerHost)) is IDesignerHost;
			for (int i = 0; !hosted && i < Count; i++)
			{
				var current = List[i] as ARControl;
				_parent?.OnControlRemoved(new ARControlEventArgs(current, i));
			}

			List.Clear();
			RaiseChanged();
		}

		/// <summary>
		/// Copies a range of elements from the <see cref="ControlCollection"/> 
		/// to a compatible one-dimensional Array, 
		/// starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(ARControl[] values, int index)
		{
			List.CopyTo(values, index);
		}

		/// <summary>
		/// Inserts a control into the collection at the specific index.
		/// </summary>
		public void Insert(int index, ARControl control)
		{
			int count = List.Count;
			if (index < 0 || index > count)
			{
				throw new ArgumentException("Index is out of bounds");
			}

			AddInternal(index, control, true);
			RaiseChanged();
		}

		/// <summary>
		/// Moves the specified control to the top of the display order.
		/// </summary>
		internal void BringToFront(ARControl ctrl)
		{
			// Appending first and then removing the old slot keeps the index valid, since the old
			// slot lies before the end. The last position is the top of the display order; a
			// control already there raises no change.
			int index = List.IndexOf(ctrl);
			if (-1 != index)
			{
				if (index != List.Count - 1)
				{
					List.Add(ctrl);
					List.RemoveAt(index);
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="ControlCollection"/>.
		/// </summary>
		[DescriptionResource("Desc_ControlCollection_IndexOf")]
		public int IndexOf(ARControl control)
		{
			return List.IndexOf(control);
		}

		#endregion

		#region ICollection implementation


		/// <summary>
		/// Performs additional custom processes after inserting a new element into the 
		/// <see cref="ControlCollection"/> instance.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which to insert value.
		/// </param>
		/// <param name="value">
		/// The new value of the element at index.
		/// </param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			ARControl ctrl = value as ARControl;
			if(ctrl == null) return;
			// Every inserted control points back to this collection and picks up the current style
			// sheet, whichever add path put it here.
			ctrl.m_parentControls = this;

			if (_styleSheet != null)
				ctrl.SetStyleSheet(_styleSheet);

			if(null != _parent)
			{
				_parent.OnControlAdded(new ARControlEventArgs(ctrl, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes when removing elements from 
		/// the <see cref="ControlCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove.</param>
		protected override void OnRemove(int index, object value)
		{
			base.OnRemove (index, value);

			if (null != _parent)
			{
				_parent.OnControlRemoved (new ARControlEventArgs(value as ARControl, index));
			}
		}

		/// <summary>
		/// Performs additional custom processes before clearing the 
		/// contents of the <see cref="ControlCollection"/> instance.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear ();
			int count = Count;
			// Nothing is reported when the section has no site or no designer host.
			if (count < 1)
				return;
			IComponent component = _parent;
			if (component == null || component.Site == null)
				return;
			if (!(component.Site.GetService(typeof (IDesignerHost)) is IDesignerHost))
				return;


			for (int i = 0; i < count; i++)
			{
				if (null != _parent)
				{
					_parent.OnControlRemoved(new ARControlEventArgs(List[i] as ARControl, i));
				}
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Sends the control to back of the display order.
		/// </summary>
		internal void SendToBack(ARControl ctrl)
		{ 
			int index = List.IndexOf(ctrl);
			if(-1 != index)
			{
				// Position 0 is the back of the display order; a control already there raises no
				// change.
				if(0 != index)
				{
					List.RemoveAt(index);
					List.Insert(0, ctrl);
					RaiseChanged();
				}
			}
		}

		internal void WriteXml(XmlElement xmlElement)
		{
			for (int index = 0; index < List.Count; index++)
			{
				ARControl ctrls = (ARControl)List[index];

				// Each control's name is checked against the report before it is written, so the
				// saved XML carries a name the report accepts.
				Parent.Report.VerifyReportComponentName(ctrls);

				XmlElement ctrlsNode = xmlElement.OwnerDocument.CreateElement("Control");
				xmlElement.AppendChild(ctrlsNode);
				((IPersistControl)ctrls).WriteXml(ctrlsNode);
			}
		}

		private static ARControl CreateARControl(IDesignerHost designer, Type controlType, string name)
		{
			ARControl ctrl;
			if (designer != null)
			{
				if (name != null)
				{
					ctrl = (ARControl)designer.CreateComponent(controlType, name);
				}
				else
				{
					ctrl = (ARControl)designer.CreateComponent(controlType);
				}
			}
			else
			{
				ctrl = (ARControl)Activator.CreateInstance(controlType);
			}
			return ctrl;
		}

		internal void ReadXml(XmlNode xmlElement, SectionReport report)
		{
			IDesignerHost host = null;
			IComponent parent = _parent;
			IComponentChangeService service = null;
			PropertyDescriptor member = null;
			if (null != parent && null != parent.Site)
			{
				host = parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

				service = parent.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

				member = TypeDescriptor.GetProperties(parent)["Controls"];
			}

			// The whole load is reported to the designer as one change to the Controls property.
			if (null != service && null != member)
				service.OnComponentChanging(parent, member);

			// Loading stays set for the whole read and is reset in finally, so a failing control
			// still leaves the section out of loading state.
			if (_parent != null)
				_parent.Loading = true;
			try
			{
				// Reading replaces the contents; existing controls are cleared first.
				Clear();
				int nCtrls = xmlElement.ChildNodes.Count;

				for (int index = 0; index < nCtrls; ++index)
				{
					XmlNode ctrlsNode = xmlElement.ChildNodes[index];
					// Only child elements named Control are read; other nodes and Control elements
					// without a Type attribute are skipped.
					if (0 == ctrlsNode.Name.CompareTo("Control"))
					{
						XmlNode ctrlsType = ctrlsNode.Attributes.GetNamedItem("Type");
						if (ctrlsType != null)
						{
							ARControl ctrl = null;
							string strCtrlsType = ctrlsType.Value;
							string name = null;
							XmlNode ctrlName = ctrlsNode.Attributes.GetNamedItem("Name");
							// An empty Name attribute is treated like a missing one, so the
							// designer or the control picks the name.
							if (ctrlName != null && ctrlName.Value != null && ctrlName.Value != string.Empty)
							{
								name = ctrlName.Value;
							}
							// Type names are matched case-insensitively.
							switch (strCtrlsType.ToLower(System.Globalization.CultureInfo.InvariantCulture))
							{
								case "ar.frame":
									// Frame controls are dropped and produce no control.
									continue;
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
								case "ar.dao": // gone in AR2, but used for the migration, so included here.
								case "ar.rdo": // gone in AR2, but used for the migration, so included here.
								case "ar.xml": // gone in AR2, but used for the migration, so included here.
								case "ar.datacontrol":
									// AR2: the data connection information of these
									// controls is moved to a data source of the SectionReport.
									MigrateAR2DataSources(strCtrlsType, ctrlsNode, report);
									// These types yield no control here; ctrl stays null, so
									// nothing is added to the section.
									break;
								case "ar.chartcontrol":
									ctrl = CreateARControl(host, typeof(ChartControl), name);
									ctrl.m_theReport = report;
									break;
								case "ar.oleobject":
								case "ar.ole": // gone in AR2, but used for the migration, so included here.	
									ctrl = CreateARControl(host, typeof(OleObject), name);
									break;
								case "ar.activex": // gone in AR2, but used for the migration, so included here.	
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
								// Unknown types become a plain ARControl, which still reads its
								// own XML below.
								default:
									if (host != null)
									{
										ctrl = (ARControl)host.CreateComponent(typeof(ARControl));
									}
									else
									{
										ctrl = new ARControl();
									}
									break;
							}

							if (ctrl != null)
							{
								// The style sheet is applied before reading so values read from
								// XML are resolved against it, and again afterwards in case
								// reading replaced style data.
								ctrl.SetStyleSheet(_styleSheet);
								ctrl.m_theReport = report;
								// A control whose ReadXml returns false is dropped and never
								// added.
								if (((IPersistControl)ctrl).ReadXml(ctrlsNode))
								{
									ctrl.SetStyleSheet(_styleSheet);
									Add(ctrl);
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
			RaiseChanged();

			if (null != service && null != member)
				service.OnComponentChanged(parent, member, null, null);
		}

		/// <summary>
		/// Moves the data connection information that is stored in the AR2 control and creates the corresponding
		/// AR3 data source object for the SectionReport.
		/// </summary>
		/// <param name="ctrlType">This is the control type read from the AR2 xml file.  It determines what data source to create.</param>
		/// <param name="ctrlsNode">The XML of the AR2 control.</param>
		/// <param name="report">The section report.</param>
		private static void MigrateAR2DataSources(string ctrlType, XmlNode ctrlsNode, SectionReport report)
		{
			// Only the exact type strings AR.XML and AR.DataControl create a data source; other
			// type strings leave the report as it was.
			if (ctrlType == "AR.XML")
			{
				// This control is gone, we read it in for the
				// data connection information and create the
				// corresponding data source.
				XMLDataSource ds = new XMLDataSource();
				string strProperty = null;
				XmlAttributeReader.ReadString(ctrlsNode, "FileURL", ref strProperty);
				ds.FileURL = strProperty;
				strProperty = null;
				XmlAttributeReader.ReadString(ctrlsNode, "RecordsetPattern", ref strProperty);
				ds.RecordsetPattern = strProperty;
				// A data source replaces the report's one only when at least one connection value
				// was present in the XML.
				if (ds.FileURL != null || ds.RecordsetPattern != null)
				{
					report.DataSource = ds;
				}
			}
			else if (ctrlType == "AR.DataControl")
			{
				// This control is gone, we read it in for the
				// data connection information and create the
				// corresponding data source.
				OleDBDataSource ds = new OleDBDataSource();
				string strProperty = null;
				XmlAttributeReader.ReadString(ctrlsNode, "ConnectionString", ref strProperty);
				ds.ConnectionString = strProperty;
				strProperty = null;
				XmlAttributeReader.ReadString(ctrlsNode, "RecordSource", ref strProperty);
				ds.SQL = strProperty;
				if (ds.ConnectionString != null || ds.SQL != null)
				{
					report.DataSource = ds;
				}
			}
		}

		/// <summary>
		/// Sets the report for each control contained in this control collection.
		/// </summary>
		internal void SetReport()
		{
			foreach (ARControl ctrl in List)
			{
				ctrl.m_theReport = Parent.Report;
			}
		}

		/// <summary>
		///  Destroys all of the components in the control collection using the designer host
		///  passed in as a parameter.
		/// </summary>
		/// <param name="designer">The designer.</param>
		internal void DestroyComponents(IDesignerHost designer)
		{
			if (designer == null)
				return;

			// Destroyed from last to first, so indexes stay valid if the host also removes each
			// one from this list.
			for (int index = (List.Count - 1); -1 < index; --index)
				designer.DestroyComponent(List[index] as IComponent);
		}

		// Removes the control from the design container of the report
		// when the report is hosted in the designer.
		private void DestroyComponent(ARControl control)
		{
			if (_parent == null || _parent.Report == null)
			{
				return;
			}

			var component = _parent.Report;

			if(component == null || component.Site == null) return;
			// Container removal happens only under the designer's own site; other hosts keep the
			// component.
			if(component.Site.ToString() != "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite")
				return;
			var service = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if(service == null)
				return;

			// Only a control the container knows by this name is removed from it.
			if (service.Container.Components[control.Name] != null)
			{
				service.Container.Remove(control);
			}
		}

#endregion
	}
}
