using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using Font=GrapeCity.ActiveReports.Document.Drawing.Font;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	#region CustomControl
	/// <summary>
	/// A custom .NET control that can be placed on a section.
	/// </summary>
	[DescriptionKey("Desc_CustomControl")]
	[DisplayNameKey("CustomControlDisplayName")]
	public sealed class CustomControl : ARControl, IPersistControl, IRenderableControl, ISupportInitialize
	{
		#region Privates
		private Type _type;
		private string _fullName;

		private string _controlType;
		private object _control;

		#endregion

		#region Construction
		/// <summary>
		/// Custom control initialization with specified .NET control type.
		/// </summary>
		/// <param name="type">The type of the .NET control to host.</param>
		public CustomControl(Type type) : this()
		{
			_type = type;
			if(_type == null)
				return;
			_control = CreateControl(_type);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomControl"/> class.
		/// </summary>
		public CustomControl() 
		{
			m_size = new SizeF(2, 1.5f);
		}
		#endregion

		#region Custom Control Referencies

		/// <summary>
		/// Gets or sets an instance of the custom .NET control class.
		/// </summary>
		public Type Type
		{
			get => _type; 
			set
			{
				_type = value;
				if(_type == null)
					return;
				_control = CreateControl(_type);
			}
		}

		/// <summary>
		/// Gets or sets a string that represents 'CustomControl.Type' member  used for
		/// serialization purposes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeName
		{
			get => _controlType;
			set
			{
				if(_controlType != value)
				{
					_controlType = value;
				}
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="TypeName"/> property should be serialized.
		/// </summary>
		/// <returns><b>true</b> if the type is unresolved and a type name is stored; otherwise, <b>false</b>.</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTypeName()
		{
			if(_type == null)
			{
				if(_controlType != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets or sets a string that represents 'CustomControl.Type.Assembly.FullName' member used
		/// for serialization purposes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeAssemblyName
		{
			get => _fullName;
			set
			{
				if(_fullName != value)
				{
					_fullName = value;
				}
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="TypeAssemblyName"/> property should be serialized.
		/// </summary>
		/// <returns><b>true</b> if the type is unresolved and an assembly name is stored; otherwise, <b>false</b>.</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTypeAssemblyName()
		{
			if(_type == null)
			{
				if(_fullName != null)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets or sets an instance of the custom .NET control.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_CustomControl_Control")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Control => _control;

		#region IRenderableControl Implementation

		void IRenderableControl.NewIdentity(int cookie)
		{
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

			++_instanceCounter;
			_currentInstanceID = _instanceCounter;
		}

		private bool _isDerivedFromARControl;
		private int _instanceCounter;
		private int _currentInstanceID;
		private readonly IDictionary<int, object> _identityMap = new Dictionary<int, object>();

		#endregion
		#endregion

		/// <summary>
		/// Gets or sets the instance of the image type in the output.
		/// </summary>
		[DefaultValue(typeof(ImageTypes), "Metafile")]
		public ImageTypes ImageType 
		{
			get => _imageType;
			set
			{
				if(_imageType != value)
				{
					_imageType = value;
				}
			}
		}

		private object CreateControl(Type type)
		{
			try
			{
				return SectionReport.WinFormsService?.CreateControl(type, Size);
			}
			catch(Exception)
			{
				return null;
			}
		}

		internal override void InternalSizeChanged()
		{
			base.InternalSizeChanged ();
			if(_control == null)
				return;

			if(_isDerivedFromARControl ) 
			{
				((ARControl)_control).Size = Size;
			}
			else
			{
				SetProperty(_control, "Size", new Size((int)(Size.Width * 96), (int)(Size.Height * 96)));
			}
		}
		/// <summary>
		/// Sets a property for the object using reflection.
		/// </summary>
		/// <param name="obj">The object to reflect upon.</param>
		/// <param name="propertyName">The property to assign a value to.</param>
		/// <param name="val">The value to assign to the property.</param>
		public static void SetProperty(object obj, string propertyName, object val)
		{
			try
			{
				PropertyInfo pInfo = obj.GetType().GetProperty(propertyName);
				if(pInfo != null)
					pInfo.SetValue(obj, val);
			}
			catch(Exception)
			{
			}
		}
		private static void ParseAssemblyName(string asmName, out string name, out string version, out string publickey)
		{
			version = "";
			publickey = "";
			int coma = asmName.IndexOf(",");
			if(coma == -1)
			{
				name = asmName;
				return;
			}
			name = asmName.Substring(0, coma);
			string rest = asmName.Substring(coma + 1);
			coma = rest.IndexOf("Version");
			if(coma != -1)
			{
				version = rest.Substring(coma + 7);
				coma = version.IndexOf("=");
				version = version.Substring(coma + 1);
				coma = version.IndexOf(",");
				if(coma == -1)
				{
					version = version.Trim();
					return;
				}
				version = version.Substring(0, coma).Trim();
				coma = rest.IndexOf("PublicKeyToken");
				if(coma != -1)
				{
					publickey = rest.Substring(coma + 14);
					coma = publickey.IndexOf("=");
					publickey = publickey.Substring(coma + 1);
					coma = publickey.IndexOf(",");
					if(coma != -1)
					{
						publickey  = publickey.Substring(0, coma);
					}
					publickey = publickey.Trim().ToUpper((CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Indicates the control is custom.
		/// </summary>
		/// <value><see cref="Document.Section.ControlType.ReportItem"/>.</value>
		protected override ControlType ControlType
		{
			get
			{
				return ControlType.ReportItem;
			}
		}

		#region IRenderableControl Implementation

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			if(_control == null)
				return;

			if(_isDerivedFromARControl)
			{
				((IRenderableControl)_control).Render(page, pageOffset, startPos, endPos);
				return;
			}

			if(SectionReport.CustomControlRenderer == null)
				return;
			try
			{
				SectionReport.CustomControlRenderer.Render(page, this, pageOffset , startPos, endPos, PlatformInfo.IsFullTrust);
			}
			catch (Exception e)
			{
				RectangleF rect = new RectangleF(m_location, m_size);
				rect.Offset(pageOffset);

				page.CharacterSpacing = 0;
				page.LineSpacing = 0;
				page.TextAngle = 0;
				page.TextRenderHint = TextRenderHint.ClearTypeGridFit;
				page.VerticalTextAlignment = VerticalTextAlignment.Top;
				page.VerticalText = false;
				page.RightToLeft = false;
				page.WrapMode = WrapMode.WordWrap;
				page.TextAlignment = TextAlignment.Left;

				page.BackColor = Color.White;
				page.FillRect( rect );
				page.Font = new Font("Arial", 10);
				page.ForeColor = Color.Black;
				page.DrawText(e.Message + "\n\r" + e.StackTrace, rect);
			}
		}
		#endregion

		#region Save Binary
		/// <summary>
		/// Saves an XML representation of the custom control.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		/// <returns><b>true</b> if the control is saved successfully; otherwise, <b>false</b>.</returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			PlatformInfo.WriteStringAttr( controlNode, "Type", "AR.CustomControl" );
			if( !base.WriteXml( controlNode ) )
				return false;
			if (_controlType != null)
				PlatformInfo.WriteStringAttr(controlNode, "ControlType", _controlType);
			else if (_type != null)
				PlatformInfo.WriteStringAttr(controlNode, "ControlType", _type.FullName);
			
			if (_fullName != null)
				PlatformInfo.WriteStringAttr(controlNode, "Assembly", _fullName);
			else if (_type != null)
				PlatformInfo.WriteStringAttr(controlNode, "Assembly", _type.Assembly.FullName);
			
			PlatformInfo.WriteI4Attr(controlNode, "ImageType", (int)_imageType);
			return true;
		}

		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			if( !ReadXml( controlNode ) )
			{	// if fails, evoke event OnComponentChanged.
				RaiseOnComponentChanged();
				return false;
			}
			
			// If loading a custom control, the assembly may be either the 
			// design-time assembly or te user assembly and the control type
			// it references may be from either assembly. Try to load it 
			// first. If not available, store the string values for later
			// batch loading.

			string controlType = null;
			XmlAttributeReader.ReadString(controlNode, "ControlType", ref controlType );
			if (controlType == null)
			{
				RaiseOnComponentChanged();
				return false;
			}

			string assemblyName = null;
			XmlAttributeReader.ReadString(controlNode, "Assembly", ref assemblyName );
			if (assemblyName == null)
			{
				RaiseOnComponentChanged();
				return false;
			}

			object control = null;
			try
			{
				control = Assembly.Load(assemblyName).CreateInstance(controlType);
			}
			catch (Exception )
			{
				try
				{
					control = AppDomain.CurrentDomain.Load(assemblyName).CreateInstance(controlType);
				}
				catch (Exception )
				{
					try
					{
						control = Assembly.LoadWithPartialName(assemblyName).CreateInstance(controlType);
					}
					catch (Exception )
					{
					}
				}
			}

			if (control == null)
			{
				_fullName = assemblyName;
				_controlType = controlType;
				RaiseOnComponentChanged();
				return true;
			}

			_fullName = null;
			_controlType = null;
			_type = control.GetType();
			if(_type!= null)
				_control = CreateControl(_type);

			int iVal = 0;
			XmlAttributeReader.ReadInt32(controlNode, "ImageType", ref iVal);
			_imageType = (ImageTypes)iVal;

			RaiseOnComponentChanged();
			return true;
		}

		void IRenderableControl.QuickSave(BinaryWriter writer)
		{
			writer.Write(_currentInstanceID);
			if (!_identityMap.ContainsKey(_currentInstanceID))
				_identityMap[_currentInstanceID] = _control;
			writer.Write((int)_imageType);
		}

		void IRenderableControl.QuickLoad(BinaryReader reader)
		{
			_currentInstanceID = reader.ReadInt32();
			_identityMap.TryGetValue(_currentInstanceID, out _control);

			_imageType = (ImageTypes)reader.ReadInt32();
		}
		#endregion

		#region ISupportInitialize Implementation

		/// <summary>
		/// Signals the start of initialization.
		/// </summary>
		public void BeginInit()
		{
		}

		/// <summary>
		/// Signals the end of initialization and resolves a control type stored by name.
		/// </summary>
		public void EndInit()
		{
			if(_type == null)
			{
				if (_fullName != null)
				{
					if (_controlType != null)
					{
						object ctrl;
						string name, version, key;
						ParseAssemblyName(_fullName, out name, out version, out key);

						try
						{
							Assembly.GetExecutingAssembly();
							ctrl = Assembly.Load(_fullName).CreateInstance(_controlType);
						}
						catch(Exception)
						{
							try
							{
								ctrl = AppDomain.CurrentDomain.Load(_fullName).CreateInstance(_controlType);
							}
							catch(Exception)
							{
								try
								{
									ctrl = Assembly.LoadWithPartialName(_fullName).CreateInstance(_controlType);
								}
								catch(Exception)
								{
									ctrl = null;
								}
							}
						}

						if(ctrl != null)
						{
							_type = ctrl.GetType();
							_control = CreateControl(_type);
						}
					}
				}
			}
		}
		#endregion

		private ImageTypes _imageType;
		private bool _disposed;
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// destroy controls
					HashSet<object> controls = new HashSet<object>(_identityMap.Values)
					{
						_control
					};
					if (SectionReport.WinFormsService != null)
						Array.ForEach(controls.ToArray(), SectionReport.WinFormsService.DestroyControl);
					_identityMap.Clear();
					_control = null;
				}
				base.Dispose(disposing);
				_disposed = true;
			}
		}
	}
	#endregion
}
