using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents a custom control on a ActiveReports <see cref="Section">Section</see>.
	/// </summary>
	[LocalizedDescription("Desc_CustomControl")]
	[LocalizedDisplayName("CustomControlDisplayName")]
	public sealed class CustomControl : ARControl, IPersistControl, IRenderableItem, ISupportInitialize
	{
		//Control's type
		public CustomControl(Type type)
			: this()
		{
			_type = type;
			_isDerivedFromARControl = _type != null && _type.IsSubclassOf(typeof(ARControl));
			if (_type == null)
				return;
			_control = CreateControl(_type);
		}

		/// <summary>
		/// Initializes a new instance of the CustomControl class.
		/// </summary>
		public CustomControl()
		{
			m_size = new SizeF(2f, 1.5f);
		}

		#region Properties
		/// <summary>
		/// Gets or sets the CLR type of the custom control.
		/// </summary>
		/// <value><see cref="CustomControl"/> type to use.</value>
		/// <remarks>
		/// You must set this property only if you need to display the custom control without <b>ActiveReports</b> engine;
		/// otherwise setting the TypeName is enough.
		/// </remarks>
		/// <example>The code below is a sample of setting a type to render it without the report engine.
		/// <code lang="CS">
		///   myCustomControl.Type = typeof(GrapeCity.ActiveReports.Controls.Barcode);
		/// </code>
		/// </example>
		public Type Type
		{
			get { return _type; }

			set
			{
				_type = value;
				_isDerivedFromARControl = _type != null && _type.IsSubclassOf(typeof(ARControl));
				if (_type == null)
					return;
				_control = CreateControl(_type);
			}
		}

		/// <summary>
		/// Gets or sets the name of the custom control.
		/// </summary>
		/// <value>The name of the custom control.</value>
		/// <remarks>This property is used by the report engine to store the control type.</remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeName
		{
			get { return _controlType; }

			set
			{
				if (_controlType != value)
				{
					_controlType = value;
				}
			}
		}

		/// <summary>
		/// Determines when to serialize the TypeName property.
		/// </summary>
		/// <returns>
		/// <b>True</b>, if the Name property needs to be serialized in the designer; otherwise, <b>false</b>.
		/// </returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTypeName()
		{
			if (_type == null)
				if (_controlType != null)
					return true;
			return false;
		}

		/// <summary>
		/// Gets the full name of the custom control.
		/// </summary>
		/// <value>The name of the custom control.</value>
		/// <remarks>This property is used by the report engine to store the control type.</remarks>
		/// <example>
		///		<code lang="CS">
		///			ctrl.TypeAssemblyName = "SOLDENIX.ActiveReports.Web.Design.Barcode, SOLDENIX.ActiveReports.Web.Design, SOLDENIX.ActiveReports.Web.Design";
		///		</code>
		/// </example>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeAssemblyName
		{
			get { return _fullName; }

			set
			{
				if (_fullName != value)
				{
					_fullName = value;
				}
			}
		}

		/// <summary>
		/// Determines when to serialize the fullname property.
		/// </summary>
		/// <returns>
		/// <b>True</b>, if the FullName property needs to be serialized in the designer; otherwise, <b>false</b>.
		/// </returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTypeAssemblyName()
		{
			if (_type == null)
				if (_fullName != null)
					return true;
			return false;
		}

		/// <summary>
		/// Returns an instance of control on custom control.
		/// </summary>
		[Browsable(false)]
		[LocalizedDescription("Desc_CustomControl_Control")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Control
		{
			get { return _control; }
		}

		/// <summary>
		/// Gets or sets the type of image used to render the control.
		/// </summary>
		/// <value>Specifies the report item rendering method. The default value is Metafile.</value>
		/// <remarks>You cannot export objects rendered as bitmaps to vector formats such as PDF.</remarks>
		[DefaultValue(ImageTypes.Metafile)]
		public ImageTypes ImageType
		{
			get { return _imageType; }

			set
			{
				if (_imageType != value)
				{
					_imageType = value;
				}
			}
		}

		#endregion Properties

		void IRenderableItem.NewIdentity(int cookie)
		{
			// on child clone copy _control property should be null since we can not create link between
			// cloned copy to original report component by memento.
			// set _control to null for first time on child since memento stream play directly to _identityMap.
			// once memento.Identity match the newInstanceID - recreate the control.
			// keep it while idle, recreate problem on clone.
			if (_instanceCounter != 0)
			{
				_control = null;
				_isDerivedFromARControl = false;
				if (_type != null)
				{
					_control = CreateControl(_type);
					_isDerivedFromARControl = _type.IsSubclassOf(typeof(ARControl));
				}
			}

			_instanceCounter++;
			_currentInstanceID = _instanceCounter;
		}

		private object CreateControl(Type type)
		{
			try
			{
				return SectionReport.WinFormsService?.CreateControl(type, Size);
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal override void InternalSizeChanged()
		{
			base.InternalSizeChanged();
			if (_control == null)
				return;
			if (_isDerivedFromARControl)
				((ARControl)_control).Size = Size;
			else
				SetProperty(_control, "Size", new Size((int)(Size.Width * 96), (int)(Size.Height * 96)));
		}

		//Sets the property using reflection
		public static void SetProperty(object obj, string propertyName, object val)
		{
			try
			{
				PropertyInfo pi = obj.GetType().GetProperty(propertyName);
				if (pi != null)
					pi.SetValue(obj, val);

			}
			catch (Exception) { }
		}
		/// <summary>
		/// Parses the assembly name.
		/// </summary>
		/// <param name="asmName">Name of the asm.</param>
		/// <param name="name">The name.</param>
		/// <param name="version">The version.</param>
		/// <param name="publickey">The publickey.</param>
		private static void ParseAssemblyName(string asmName, out string name, out string version, out string publickey)
		{
			version = "";
			publickey = "";
			// attempt to parse the type out of the Type name

			int ix = asmName.IndexOf(",");
			if (ix == -1)
			{
				name = asmName;
				return;
			}
			name = asmName.Substring(0, ix);
			string st = asmName.Substring(ix + 1);
			ix = st.IndexOf("Version");
			if (ix != -1)
			{
				version = st.Substring(ix + 7);
				ix = version.IndexOf("=");
				version = version.Substring(ix + 1);
				ix = version.IndexOf(",");
				if (ix == -1)
				{
					version = version.Trim();
					return;
				}
				version = version.Substring(0, ix).Trim();
				ix = st.IndexOf("PublicKeyToken");
				if (ix != -1)
				{
					publickey = st.Substring(ix + 14);
					ix = publickey.IndexOf("=");
					publickey = publickey.Substring(ix + 1);
					ix = publickey.IndexOf(",");
					if (ix != -1)
					{
						publickey = publickey.Substring(0, ix);
					}
					publickey = publickey.Trim().ToUpper(CultureInfo.InvariantCulture);
				}
			}

		}
		#region Render

		/// <summary>
		/// Gets the type of the control.
		/// </summary>
		/// <value>The type of the control.</value>
		protected override ControlType ControlType
		{
			get
			{
				return ControlType.Custom;
			}
		}

		void IRenderableItem.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			if (_control == null)
				return;

			if(_isDerivedFromARControl)
				((IRenderableItem)_control).Render(page, pageOffset, startPos, endPos);
			else if (SectionReport.CustomControlRenderer != null)
			{
				try
				{
					SectionReport.CustomControlRenderer.Render(page, this, pageOffset, startPos, endPos, ReportUtilities.IsFullTrust);
				}
				catch (Exception ex)
				{
					RectangleF bounds = new RectangleF(m_location, m_size);
					bounds.Offset(pageOffset);
					//Clear;
					page.CharacterSpacing = 0;
					page.LineSpacing = 0;
					page.TextAngle = 0;
					page.TextRenderHint = TextRenderHint.None;
					page.VerticalTextAlignment = VerticalTextAlignment.Top;
					page.VerticalText = false;
					page.RightToLeft = false;
					page.WrapMode = WrapMode.WordWrap;
					page.TextAlignment = TextAlignment.Left;
					page.BackColor = Color.White;
					page.FillRect(bounds);
					page.Font = new GrapeCity.ActiveReports.Document.Drawing.Font("Arial", 10);
					page.ForeColor = Color.Black;
					page.DrawText(ex.Message + "\n\r" + ex.StackTrace, bounds);
				}
			}
		}

		#endregion Render

		#region XML
		/// <summary>
		/// Write Specific object attributes and child nodes
		/// </summary>
		protected override bool WriteXml(System.Xml.XmlElement controlNode)
		{
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.CustomControl");
			if (!base.WriteXml(controlNode))
				return false;

			if (_controlType != null)
				ReportUtilities.WriteStringAttr(controlNode, "ControlType", _controlType);
			else if (_type != null)
				ReportUtilities.WriteStringAttr(controlNode, "ControlType", _type.FullName);

			if (_fullName != null)
				ReportUtilities.WriteStringAttr(controlNode, "Assembly", _fullName);
			else if (_type != null)
				ReportUtilities.WriteStringAttr(controlNode, "Assembly", _type.Assembly.FullName);

			ReportUtilities.WriteI4Attr(controlNode, "ImageType", (int)_imageType);

			return true;
		}

		//IPersistControl
		/// <summary>
		/// Reads the control.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		bool IPersistControl.ReadXml(System.Xml.XmlNode controlNode)
		{
			if (!ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			string controlTypeName = null;
			PropertyNames2.ReadString(controlNode, "ControlType", ref controlTypeName);

			if (controlTypeName == null)
			{
				RaiseOnComponentChanged();
				return false;
			}
			string assemblyName = null;

			PropertyNames2.ReadString(controlNode, "Assembly", ref assemblyName);
			if (assemblyName == null)
			{
				RaiseOnComponentChanged();
				return false;
			}

			object control = null;

			try
			{
				control = Assembly.Load(assemblyName).CreateInstance(controlTypeName);
			}
			catch (Exception ex)
			{
				Console.Write(ex.ToString());
				try
				{
					control = AppDomain.CurrentDomain.Load(assemblyName).CreateInstance(controlTypeName);
				}
				catch (Exception ex1)
				{
					Console.Write(ex1.ToString());
					try
					{
						control = Assembly.LoadWithPartialName(assemblyName).CreateInstance(controlTypeName);
					}
					catch (Exception ex2)
					{
						Console.Write(ex2.ToString());
					}
				}
			}

			if (control == null)
			{
				_fullName = assemblyName;
				_controlType = controlTypeName;
				RaiseOnComponentChanged();
				return true;
			}

			_fullName = null;
			_controlType = null;
			_type = control.GetType();
			if (_type != null)
			{
				_isDerivedFromARControl = _type.IsSubclassOf(typeof(ARControl));
				_control = CreateControl(_type);
			}

			int val = 0;
			PropertyNames2.ReadInt32(controlNode, "ImageType", ref val);
			_imageType = (ImageTypes)val;

			RaiseOnComponentChanged();
			return true;
		}

		#endregion XML

		#region IQuickAccess

		private readonly IDictionary<int, object> _identityMap = new Dictionary<int, object>();

		void IRenderableItem.QuickSave(System.IO.BinaryWriter writer)
		{
			writer.Write(_currentInstanceID);
			if (!_identityMap.ContainsKey(_currentInstanceID))
				_identityMap[_currentInstanceID] = _control;
			writer.Write((int)_imageType);
		}

		void IRenderableItem.QuickLoad(System.IO.BinaryReader reader)
		{
			_currentInstanceID = reader.ReadInt32();
			_identityMap.TryGetValue(_currentInstanceID, out _control);
			_imageType = (ImageTypes)reader.ReadInt32();
		}

		#endregion IQuickAccess

		#region ISupportInitialize interface implementation

		private bool _initialized = true;

		public void BeginInit()
		{
			_initialized = false;
		}
		public void EndInit()
		{
			_initialized = true;

			if (_type == null)
			{
				if (_fullName != null)
				{
					if (_controlType != null)
					{
						object control;

						ParseAssemblyName(_fullName, out string name, out string version, out string publickey);

						try
						{
							Assembly.GetExecutingAssembly();
							control = Assembly.Load(_fullName).CreateInstance(_controlType);
						}
						catch (Exception)
						{
							try
							{
								control = AppDomain.CurrentDomain.Load(_fullName).CreateInstance(_controlType);
							}
							catch (Exception)
							{
								try
								{
									control = Assembly.LoadWithPartialName(_fullName).CreateInstance(_controlType);
								}
								catch (Exception)
								{
									control = null;
								}
							}
						}

						if (control != null)
						{
							_type = control.GetType();
							_control = CreateControl(_type);
						}
					}
				}
			}
		}
		#endregion

		private bool _isDerivedFromARControl;
		//Used to track recyling/new request from Memento by _currentInstanceID
		// to re-use the _control (existing from current instance) or
		// control needs to recreate(for new instance).
		// that is reset _control only if _CurrentInstanceID > _instanceCounter.
		private int _instanceCounter;
		private int _currentInstanceID;
		private ImageTypes _imageType;

		private bool _disposed;
		private Type _type;
		private string _fullName;
		private string _controlType;
		private object _control;

		#region IDisposable Members
		/// <summary>
		/// Releases the unmanaged resources used by the CustomControl and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					var set = new HashSet<object>(_identityMap.Values);
					set.Add(_control);

					if (SectionReport.WinFormsService != null)
						Array.ForEach(set.ToArray(), SectionReport.WinFormsService.DestroyControl);

					_identityMap.Clear();
					_control = null;
				}
				base.Dispose(disposing);
				_disposed = true;
			}
		}
		#endregion
	}
}
