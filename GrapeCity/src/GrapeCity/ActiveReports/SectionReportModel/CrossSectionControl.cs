using System.Xml;
using GrapeCity.ActiveReports.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using System.IO;
using System.Globalization;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Abstract class that provides a baseline implementation for cross-section controls
	/// </summary>
	public abstract class CrossSectionControl : ARControl
	{
		private PointF _start;
		private PointF _end;
		private LineStyle _lineStyle = LineStyle.Solid;
		private Color _lineColor = Color.Black;
		private const float MAX_WEIGHT_VALUE = 99f;
		private const float MIN_WEIGHT_VALUE = 0f;
		private float _lineWeight = 1f;

		/// <summary>
		/// Updates _start and _end fields to ensure that they locate exactly as the user wants.
		/// </summary>
		internal void VerifyPositions()
		{
			// Keeps Start as the left end: if End lies left of Start, the X values are swapped
			// while each point keeps its own Y.
			if (_end.X - _start.X < 0)
			{
				float xTemp = _start.X;
				_start.X = _end.X;
				_end.X = xTemp;
			}
		}

		#region Properties
		/// <summary>
		/// Gets or sets the size of the control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override SizeF Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}

		/// <summary>
		/// Indicates the width in inches of the control
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public float Width
		{
			get
			{
				// Width is the horizontal distance between the two points whatever their order;
				// start 3, end 1 gives 2.
				return Math.Abs(End.X - Start.X);
			}
			set
			{
				base.Width = value;
			}
		}

		/// <summary>
		/// Indicates the left coordinate of the control.
		/// </summary>
		[Browsable(false)]
		public float Left
		{
			get
			{
				return _start.X;
			}
			set
			{
				// Only X changes; Y is taken from the current Start, and the Y bounds check in the
				// Start setter is bypassed.
				SetStartImpl(new PointF(value, Start.Y));
			}
		}

		/// <summary>
		/// Indicates the top coordinate of the control.
		/// </summary>
		[Browsable(false)]
		public float Top
		{
			get
			{
				return _start.Y;
			}
			set
			{
				SetStartImpl(new PointF(Start.X, value));
			}
		}

		/// <summary>
		/// Gets or sets the location of the control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PointF Location
		{
			get
			{
				return Start;
			}
			set
			{
				base.Location = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string DataField
		{
			get
			{
				return base.DataField;
			}
			set
			{
				base.DataField = value;
			}
		}

		/// <summary>
		/// Indicates the right coordinate of the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float Right
		{
			get { return _end.X; }
			// Writes the end field directly, bypassing SetEndImpl, so subclass rules such as the
			// line keeping both X values equal are not applied.
			set { _end.X = value; }
		}

		/// <summary>
		/// Indicates the bottom coordinate of the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float Bottom
		{
			get { return _end.Y; }
			set { _end.Y = value; }
		}

		/// <summary>
		/// Gets or sets the where this LineBase should start.
		/// </summary>
		/// <remarks>This also defines the Left and Top coordinates of the LineBase.</remarks>
		[Browsable(true)]
		[Category("Layout")]
		[LocalizedDescription("Desc_CrossSectionControl_Start")]
		public PointF Start
		{
			get { return _start; }
			set
			{
				// Only Y is checked against BOUNDSCONSTRAINTS; X is accepted without a range
				// check.
				if (value.Y < BOUNDSCONSTRAINTS.Top || value.Y > BOUNDSCONSTRAINTS.Bottom)
					throw new ArgumentOutOfRangeException("Start.Y", String.Format(Resources.ControlBoundsException, "Start.Y", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				SetStartImpl(value);
			}
		}

		/// <summary>
		/// Gets or sets where this LineBase should end.
		/// </summary>
		/// <remarks>This also defines the Left + Height and Top + Width coordinates of the LineBase.</remarks>
		[Browsable(true)]
		[Category("Layout")]
		[LocalizedDescription("Desc_CrossSectionControl_End")]
		public PointF End
		{
			get { return _end; }
			set
			{
				if (value.Y < BOUNDSCONSTRAINTS.Top || value.Y > BOUNDSCONSTRAINTS.Bottom)
					throw new ArgumentOutOfRangeException("End.Y", String.Format(Resources.ControlBoundsException, "End.Y", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				SetEndImpl(value);
			}
		}

		/// <summary>
		/// Gets or sets the line weight for this LineBase.
		/// This is similar to Width in other controls but will not actually fire a resizing event.
		/// </summary>
		/// <value>Line thickness in inches
		/// <para>Min value: 0 in,  Max value: 99 in</para></value>
		[LocalizedDescription("Desc_Line_LineWeight")]
		[Category("Appearance")]
		public float LineWeight
		{
			get
			{
				return _lineWeight;
			}
			set
			{
				// Accepts 0 to 99 inclusive; anything outside throws and leaves the weight
				// unchanged.
				if (value > MAX_WEIGHT_VALUE || value < MIN_WEIGHT_VALUE)
					throw new ArgumentOutOfRangeException(String.Format(Resources.LineWeightException, value, "LineWeight", MAX_WEIGHT_VALUE, MIN_WEIGHT_VALUE));
				if (_lineWeight != value)
				{
					_lineWeight = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the line style.
		/// </summary>
		/// <value>The line style.</value>
		[DefaultValue(typeof(LineStyle), "Solid")]
		[LocalizedDescription("Desc_Line_LineStyle")]
		[Category("Appearance")]
		public LineStyle LineStyle
		{
			get { return _lineStyle; }
			set { _lineStyle = value; }
		}

		/// <summary>
		/// Gets or sets the color of the line.
		/// </summary>
		/// <value>The color of the line.</value>
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_Line_LineColor")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
		public Color LineColor
		{
			get { return _lineColor; }
			set { _lineColor = value; }
		}
		#endregion

		protected CrossSectionControl()
			: base()
		{

		}

		/// <summary>
		/// Sets the start.
		/// </summary>
		/// <param name="start">The start.</param>
		protected virtual void SetStartImpl(PointF start)
		{
			_start = start;
		}

		/// <summary>
		/// Sets the end.
		/// </summary>
		/// <param name="end">The end.</param>
		protected virtual void SetEndImpl(PointF end)
		{
			_end = end;
		}

		#region Write/Read
		/// <summary>
		/// Writes the XML.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		/// <returns></returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
			if (!base.WriteXml(controlNode))
				return false;

			// Values equal to their defaults are omitted; ReadXml resets each field to the same
			// default first so omitted attributes round-trip.
			if (_lineColor != Color.Black)
			{
				ReportUtilities.WriteI4Attr(controlNode, "LineColor", ReportUtilities.ColorToRGBInt(_lineColor));
			}
			if (_lineStyle != GrapeCity.ActiveReports.SectionReportModel.LineStyle.Solid)
			{
				ReportUtilities.WriteI4Attr(controlNode, "LineStyle", (int)_lineStyle);
			}
			if (_lineWeight != 1)
			{
				ReportUtilities.WriteStringAttr(controlNode, "LineWeight", _lineWeight.ToString(CultureInfo.InvariantCulture));
			}
			return true;
		}

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="controlNode">The control node.</param>
		/// <returns></returns>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			int value = 0;
			// Defaults are restored before each read so a node without the attribute does not keep
			// the value from a previous load.
			_lineColor = Color.Black;
			if (PropertyNames2.ReadInt32(controlNode, "LineColor", ref value))
			{
				_lineColor = ReportUtilities.RGBIntToColor(value);
			}
			_lineStyle = GrapeCity.ActiveReports.SectionReportModel.LineStyle.Solid;
			if (PropertyNames2.ReadInt32(controlNode, "LineStyle", ref value))
			{
				_lineStyle = (LineStyle)value;
			}
			_lineWeight = 1f;
			PropertyNames2.ReadSingle(controlNode, "LineWeight", ref _lineWeight);
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Bit flags in one uint mark which optional values follow in the binary stream, in the
		/// order color, style, weight.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			LINECOLOR = 0x0010,
			LINESTYLE = 0x0020,
			LINEWEIGHT = 0x0040,
		}

		/// <summary>
		/// Quicks the save.
		/// </summary>
		/// <param name="binWriter">The bin writer.</param>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// Write out control data that is 'listed' as non-default for this control
			QuickSaveFlags flags = 0;
			if (_lineColor != Color.Black)
			{ flags |= QuickSaveFlags.LINECOLOR; }
			if (_lineStyle != GrapeCity.ActiveReports.SectionReportModel.LineStyle.Solid)
			{ flags |= QuickSaveFlags.LINESTYLE; }
			if (_lineWeight != 1f)
			{ flags |= QuickSaveFlags.LINEWEIGHT; }
			// The flags must be written before the values, because QuickLoad reads the flags first
			// to know which values are present.
			binWriter.Write((uint)flags);
			if ((flags & QuickSaveFlags.LINECOLOR) != 0)
			{ binWriter.Write(_lineColor.ToArgb()); }
			if ((flags & QuickSaveFlags.LINESTYLE) != 0)
			{ binWriter.Write((int)_lineStyle); }
			if ((flags & QuickSaveFlags.LINEWEIGHT) != 0)
			{ binWriter.Write(_lineWeight); }
		}

		/// <summary>
		/// Quicks the load.
		/// </summary>
		/// <param name="binReader">The bin reader.</param>
		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			QuickSaveFlags flags = (QuickSaveFlags)binReader.ReadUInt32();
			// The reads must follow the same order as the writes in QuickSave, or later fields are
			// read from the wrong bytes.
			_lineColor = ((flags & QuickSaveFlags.LINECOLOR) != 0) ? ReadColor(binReader) : Color.Black;
			_lineStyle = ((flags & QuickSaveFlags.LINESTYLE) != 0) ? (LineStyle)binReader.ReadInt32() : LineStyle.Solid;
			_lineWeight = ((flags & QuickSaveFlags.LINEWEIGHT) != 0) ? binReader.ReadSingle() : 1f;
		}
		#endregion

		/// <summary>
		/// Writes the Bounds of the control element.
		/// </summary>
		/// <remarks>ActiveReports 2.x report object model has X/Y as the top/left of an object.</remarks>
		/// <param name="controlNode">The XmlNode.</param>
		protected override void WriteBounds(XmlElement controlNode)
		{
			// Coordinates are kept in inches and stored in twips at 1440 per inch; a Start.X of
			// 0.5 is written as "720".
			ReportUtilities.WriteStringAttr(controlNode, "Left", ((Start.X) * 1440f).ToString(CultureInfo.InvariantCulture));
			ReportUtilities.WriteStringAttr(controlNode, "Top", ((Start.Y) * 1440f).ToString(CultureInfo.InvariantCulture));
			ReportUtilities.WriteStringAttr(controlNode, "Right", ((End.X) * 1440f).ToString(CultureInfo.InvariantCulture));
			ReportUtilities.WriteStringAttr(controlNode, "Bottom", ((End.Y) * 1440f).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads the bounds of the control element.
		/// </summary>
		/// <remarks>ActiveReports 2.x report object model has X/Y as the top/left of an object.</remarks>
		/// <param name="controlNode">The XmlNode.</param>
		protected override bool ReadBounds(XmlNode controlNode)
		{
			float l;
			float t;
			float r;
			float b;
			// All four attributes are required; if any is missing, false is returned and neither
			// point is changed.
			if (!ReportUtilities.ReadFloatAttribute(controlNode, "Left", out l))
				return false;
			if (!ReportUtilities.ReadFloatAttribute(controlNode, "Top", out t))
				return false;
			if (!ReportUtilities.ReadFloatAttribute(controlNode, "Right", out r))
				return false;
			if (!ReportUtilities.ReadFloatAttribute(controlNode, "Bottom", out b))
				return false;
			// Start is set before End, so both go through the property setters and their Y bounds
			// checks; an out-of-range Y throws.
			Start = new PointF(l / 1440f, t / 1440f);
			End = new PointF(r / 1440f, b / 1440f);
			return true;
		}

		/// <summary>
		/// Writes the Bounds of the control element in compact XML.
		/// </summary>
		/// <param name="binWriter">Binary Writer.</param>
		protected override void WriteBounds(BinaryWriter binWriter)
		{
			// The binary bounds stay in inches, unlike the XML form in twips; ReadBounds must read
			// the same four values in this order.
			binWriter.Write(Start.X);
			binWriter.Write(Start.Y);
			binWriter.Write(End.X);
			binWriter.Write(End.Y);
		}

		/// <summary>
		/// Reads the bounds of the control element in compact XML.
		/// </summary>
		/// <param name="binReader">Binary Reader.</param>
		protected override void ReadBounds(BinaryReader binReader)
		{
			float l = binReader.ReadSingle();
			float t = binReader.ReadSingle();
			float r = binReader.ReadSingle();
			float b = binReader.ReadSingle();
			Start = new PointF(l, t);
			End = new PointF(r, b);
		}
	}
}
