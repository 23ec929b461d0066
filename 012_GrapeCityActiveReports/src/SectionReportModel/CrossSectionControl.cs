using System;
using System.ComponentModel;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Drawing.Design;
using System.Globalization;

using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Base class for section report controls that are drawn across report sections.
	/// </summary>
	public abstract class CrossSectionControl : ARControl
	{
		#region Private members 

		private const float MAX_WEIGHT_VALUE = 99;
		private const float MIN_WEIGHT_VALUE = 0f;

		private PointF _start;
		private PointF _end;
		private LineStyle _lineStyle = LineStyle.Solid;
		private Color _lineColor = Color.Black;
		private float _lineWeight = 1.0f;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CrossSectionControl class.
		/// </summary>
		protected CrossSectionControl(): base()
		{
		}
		#endregion

		#region Events
		#endregion

		#region Public Methods
		#endregion

		#region Internal Methods
		internal void VerifyPositions()
		{
			if( _end.X - _start.X < 0 )
			{
				float temp = _start.X;
				_start.X = _end.X;
				_end.X = temp;
			}
		}

		#endregion

		#region Protected Methods
		#endregion

		#region Event Processing
		#endregion

		#region Private Methods
		#endregion

		#region Commands, Command Enablers
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the size of the control.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override SizeF Size
		{
			get{ return base.Size; }
			set { base.Size = value; }
		}

		/// <summary>
		///Gets or sets the width of the control. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable( false )]
		public float Width
		{
			get{ return Math.Abs(End.X - Start.X); }
			set { base.Width = value; }
		}

		/// <summary>
		/// Gets or sets the x-coordinate of the upper left corner of the control. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		[Browsable( false )]
		public float Left
		{
			get{ return _start.X; }
			set
			{
				SetStartImpl(new PointF(value, Start.Y ));
			}
		}

		/// <summary>
		/// Gets or sets the y-coordinate of the upper left corner of the control.
		/// </summary>
		[Browsable( false )]
		public float Top
		{
			get{ return _start.Y; }
			set
			{
				SetStartImpl(new PointF(Start.X, value ));
			}
		}

		/// <summary>
		/// Gets or sets the location of the upper left corner of the control. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override PointF Location
		{
			get{ return Start; }
			set { base.Location = value; }
		}

		/// <summary>
		///Gets or sets the data field associated with the control. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override string DataField
		{
			get{ return base.DataField; }
			set { base.DataField = value; }
		}

		/// <summary>
		/// Gets or sets the x-coordinate of the lower right corner of the control in inches. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		/// <value>The x-coordinate of the lower right corner of the control in inches.
		///</value>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[Browsable( false )] 
		public float Right
		{
			get
			{
				return _end.X;
			}
			set
			{
				_end.X = value;
			}
		}

		/// <summary>
		/// Gets or sets the y-coordinate of the lower right corner of the control in inches. Included to maintain compatibility with ActiveReports 2.
		/// </summary>
		/// <value>The y-coordinate of the lower right corner of the control in inches.
		///</value>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[Browsable( false )]
		public float Bottom
		{
			get
			{
				return _end.Y;
			}
			set
			{
				_end.Y = value;
			}
		}

		/// <summary>
		/// Gets or sets the start of the control.
		/// </summary>
		[Browsable( true )]
		[Category( "Layout" )]
		[DescriptionKey( "Desc_CrossSectionControl_Start" )]
		public PointF Start
		{
			get{ return _start; }
			set { if(value.X < BOUNDSCONSTRAINTS.Left || value.X > BOUNDSCONSTRAINTS.Right) {
					throw new ArgumentOutOfRangeException("Start.X", String.Format(Resources.ControlBoundsException, "Start.X", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
				} else if(value.Y < BOUNDSCONSTRAINTS.Top || value.Y > BOUNDSCONSTRAINTS.Bottom) {
					throw new ArgumentOutOfRangeException("Start.Y", String.Format(Resources.ControlBoundsException, "Start.Y", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				} else SetStartImpl(value); }
		}

		/// <summary>
		/// Gets or sets the end of the control.
		/// </summary>
		[Browsable( true )]
		[Category( "Layout" )]
		[DescriptionKey( "Desc_CrossSectionControl_End" )]
		public PointF End
		{
			get { return _end; }
			set { if(value.X < BOUNDSCONSTRAINTS.Left || value.X > BOUNDSCONSTRAINTS.Right) {
					throw new ArgumentOutOfRangeException("End.X", String.Format(Resources.ControlBoundsException, "End.X", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
				} else if(value.Y < BOUNDSCONSTRAINTS.Top || value.Y > BOUNDSCONSTRAINTS.Bottom) {
					throw new ArgumentOutOfRangeException("End.Y", String.Format(Resources.ControlBoundsException, "End.Y", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				} else SetEndImpl(value); }
		}

		/// <summary>
		/// Gets or sets the thickness of the control in points.
		/// </summary>
		[DescriptionKey("Desc_Line_LineWeight")]
		[Category("Appearance")]
		public float LineWeight
		{
			get => _lineWeight;
			set
			{
				if (value > MAX_WEIGHT_VALUE || value < MIN_WEIGHT_VALUE)
				{
					throw new ArgumentOutOfRangeException($@"{String.Format(Resources.LineWeightException, value, "LineWeight", MAX_WEIGHT_VALUE, MIN_WEIGHT_VALUE)}");
				}

				if (_lineWeight != value)
				{
					_lineWeight = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the style of the line. Included to maintain compatibility with ActiveReports 4.
		/// </summary>
		[DefaultValue(typeof(LineStyle), "Solid")]
		[DescriptionKey("Desc_Line_LineStyle")]
		[Category("Appearance")]
		public LineStyle LineStyle
		{
			get => _lineStyle;
			set { _lineStyle = value; }
		}

		/// <summary>
		/// Gets or sets the color of the line. Included to maintain compatibility with ActiveReports 4.
		/// </summary>
		[TypeConverter(typeof(ColorTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Black")]
		[DescriptionKey("Desc_Line_LineColor")]
		[Category("Appearance")]
		public Color LineColor
		{
			get => _lineColor;
			set { _lineColor = value; }
		}

		#endregion

		#region Public Attributes
		#endregion

		#region Protected Properties
		#endregion

		#region Internal Properties
		#endregion

		#region Protected Virtual implementation
		/// <summary>
		/// Called when the start point is set.
		/// </summary>
		protected virtual void SetStartImpl(PointF start)
		{
			_start = start;
		}

		/// <summary>
		/// Called when the end point is being set.
		/// </summary>
		protected virtual void SetEndImpl(PointF end)
		{
			_end = end;
		}

		/// <summary>
		/// Saves an XML representation of the line control.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		/// <returns><b>true</b> if the control is saved successfully; otherwise, <b>false</b>.</returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			if( !base.WriteXml( controlNode ) )
				return false;
			if( _lineColor != Color.Black )
				PlatformInfo.WriteI4Attr( controlNode, "LineColor", PlatformInfo.ColorToRGBInt( _lineColor ) );
			if( _lineStyle != LineStyle.Solid )
				PlatformInfo.WriteI4Attr( controlNode, "LineStyle", (int)_lineStyle );
			if( _lineWeight != 1 )
				PlatformInfo.WriteStringAttr( controlNode, "LineWeight", _lineWeight.ToString(CultureInfo.InvariantCulture) );
			return true;
		}

		/// <summary>
		/// Loads the line from an XML representation.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		/// <returns><b>true</b> if the control is loaded successfully; otherwise, <b>false</b>.</returns>
		protected override bool ReadXml( XmlNode controlNode )
		{
			if( !base.ReadXml( controlNode ) )
			{
				RaiseOnComponentChanged();
				return false;
			}
			
			int iVal = 0;
			
			//section line color
			_lineColor = Color.Black;
			if(XmlAttributeReader.ReadInt32(controlNode, "LineColor", ref iVal))
				_lineColor = PlatformInfo.RGBIntToColor(iVal);			
			
			//section line style
			_lineStyle = LineStyle.Solid;
			if(XmlAttributeReader.ReadInt32(controlNode, "LineStyle", ref iVal))
				_lineStyle = (LineStyle)iVal;
			
			//section line weight
			_lineWeight = 1f;
			XmlAttributeReader.ReadSingle(controlNode, "LineWeight", ref _lineWeight);
			RaiseOnComponentChanged();
			return true;
		}

		private enum QuickSaveFlags { LINECOLOR = 0x10, LINESTYLE = 0x20, LINEWEIGHT = 0x40 }
		/// <summary>
		/// Saves a binary representation of the section report line.
		/// </summary>
		/// <param name="binWriter"><see cref="BinaryWriter"/>.</param>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave( binWriter );
			
			//flags
			uint iFlags = 0;
			if( _lineColor != Color.Black )
				iFlags |= (uint) QuickSaveFlags.LINECOLOR;
			if( _lineStyle != LineStyle.Solid )
				iFlags |= (uint) QuickSaveFlags.LINESTYLE;
			if( _lineWeight != 1 )
				iFlags |= (uint) QuickSaveFlags.LINEWEIGHT;
			binWriter.Write( iFlags );
	
			if( ( iFlags & (uint) QuickSaveFlags.LINECOLOR ) !=0 )
				binWriter.Write( _lineColor.ToArgb() );
			if( ( iFlags & (uint) QuickSaveFlags.LINESTYLE ) != 0 )
				binWriter.Write( (int) _lineStyle );
			if( ( iFlags & (uint) QuickSaveFlags.LINEWEIGHT ) != 0 )
				binWriter.Write( _lineWeight );
		}

		/// <summary>
		/// Loads a binary representation of a section report line into code.
		/// </summary>
		/// <param name="binReader"><see cref="BinaryReader"/>.</param>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad( binReader );
			//flags
			uint iFlags = binReader.ReadUInt32();
			
			_lineColor = ((iFlags & (uint) QuickSaveFlags.LINECOLOR ) != 0) ? ReadColor( binReader ) : Color.Black;
			_lineStyle = (LineStyle)(((iFlags & (uint) QuickSaveFlags.LINESTYLE ) != 0) ? binReader.ReadInt32() : (int)LineStyle.Solid);
			_lineWeight = ((iFlags & (uint) QuickSaveFlags.LINEWEIGHT ) != 0) ? binReader.ReadSingle() : 1;
		}

		/// <summary>
		/// Saves size data in an XML representation.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		protected override void WriteBounds( XmlElement controlNode )
		{
			PlatformInfo.WriteStringAttr( controlNode, "Left", ( Start.X * 1440f).ToString(CultureInfo.InvariantCulture) );
			PlatformInfo.WriteStringAttr( controlNode, "Top", ( Start.Y * 1440f).ToString(CultureInfo.InvariantCulture) );
			PlatformInfo.WriteStringAttr( controlNode, "Right", ( End.X * 1440f).ToString(CultureInfo.InvariantCulture) );
			PlatformInfo.WriteStringAttr( controlNode, "Bottom", ( End.Y * 1440f).ToString(CultureInfo.InvariantCulture) );
		}

		/// <summary>
		/// Loads size data from an XML representation.
		/// </summary>
		/// <param name="controlNode">The <see cref="XmlElement"/>that represents the object.</param>
		/// <returns><b>true</b> if the control is loaded successfully; otherwise, <b>false</b>.</returns>
		protected override bool ReadBounds( XmlNode controlNode )
		{
			float left, top, right, bottom;
			if(!PlatformInfo.ReadFloatAttribute(controlNode, "Left", out left))
				return false;
			if(!PlatformInfo.ReadFloatAttribute(controlNode, "Top", out top))
				return false;
			if(!PlatformInfo.ReadFloatAttribute(controlNode, "Right", out right))
				return false;
			if(!PlatformInfo.ReadFloatAttribute(controlNode, "Bottom", out bottom))
				return false;
			Start = new PointF(left / 1440f, top / 1440f);
			End = new PointF(right / 1440f, bottom / 1440f);
			return true;
		}

		/// <summary>
		/// Saves size data in a binary representation.
		/// </summary>
		/// <param name="binWriter">The <see cref="BinaryWriter"/> used to save the size data.</param>
		protected override void WriteBounds( BinaryWriter binWriter )
		{
			binWriter.Write( Start.X );
			binWriter.Write( Start.Y );
			binWriter.Write( End.X );
			binWriter.Write( End.Y );
		}

		/// <summary>
		/// Loads size data from a binary representation.
		/// </summary>
		/// <param name="binReader">The <see cref="BinaryReader"/> used to load the size data.</param>
		protected override void ReadBounds( BinaryReader binReader )
		{
			float left = binReader.ReadSingle();
			float top = binReader.ReadSingle();
			float right = binReader.ReadSingle();
			float bottom = binReader.ReadSingle();
			Start = new PointF( left, top );
			End = new PointF( right, bottom );
		}
		#endregion
	}				
}
