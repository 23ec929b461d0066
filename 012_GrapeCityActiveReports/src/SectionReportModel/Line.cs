using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Globalization;

using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Types;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.AR.TypeConverters;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Defines the Line styles
	/// </summary>
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Line), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Line.bmp")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportLineDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[GrapeCity.ActiveReports.Controls.Design.DefaultSize(1F, 0F)]
    [DefaultProperty("Name")]
	[DescriptionKey( "Desc_Line" )]
    [DisplayNameKey("LineDisplayName")]
	public sealed class Line : ARControl, IRenderableControl
	{
		private const float MAX_WEIGHT_VALUE = 99F;
		private const float MIN_WEIGHT_VALUE = 0F;
		private LineStyle lineStyle = LineStyle.Solid;
		private Color lineColor = Color.Black;
		private float lineWeight = 1.0f;
		private int lineDirX;
		private int lineDirY;
		private bool anchorBottom;
		private float x1;
		private float y1;
		private float x2;
		private float y2;

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class.
		/// </summary>
		public Line()
		{
            // set default size different from the base
            this.Size = new SizeF( 1F, 0F );
		}

		/// <summary>
		/// Performs control specific Location changed actions.
		/// </summary>
		internal override void InternalLocationChanged()
		{
			// Moving or resizing the box rebuilds the endpoints from location and size, keeping
			// the direction set by UpdateLocSize; with lineDirX 1, location X 1 and width 2 give
			// x1 3 and x2 1.
			if(lineDirX == 0)
			{
				x1 = m_location.X;
				x2 = m_location.X + m_size.Width;
			}
			else
			{
				x2 = m_location.X;
				x1 = m_location.X + m_size.Width;
			}

			if(lineDirY == 0)
			{
				y1 = m_location.Y;
				y2 = m_location.Y + m_size.Height;
			}
			else
			{
				y2 = m_location.Y;
				y1 = m_location.Y + m_size.Height;
			}
		}

		/// <summary>
		/// Performs control specific Size changed actions.
		/// </summary>
		internal override void InternalSizeChanged()
		{
			// A size change moves the endpoints just as a location change does, so it goes through
			// the same path.
			this.LocationChanged();
		}

		/// <summary>
		/// Gets/Sets the LineStyle property of the Line object.  This 
		/// controls the style in which the line is drawn when the report
		/// is produced.
		/// </summary>
		/// <value>A LineStyle object.</value>
		[DefaultValue(typeof(LineStyle), "Solid")]
		[DescriptionKey( "Desc_Line_LineStyle" )]
		[System.ComponentModel.Category("Appearance")]
		public LineStyle LineStyle
		{
			get
			{
				return this.lineStyle;
			}
			set
			{
				this.lineStyle = value;
			}
		}

		/// <summary>
		/// Gets/Sets the LineColor property of the Line object.  This 
		/// controls the color the line is drawn when the report
		/// is produced.
		/// </summary>
		/// <value>A Color object.</value>
		///<internalonly/>
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",typeof(UITypeEditor))]
		[TypeConverter(typeof(ColorTypeConverter))]
		[DefaultValue(typeof(Color), "Black")]
		[DescriptionKey( "Desc_Line_LineColor" )]
		[System.ComponentModel.Category("Appearance")]
		public Color LineColor
		{
			get
			{
				return this.lineColor;
			}

			set
			{
				this.lineColor = value;
			}
		}

		/// <summary>
		/// Gets/Sets the LineWeight property of the Line object.  This 
		/// controls the width of the line when the report
		/// is produced.
		/// </summary>
		/// <value>A float containing the width of the line.</value>
		[DescriptionKey( "Desc_Line_LineWeight" )]
		[System.ComponentModel.Category("Appearance")]
		public float LineWeight
		{
            get
            {
                return this.lineWeight;
            }

            set
            {
                // Weights from 0 to 99 inclusive are accepted; anything outside throws and the old
                // weight is kept.
                if (value > MAX_WEIGHT_VALUE || value < MIN_WEIGHT_VALUE)
                {
                    throw new System.ArgumentException(string.Format(Resources.LineWeightException, value, "LineWeight", MAX_WEIGHT_VALUE, MIN_WEIGHT_VALUE));
                }

                if (this.lineWeight != value)
                {
                    this.lineWeight = value;
                }
            }
		}

		/// <summary>
		/// Gets/Sets whether the ANCHORB property of the Line object. If true,
		/// the line position is anchored the the bottom of the section when the
		/// containing section's CanShrink property is true.
		/// </summary>
		/// <value>True or False.</value>
		[DefaultValue( false )]
		[DescriptionKey( "Desc_Line_AnchorBottom" )]
		[System.ComponentModel.Category( "Appearance" )]
		public bool AnchorBottom
		{
			get
			{
				return this.anchorBottom;
			}
			set
			{
				this.anchorBottom = value;
			}
		}

		/// <summary>
		/// updates the location and size of the line.
		/// </summary>
		private void UpdateLocSize()
		{
			// Location is the top-left of the box spanned by the endpoints and size is its
			// absolute extent, so a line from (3, 1) to (1, 2) gets location (1, 1), size (2, 1),
			// lineDirX 1 and lineDirY 0.
			m_location = new PointF(Math.Min(this.x1, x2),
							Math.Min(y1, y2));
			// A direction flag of 1 means the start point lies right of or below the end point;
			// InternalLocationChanged reads these flags to put the endpoints back on the correct
			// corners.
			lineDirX = ((this.x1 <= x2) ? 0 : 1);

			m_size = new SizeF(Math.Abs(this.x1 - this.x2),
							Math.Abs(this.y1 - this.y2));
			lineDirY = ((this.y1 <= y2) ? 0 : 1);
		}

		/// <summary>
		/// Gets/Sets the horizontal line start position.
		/// </summary>
		/// <value>The horizontal start position of the line.</value>
		[DescriptionKey( "Desc_Line_X1" )]
		[System.ComponentModel.Category("Layout")]
		public float X1
		{
			get
			{
				return this.x1;
			}
			set
			{
                // Every endpoint setter checks its value against BOUNDSCONSTRAINTS and throws
                // before the field changes, so a rejected value leaves the line as it was.
                if (value < BOUNDSCONSTRAINTS.Left || value > BOUNDSCONSTRAINTS.Right)
					throw new ArgumentOutOfRangeException("X1", string.Format(Resources.LineLocationException, "X1", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
				this.x1 = value;
				UpdateLocSize();
			}
		}

		/// <summary>
		/// Gets/Sets the vertical line start position.
		/// </summary>
		/// <value>The vertical start position of the line.</value>
		[DescriptionKey( "Desc_Line_Y1" )]
		[System.ComponentModel.Category("Layout")]
		public float Y1
		{
			get
			{
				return this.y1;
			}
			set
			{
                if (value < BOUNDSCONSTRAINTS.Top || value > BOUNDSCONSTRAINTS.Bottom)
					throw new ArgumentOutOfRangeException("Y1", string.Format(Resources.LineLocationException, "Y1", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				this.y1 = value;
				UpdateLocSize();
			}
		}

		/// <summary>
		/// Gets/Sets the horizontal line end position.
		/// </summary>
		/// <value>The horizontal end position of the line.</value>
		[DescriptionKey( "Desc_Line_X2" )]
		[System.ComponentModel.Category("Layout")]
		public float X2
		{
			get
			{
				return this.x2;
			}
			set
			{
                if (value < BOUNDSCONSTRAINTS.Left || value > BOUNDSCONSTRAINTS.Right)
					throw new ArgumentOutOfRangeException("X2", string.Format(Resources.LineLocationException, "X2", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
				this.x2 = value;
				UpdateLocSize();
			}
		}

		/// <summary>
		/// Gets/Sets the vertical line end position.
		/// </summary>
		/// <value>The vertical end position of the line.</value>
		[DescriptionKey( "Desc_Line_Y2" )]
		[System.ComponentModel.Category("Layout")]
		public float Y2
		{
			get
			{
				return this.y2;
			}
			set
			{
                if (value < BOUNDSCONSTRAINTS.Top || value > BOUNDSCONSTRAINTS.Bottom)
					throw new ArgumentOutOfRangeException("Y2", string.Format(Resources.LineLocationException, "Y2", BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
				this.y2 = value;
				UpdateLocSize();
			}
		}

		protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
		{
			get { return GrapeCity.ActiveReports.Document.Section.ControlType.Line; }
		}

		/// <summary>
		/// Gets the rectangle coordinates of the control.
		/// </summary>
		/// <param name="pageOffset">The top corner of the physical page.</param>
		/// <param name="startPos">Starting position of current part of section</param>
		/// <param name="endPos">End position of current part of section</param>
		/// <returns>The control's RectangleF.</returns>
		protected override System.Drawing.RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			RectangleF bounds = RectangleF.Empty;
			// Width and Height hold the end point offset by the page, not an extent; a line from
			// (1, 1) to (3, 1) at offset (0.5, 0.5) gives X 1.5, Y 1.5, Width 3.5, Height 1.5.
			bounds.X = pageOffset.X + x1;
			bounds.Y = pageOffset.Y + y1;
			bounds.Width = pageOffset.X + x2;
			bounds.Height = pageOffset.Y + y2;

			return bounds;
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			if(lineStyle != LineStyle.None)
			{
				page.ForeColor = this.lineColor;
				// Casting to short drops the fraction, so a weight of 0.5 gives a pen width of 0
				// and 2.7 gives 2.
				page.PenWidth = (short)this.lineWeight;

				if (lineStyle == LineStyle.Double)
					page.DrawDoubleLine(pageOffset.X + x1, pageOffset.Y + y1, pageOffset.X + x2, pageOffset.Y + y2);
				else
				{
					// This cast relies on each LineStyle value other than None and Double having
					// the same number as the matching PenStyles value.
					page.PenStyle = (PenStyles)(byte)LineStyle;
					page.DrawLine(x1 + pageOffset.X, y1 + pageOffset.Y, x2 + pageOffset.X, y2 + pageOffset.Y);
				}
			}
		}

		/// <summary>
		/// Writes the Line boundary to the xml file
		/// </summary>
		/// <param name="controlNode">Xml node that is being written into.</param>
		protected override void WriteBounds(XmlElement controlNode)
		{
			// Endpoints are held in inches and written in twips at 1440 per inch, so 0.5 is
			// written as 720.
			float saveX1 = x1 * 1440F;
			float saveY1 = y1 * 1440F;
			float saveX2 = x2 * 1440F;
			float saveY2 = y2 * 1440F;

             PlatformInfo.WriteStringAttr(controlNode, "X1", saveX1.ToString(CultureInfo.InvariantCulture));
             PlatformInfo.WriteStringAttr( controlNode, "Y1", saveY1.ToString( CultureInfo.InvariantCulture ) );
             PlatformInfo.WriteStringAttr( controlNode, "X2", saveX2.ToString( CultureInfo.InvariantCulture ) );
             PlatformInfo.WriteStringAttr( controlNode, "Y2", saveY2.ToString( CultureInfo.InvariantCulture ) );
		}

		/// <summary>
		/// Loads the Line boundary from the xml file
		/// </summary>
		/// <param name="controlNode">Xml node that is being read.</param>
		protected override bool ReadBounds(XmlNode controlNode)
		{
			XmlNode namedItem;

            namedItem = controlNode.Attributes.GetNamedItem("X1");
			if(namedItem == null)
				return false;

            float saveX1 = float.Parse(namedItem.Value, CultureInfo.InvariantCulture);

            namedItem = controlNode.Attributes.GetNamedItem("Y1");
			if(namedItem == null)
				return false;

            float saveY1 = float.Parse(namedItem.Value, CultureInfo.InvariantCulture);

            namedItem = controlNode.Attributes.GetNamedItem("X2");
			if(namedItem == null)
				return false;

            float saveX2 = float.Parse(namedItem.Value, CultureInfo.InvariantCulture);

            namedItem = controlNode.Attributes.GetNamedItem("Y2");
			if(namedItem == null)
				return false;

            float saveY2 = float.Parse(namedItem.Value, CultureInfo.InvariantCulture);

			// The attributes hold the endpoints X1, Y1, X2, Y2 in twips, but they are stored here
			// into location and size; ReadXml later copies these four fields back into x1, y1, x2,
			// y2 before normalising, so the order of the two steps matters.
			m_location.X = saveX1 / 1440;
			m_location.Y = saveY1 / 1440;
			m_size.Width = saveX2 / 1440;
			m_size.Height = saveY2 / 1440;

			return true;
		}

		/// <summary>
		/// Writes the Line to XML
		/// </summary>
		/// <param name="controlNode">Xml node that is being written into.</param>
        /// <returns>True if successfull.</returns>
		protected override bool WriteXml(XmlElement controlNode)
		{
            PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Line");

			if(!base.WriteXml(controlNode))
				return false;

			// Only values that differ from the defaults (black, Solid, 1.0, false) are written;
			// ReadXml restores the defaults when an attribute is missing.
			if(this.lineColor != Color.Black)
                PlatformInfo.WriteI4Attr(controlNode, "LineColor", PlatformInfo.ColorToRGBInt(this.lineColor));

			if(this.lineStyle != LineStyle.Solid)
                PlatformInfo.WriteI4Attr(controlNode, "LineStyle", (int)this.lineStyle);

			if(this.lineWeight != 1.0)
                PlatformInfo.WriteStringAttr(controlNode, "LineWeight", this.lineWeight.ToString(CultureInfo.InvariantCulture));

			if(this.anchorBottom)
                PlatformInfo.WriteBoolAttr(controlNode, "ANCHORB", true);

			return true;
		}

		/// <summary>
		/// Reads the Line from XML
		/// </summary>
		/// <param name="controlNode">Xml node that is being read.</param>
        /// <returns>True if successfull.</returns>
		protected override bool ReadXml(XmlNode controlNode)
		{

            if (!base.ReadXml(controlNode))
            {
                // The change notification is raised even when the base read fails, so listeners
                // are told on both paths.
                RaiseOnComponentChanged();
                return false;
            }

            // ReadBounds put the endpoints into m_location and m_size, so they are moved into the
            // endpoint fields first and then UpdateLocSize rebuilds the real location and size
            // from them.
            x1 = m_location.X;
            y1 = m_location.Y;
            x2 = m_size.Width;
            y2 = m_size.Height;

            this.UpdateLocSize();

            int tempInt = 0;

            bool hasLineColor = XmlAttributeReader.ReadInt32(controlNode, "LineColor", ref tempInt);
            // Each setting is first reset to its default, because the writer leaves out attributes
            // that hold defaults and a missing attribute must not keep an earlier value.
            lineColor = Color.Black;
            if (hasLineColor)
            {
                lineColor = PlatformInfo.RGBIntToColor(tempInt);
            }

            bool hasLineStyle = XmlAttributeReader.ReadInt32(controlNode, "LineStyle", ref tempInt);
            LineStyle lineStyle1 = hasLineStyle ? (LineStyle)tempInt : LineStyle.Solid;
            this.lineStyle = lineStyle1;

            this.lineWeight = 1.0f;
            XmlAttributeReader.ReadSingle(controlNode, "LineWeight", ref this.lineWeight);
            
            this.anchorBottom = false;
            XmlAttributeReader.ReadBool(controlNode, "ANCHORB", ref this.anchorBottom);

            RaiseOnComponentChanged();

			return true;
		}

		/// <summary>
		/// Quick Write
		/// </summary>
		/// <param name="binWriter">The binary writer that's writing</param>
		protected override void WriteBounds(System.IO.BinaryWriter binWriter)
		{
			// The order is x1, x2, y1, y2, not point by point; the binary ReadBounds must read in
			// this same order.
			binWriter.Write(this.x1);
			binWriter.Write(this.x2);
			binWriter.Write(this.y1);
			binWriter.Write(this.y2);
		}

		/// <summary>
		/// These bits sit in a flags word written after the base data; the values must stay fixed
		/// for saved data to load.
		/// </summary>
		private enum QuickSaveFlags: uint
		{
			LINECOLOR = 0x10,
			LINESTYLE = 0x20,
			LINEWEIGHT = 0x40
		}

		/// <summary>
		/// Quick Write
		/// </summary>
		/// <param name="writer">The binary writer that's writing</param>
		protected override void QuickSave(BinaryWriter writer)
		{
			base.QuickSave(writer);

			uint flags = 0;

			// AnchorBottom has no flag here, so the binary form does not store it and QuickLoad
			// leaves it unchanged.
			if(this.lineColor != Color.Black)
				flags |= (uint)QuickSaveFlags.LINECOLOR;

			if(this.lineStyle != LineStyle.Solid)
				flags |= (uint)QuickSaveFlags.LINESTYLE;

			if(this.lineWeight != 1.0f)
				flags |= (uint)QuickSaveFlags.LINEWEIGHT;

			// The flags word comes before the optional values, and QuickLoad reads the values in
			// this same order: colour, style, weight.
			writer.Write(flags);

			// The colour is written as a 32-bit ARGB value and read back through ReadColor.
			if((flags & (uint)QuickSaveFlags.LINECOLOR) != 0)
				writer.Write(lineColor.ToArgb());

			if((flags & (uint)QuickSaveFlags.LINESTYLE) != 0)
				writer.Write((int)lineStyle);

			if((flags & (uint)QuickSaveFlags.LINEWEIGHT) != 0)
				writer.Write(lineWeight);
		}

		/// <summary>
		/// QuickRead
		/// </summary>
		/// <param name="binReader">The binary reader to read.</param>
		protected override void ReadBounds(BinaryReader binReader)
		{
			x1 = binReader.ReadSingle();
			x2 = binReader.ReadSingle();
			y1 = binReader.ReadSingle();
			y2 = binReader.ReadSingle();
			// The location, size and direction flags are rebuilt from the loaded endpoints.
			UpdateLocSize();

		}

		/// <summary>
		/// Reads the Line quickly
		/// </summary>
		/// <param name="reader">Binary Reader to read from</param>
		protected override void QuickLoad(BinaryReader reader)
		{
			base.QuickLoad(reader);

			uint flags = reader.ReadUInt32();

			// A value absent from the flags is reset to its default, matching QuickSave, which
			// writes only values that differ from the default.
			if((flags & (uint)QuickSaveFlags.LINECOLOR) != 0)
				lineColor = ReadColor(reader);
			else
				lineColor = Color.Black;

			if((flags & (uint)QuickSaveFlags.LINESTYLE) != 0)
				lineStyle = (LineStyle)reader.ReadInt32();
			else
				lineStyle = LineStyle.Solid;

			if((flags & (uint)QuickSaveFlags.LINEWEIGHT) != 0)
				lineWeight = reader.ReadSingle();
			else
				lineWeight = 1.0f;
		}
        #region ReportItemBase

        /// <summary>
        /// Location and Size are hidden from the designer and serialisation because the endpoints
        /// X1, Y1, X2 and Y2 set them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override PointF Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Border Border
        {
            get
            {
                return base.Border;
            }
        }

        #endregion
    }
}
