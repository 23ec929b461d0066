/*
 * Implements a report line control whose two endpoints are stored as separate coordinates, with
 * the inherited location and size derived from them. Setting an endpoint recomputes the bounding
 * box and two direction flags through UpdateLocSize. Moving the box goes the other way:
 * InternalLocationChanged rebuilds the endpoints from the box and those flags. Render draws the
 * segment with its colour, weight and style. XML save and load scale coordinates by 1440, while
 * the binary quick-save writes a flag word followed only by the non-default appearance values.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{

#region Designer

[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportLineDesigner, " + AssemblyRef.Design, typeof(IDesigner))]
[DefaultSize(1, 0)]
[DefaultProperty("Name")]
[ToolboxItem(false)]
[ToolboxBitmap(typeof(Resources), "Resources.Line.bmp")]
[LocalizedDescription("Desc_Line")]
[LocalizedDisplayName("LineDisplayName")]
public sealed class Line : ARControl, IRenderableItem
{
	#region Members

	/// <summary>
	/// Both limits are inclusive: the LineWeight setter accepts 0 and 99 and rejects anything
	/// outside that range.
	/// </summary>
	const float MAX_WEIGHT_VALUE = 99f;
	const float MIN_WEIGHT_VALUE = 0f;

	/// <summary>
	/// 0 means x1 is the left end of the bounding box and 1 means x1 is the right end; lineDirY
	/// plays the same role for y1 against the top.
	/// </summary>
	int lineDirX;

	LineStyle lineStyle = LineStyle.Solid;
	Color lineColor = Color.Black;
	float lineWeight = 1f;
	int lineDirY;
	bool anchorBottom = false;

	/// <summary>
	/// These endpoints are the primary geometry. m_location and m_size are kept in step with them
	/// by UpdateLocSize and InternalLocationChanged.
	/// </summary>
	float x1;
	float y1; //using fields instead of a rectangle improves precision
	float x2;
	float y2;
	#endregion

	#region Constructor
	/// <summary>
	/// The default 1 by 0 size gives a horizontal line one unit long.
	/// </summary>
	public Line() : base()
	{
		Size = new SizeF(1, 0);
	}
	#endregion

	/// <summary>
	/// Rebuilds the endpoints from the box, using the direction flags to decide which end is which.
	/// Example: x1=3 and x2=1 give location X=1, width 2 and lineDirX=1; moving the box to X=5 then
	/// yields x2=5 and x1=7.
	/// </summary>
	internal override void InternalLocationChanged()
	{
		if (lineDirX == 0)
		{
			x1 = this.m_location.X;
			x2 = this.m_location.X + m_size.Width;
		}
		else
		{
			x2 = this.m_location.X;
			x1 = this.m_location.X + m_size.Width;
		}
		if (lineDirY == 0)
		{
			y1 = this.m_location.Y;
			y2 = this.m_location.Y + m_size.Height;
		}
		else
		{
			y2 = this.m_location.Y;
			y1 = this.m_location.Y + m_size.Height;
		}
	}

	internal override void InternalSizeChanged()
	{
		LocationChanged();
	}

	#region Properties

	#region Appearance
	[DefaultValue(typeof(LineStyle), "Solid")]
	[LocalizedDescription("Desc_Line_LineStyle")]
	[Category("Appearance")]
	public LineStyle LineStyle
	{
		get
		{
			return lineStyle;
		}
		set
		{
			lineStyle = value;
		}
	}

	[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
	[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, " + AssemblyRef.Design, typeof(System.Drawing.Design.UITypeEditor))]
	[DefaultValue(typeof(Color), "Black")]
	[LocalizedDescription("Desc_Line_LineColor")]
	[Category("Appearance")]
	public Color LineColor
	{
		get
		{
			return lineColor;
		}
		set
		{
			lineColor = value;
		}
	}

	[LocalizedDescription("Desc_Line_LineWeight")]
	[Category("Appearance")]
	public float LineWeight
	{
		get
		{
			return lineWeight;
		}
		set
		{
			// For example, 100 or -0.5 throws ArgumentException, while 0 is accepted.
			if (value > MAX_WEIGHT_VALUE || value < MIN_WEIGHT_VALUE)
				throw new ArgumentException(String.Format(Resources.LineWeightException, value, nameof(LineWeight), MAX_WEIGHT_VALUE, MIN_WEIGHT_VALUE));
			if (lineWeight != value)
			{
				lineWeight = value;
			}
		}
	}

	[LocalizedDescription("Desc_Line_AnchorBottom")]
	[Category("Appearance")]
	[DefaultValue(false)]
	public bool AnchorBottom
	{
		get => anchorBottom;
		set => anchorBottom = value;
	}
	#endregion

	/// <summary>
	/// Derives the box as the min corner plus absolute differences and records the direction.
	/// Example: x1=4, x2=1, y1=0, y2=2 give location (1,0), size (3,2), lineDirX=1 and lineDirY=0.
	/// </summary>
	private void UpdateLocSize()
	{
		m_location = new PointF(Math.Min(x1, x2), Math.Min(y1, y2));
		lineDirX = x1 <= x2 ? 0 : 1;
		m_size = new SizeF(Math.Abs(x1 - x2), Math.Abs(y1 - y2));
		lineDirY = y1 <= y2 ? 0 : 1;
	}

	[LocalizedDescription("Desc_Line_X1")]
	[Category("Layout")]
	public float X1
	{
		get { return x1; }
		set
		{
			x1 = value;
			UpdateLocSize();
		}
	}

	[LocalizedDescription("Desc_Line_Y1")]
	[Category("Layout")]
	public float Y1
	{
		get { return y1; }
		set
		{
			// Only the vertical coordinates are checked against BOUNDSCONSTRAINTS; the value is
			// rejected before any field changes.
			if (value < BOUNDSCONSTRAINTS.Top || value > BOUNDSCONSTRAINTS.Bottom)
				throw new ArgumentOutOfRangeException("Y1", string.Format(Resources.LineLocationException, "Y1", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
			y1 = value;
			UpdateLocSize();
		}
	}

	[LocalizedDescription("Desc_Line_X2")]
	[Category("Layout")]
	public float X2
	{
		get { return x2; }
		set
		{
			x2 = value;
			UpdateLocSize();
		}
	}

	[LocalizedDescription("Desc_Line_Y2")]
	[Category("Layout")]
	public float Y2
	{
		get { return y2; }
		set
		{
			if (value < BOUNDSCONSTRAINTS.Top || value > BOUNDSCONSTRAINTS.Bottom)
				throw new ArgumentOutOfRangeException("Y2", string.Format(Resources.LineLocationException, "Y2", BOUNDSCONSTRAINTS.Left, BOUNDSCONSTRAINTS.Right));
			y2 = value;
			UpdateLocSize();
		}
	}

	/// <summary>
	/// The box is hidden from the property grid and designer serialization because the endpoint
	/// properties are what gets edited and saved.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override SizeF Size
	{
		get { return base.Size; }
		set { base.Size = value; }
	}

	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override PointF Location
	{
		get { return base.Location; }
		set { base.Location = value; }
	}

	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override string DataField
	{
		get { return base.DataField; }
		set { base.DataField = value; }
	}

	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override Border Border { get { return base.Border; } }

	protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
	{
		get
		{
			return GrapeCity.ActiveReports.Document.Section.ControlType.Line;
		}
	}

	protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
	{
		RectangleF bounds = RectangleF.Empty;
		bounds.X = pageOffset.X + x1;
		bounds.Y = pageOffset.Y + y1;
		bounds.Width = pageOffset.X + x2;
		bounds.Height = pageOffset.Y + y2;
		return bounds;
	}
	#endregion

	#region IXMLSerializable

	/// <summary>
	/// Transparent lines draw nothing. Double lines use DrawDoubleLine, and every other style sets
	/// a pen style before calling DrawLine.
	/// </summary>
	void IRenderableItem.Render(GrapeCity.ActiveReports.Document.Section.DrawCanvas canvas, PointF offset, float parentWidth, float parentHeight)
	{
		if (LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent)
			return;

		canvas.ForeColor = lineColor;
		// The cast truncates the weight, so 1.9 becomes a pen width of 1 and any weight below 1
		// becomes 0.
		canvas.PenWidth = (short)lineWeight;

		if (lineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)
		{
			canvas.DrawDoubleLine(offset.X + x1, offset.Y + y1, offset.X + x2, offset.Y + y2);
		}
		else
		{
			// The style is mapped to PenStyles by its numeric value, so the two enums must keep
			// matching numbers.
			canvas.PenStyle = (GrapeCity.ActiveReports.Document.Section.PenStyles)(int)this.LineStyle;
			canvas.DrawLine(offset.X + x1, offset.Y + y1, offset.X + x2, offset.Y + y2);
		}
	}

	/// <summary>
	/// Endpoints are multiplied by 1440 and written with the invariant culture, so the decimal
	/// separator does not depend on the machine's locale.
	/// </summary>
	protected override void WriteBounds(XmlElement controlNode)
	{
		float x1 = this.x1 * 1440f;
		float y1 = this.y1 * 1440f;
		float x2 = this.x2 * 1440f;
		float y2 = this.y2 * 1440f;

		ReportUtilities.WriteStringAttr(controlNode, "X1", x1.ToString(System.Globalization.CultureInfo.InvariantCulture));
		ReportUtilities.WriteStringAttr(controlNode, "Y1", y1.ToString(System.Globalization.CultureInfo.InvariantCulture));
		ReportUtilities.WriteStringAttr(controlNode, "X2", x2.ToString(System.Globalization.CultureInfo.InvariantCulture));
		ReportUtilities.WriteStringAttr(controlNode, "Y2", y2.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Returns false as soon as any of the four attributes is missing. Otherwise it parks the raw
	/// endpoints in m_location and m_size, and ReadXml then moves them into x1..y2 and recomputes
	/// the real box.
	/// </summary>
	protected override bool ReadBounds(XmlNode controlNode)
	{
		XmlNode attrNode = controlNode.Attributes.GetNamedItem("X1");
		if (attrNode == null)
			return false;
		float x1 = float.Parse(attrNode.Value, System.Globalization.CultureInfo.InvariantCulture);

		attrNode = controlNode.Attributes.GetNamedItem("Y1");
		if (attrNode == null)
			return false;
		float y1 = float.Parse(attrNode.Value, System.Globalization.CultureInfo.InvariantCulture);

		attrNode = controlNode.Attributes.GetNamedItem("X2");
		if (attrNode == null)
			return false;
		float x2 = float.Parse(attrNode.Value, System.Globalization.CultureInfo.InvariantCulture);

		attrNode = controlNode.Attributes.GetNamedItem("Y2");
		if (attrNode == null)
			return false;
		float y2 = float.Parse(attrNode.Value, System.Globalization.CultureInfo.InvariantCulture);

		m_location.X = x1 / 1440.0f;
		m_location.Y = y1 / 1440.0f;
		m_size.Width = x2 / 1440.0f;
		m_size.Height = y2 / 1440.0f;
		return true;
	}

	protected override bool WriteXml(XmlElement controlNode)
	{
		// The Type attribute is written before the base attributes, even if the base write then
		// fails.
		ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Line");
		if (!base.WriteXml(controlNode))
		{
			return false;
		}

		// Appearance values equal to their defaults are omitted; ReadXml restores those defaults
		// when the attributes are absent.
		if (lineColor != Color.Black)
		{
			ReportUtilities.WriteI4Attr(controlNode, "LineColor", ReportUtilities.ColorToRGBInt(lineColor));
		}

		if (lineStyle != LineStyle.Solid)
		{
			ReportUtilities.WriteI4Attr(controlNode, "LineStyle", (int)lineStyle);
		}

		if (lineWeight != 1f)
		{
			ReportUtilities.WriteStringAttr(controlNode, "LineWeight", lineWeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		if (anchorBottom)
			ReportUtilities.WriteBoolAttr(controlNode, "ANCHORB", true);
		return true;
	}

	/// <summary>
	/// After the base read, the location and size fields hold the endpoints placed there by
	/// ReadBounds. They are copied to x1..y2 and UpdateLocSize replaces them with the true box. A
	/// component change is raised whether or not the base read succeeds.
	/// </summary>
	protected override bool ReadXml(XmlNode controlNode)
	{
		if (!base.ReadXml(controlNode))
		{
			RaiseOnComponentChanged();
			return false;
		}
		x1 = this.m_location.X;
		y1 = this.m_location.Y;
		x2 = this.m_size.Width;
		y2 = this.m_size.Height;
		UpdateLocSize();

		int nTemp = 0;
		// Each property is reset to its default before the optional read, so a missing attribute
		// never leaves a value from an earlier load.
		lineColor = Color.Black;
		if (PropertyNames2.ReadInt32(controlNode, "LineColor", ref nTemp))
		{
			lineColor = ReportUtilities.RGBIntToColor(nTemp);
		}

		lineStyle = LineStyle.Solid;
		if (PropertyNames2.ReadInt32(controlNode, "LineStyle", ref nTemp))
		{
			lineStyle = (LineStyle)nTemp;
		}

		lineWeight = 1f;
		PropertyNames2.ReadSingle(controlNode, "LineWeight", ref lineWeight);

		anchorBottom = false;
		PropertyNames2.ReadBool(controlNode, "ANCHORB", ref anchorBottom);

		RaiseOnComponentChanged();
		return true;
	}

	#endregion IXMLSerializable

	#region Quick-save/load

	/// <summary>
	/// Coordinates are written unscaled in the order x1, x2, y1, y2, which differs from the XML
	/// order; ReadBounds(BinaryReader) must read them in exactly this order.
	/// </summary>
	protected override void WriteBounds(BinaryWriter binWriter)
	{
		binWriter.Write(x1);
		binWriter.Write(x2);
		binWriter.Write(y1);
		binWriter.Write(y2);
	}

	private enum QuickSaveFlags : uint
	{
		LINECOLOR = 16,
		LINESTYLE = 32,
		LINEWEIGHT = 64,
	}

	/// <summary>
	/// The base data comes first, then a flag word saying which non-default appearance values
	/// follow. Only flagged values are written, and they go in the order colour, style, weight.
	/// </summary>
	protected override void QuickSave(BinaryWriter writer)
	{
		base.QuickSave(writer);
		QuickSaveFlags flags = 0;
		if (lineColor != Color.Black)
			flags |= QuickSaveFlags.LINECOLOR;
		if (lineStyle != LineStyle.Solid)
			flags |= QuickSaveFlags.LINESTYLE;
		if (lineWeight != 1f)
			flags |= QuickSaveFlags.LINEWEIGHT;

		writer.Write((uint)flags);
		if ((flags & QuickSaveFlags.LINECOLOR) != 0)
			writer.Write(lineColor.ToArgb());
		if ((flags & QuickSaveFlags.LINESTYLE) != 0)
			writer.Write((int)lineStyle);
		if ((flags & QuickSaveFlags.LINEWEIGHT) != 0)
			writer.Write(lineWeight);
	}

	protected override void ReadBounds(BinaryReader binReader)
	{
		x1 = binReader.ReadSingle();
		x2 = binReader.ReadSingle();
		y1 = binReader.ReadSingle();
		y2 = binReader.ReadSingle();
		UpdateLocSize();
	}

	protected override void QuickLoad(BinaryReader reader)
	{
		base.QuickLoad(reader);
		// Values are read in the same order QuickSave wrote them; any value whose flag is clear is
		// set to its default rather than left unchanged.
		QuickSaveFlags flags = (QuickSaveFlags)reader.ReadUInt32();
		if ((flags & QuickSaveFlags.LINECOLOR) != 0)
			lineColor = ReadColor(reader);
		else
			lineColor = Color.Black;

		if ((flags & QuickSaveFlags.LINESTYLE) != 0)
			lineStyle = (LineStyle)reader.ReadInt32();
		else
			lineStyle = LineStyle.Solid;

		if ((flags & QuickSaveFlags.LINEWEIGHT) != 0)
			lineWeight = reader.ReadSingle();
		else
			lineWeight = 1f;
	}

	#endregion Quick-save/load
}
#endregion
}
