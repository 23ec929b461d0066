using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Support;
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// This class represents a border around an area.
	/// </summary>
	/// <remarks>
	/// Each border have six aspects: left, top, right, bottom, 
	/// Style of each border, Color of each border, and a bool value indicating
	/// whether the border has shadow.
	/// </remarks>
	[TypeConverter(typeof(BorderConverter))]
	public class Border
	{
		/// <summary>
		/// Indexed by the BorderLineStyle value, so the enum's numeric values must stay within
		/// 0..13 and keep this order. The int value of each entry is used as the line width in
		/// points before dividing by the page scale.
		/// </summary>
		private static readonly BorderThickness[] m_btThickness = new BorderThickness[14]
		{
			BorderThickness.None,
			BorderThickness.Solid,
			BorderThickness.Solid,
			BorderThickness.Solid,
			BorderThickness.Solid,
			BorderThickness.Solid,
			BorderThickness.Solid,
			BorderThickness.ThickSolid,
			BorderThickness.ThickSolid,
			BorderThickness.ThickSolid,
			BorderThickness.ThickSolid,
			BorderThickness.ThickSolid,
			BorderThickness.ThickSolid,
			BorderThickness.ExtraThickSolid
		};

		/// <summary>
		/// Indexed by the BorderLineStyle value. It has one more entry than the thickness table, so
		/// a style of 14 gets a pen style here but makes GetBorderLineWidth throw
		/// IndexOutOfRangeException.
		/// </summary>
		internal static DashStyle[] m_bPenStyle = new DashStyle[15]
		{
			DashStyle.Solid,
			DashStyle.Solid,
			DashStyle.Dash,
			DashStyle.Dot,
			DashStyle.DashDot,
			DashStyle.DashDotDot,
			DashStyle.Solid,
			DashStyle.Solid,
			DashStyle.Dash,
			DashStyle.Dot,
			DashStyle.DashDot,
			DashStyle.DashDotDot,
			DashStyle.Solid,
			DashStyle.Solid,
			DashStyle.Solid
		};

		/// <summary>
		/// This is the width for one shadow layer.
		/// </summary>
		public const float ShadowLineWidth = 3f;

		private const float _rightShadowXOffset = 1.5f;

		private const float _rightShadowTopOffset = 3f;

		private const float _rightShadowBottomOffset = 1.5f;

		private const float _bottomShadowYOffset = 1.5f;

		private const float _bottomShadowLeftOffset = 3f;

		private const float _bottomShadowRightOffset = 1.5f;

		private bool m_bShadow;

		/// <summary>
		/// Side order in both arrays is top = 0, left = 1, right = 2, bottom = 3. The binary and
		/// XML formats and every index in this class depend on this order.
		/// </summary>
		private readonly BorderLineStyle[] m_lsSides = new BorderLineStyle[4];

		private readonly Color[] m_crSides = new Color[4]
		{
			Color.Black,
			Color.Black,
			Color.Black,
			Color.Black
		};

		/// <summary>
		/// Get the width of a <see cref="T:GrapeCity.ActiveReports.Border" /> instance.
		/// </summary>
		/// <param name="borderLineStyle">The line style of the border.</param>
		/// <param name="pageScale">The page scale.</param>
		/// <returns>Returns border line width in inches. 
		/// I.e. value in typographical points divided by 72.</returns>
		public static float GetBorderLineWidth(BorderLineStyle borderLineStyle, float pageScale)
		{
			// The thickness enum value is the width in points. For example, a thickness of 2 at
			// pageScale 72 gives 2 / 72 ≈ 0.028 inch. A pageScale of 0 gives infinity.
			return (int)m_btThickness[(int)borderLineStyle] / pageScale;
		}

		/// <summary>
		/// <see cref="E:GrapeCity.ActiveReports.Border.PropertyChanged" /> event
		/// occurs when one of the border properties has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public Border()
		{
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Sides are printed in left, top, right, bottom order, so the indexes are 1, 0, 2, 3.
			// FromArgb(ToArgb()) drops the color name so only the ARGB value is shown.
			stringBuilder.AppendFormat("Colors, Left {0} Top {1} Right {2} Bottom {3}\r\n", Color.FromArgb(m_crSides[1].ToArgb()), Color.FromArgb(m_crSides[0].ToArgb()), Color.FromArgb(m_crSides[2].ToArgb()), Color.FromArgb(m_crSides[3].ToArgb()));
			stringBuilder.AppendFormat("Border Styles, Left {0} Top {1} Right {2} Bottom {3}\r\n", m_lsSides[1], m_lsSides[0], m_lsSides[2], m_lsSides[3]);
			// This line prints the same line styles as the previous line under the "Rectangle"
			// heading.
			stringBuilder.AppendFormat("Rectangle, Left {0} Top {1} Right {2} Bottom {3}\r\n", m_lsSides[1], m_lsSides[0], m_lsSides[2], m_lsSides[3]);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// To access the style of each border of a <see cref="T:GrapeCity.ActiveReports.Border" />
		/// instance.
		/// </summary>
		[Browsable(false)]
		public BorderLineStyle[] LineStyleOfEdges => m_lsSides;

		/// <summary>
		/// To access the color of each border of a <see cref="T:GrapeCity.ActiveReports.Border" />
		/// instance.
		/// </summary>
		[Browsable(false)]
		public Color ColorOfEdges(int index)
		{
			// The index follows the side order top, left, right, bottom. An index outside 0..3
			// throws IndexOutOfRangeException.
			return m_crSides[index];
		}

		/// <summary>
		/// Returns a copy of a border instance.
		/// </summary>
		/// <returns>A copy of a border instance.</returns>
		public Border Clone()
		{
			Border border = new Border();
			// The array copies already carry every value. The property assignments that follow
			// also raise PropertyChanged on the new instance, but nobody has subscribed to it yet.
			m_crSides.CopyTo(border.m_crSides, 0);
			m_lsSides.CopyTo(border.m_lsSides, 0);
			border.TopColor = TopColor;
			border.LeftColor = LeftColor;
			border.BottomColor = BottomColor;
			border.RightColor = RightColor;
			border.TopStyle = TopStyle;
			border.LeftStyle = LeftStyle;
			border.BottomStyle = BottomStyle;
			border.RightStyle = RightStyle;
			border.Shadow = m_bShadow;
			return border;
		}

		/// <summary>
		/// Gets or sets the color of the top border.
		/// </summary>
		/// <remarks>
		/// This is different from Color operation, It will only
		/// change the color of the top border.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color TopColor
		{
			get
			{
				return m_crSides[0];
			}
			set
			{
				// The event is raised even when the value is unchanged, so subscribers can see
				// repeated notifications.
				if (m_crSides[0] != value)
				{
					m_crSides[0] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("TopColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the bottom border.
		/// </summary>
		/// <remarks>
		/// This is different from Color operation, It will only
		/// change the color of the bottom border.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color BottomColor
		{
			get
			{
				return m_crSides[3];
			}
			set
			{
				if (m_crSides[3] != value)
				{
					m_crSides[3] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("BottomColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the left border.
		/// </summary>
		/// <remarks>
		/// This is different from Color operation, It will only
		/// change the color of the left border.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color LeftColor
		{
			get
			{
				return m_crSides[1];
			}
			set
			{
				if (m_crSides[1] != value)
				{
					m_crSides[1] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("LeftColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the right border.
		/// </summary>
		/// <remarks>
		/// This is different from Color operation, It will only
		/// change the color of the right border.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color RightColor
		{
			get
			{
				return m_crSides[2];
			}
			set
			{
				if (m_crSides[2] != value)
				{
					m_crSides[2] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("RightColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of all of the four borders of border object.
		/// </summary>
		/// <remarks>
		/// This will change the color of all the borders to the new color.
		/// </remarks>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color Color
		{
			get
			{
				// Reading the combined value reports only the right side, so it can differ from
				// the other sides when they were set one at a time.
				return m_crSides[2];
			}
			set
			{
				if (m_crSides[1] != value)
				{
					m_crSides[1] = value;
				}
				if (m_crSides[2] != value)
				{
					m_crSides[2] = value;
				}
				if (m_crSides[0] != value)
				{
					m_crSides[0] = value;
				}
				if (m_crSides[3] != value)
				{
					m_crSides[3] = value;
				}
				// A single "Color" notification is raised for all four sides, not one per side.
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Color"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the line style of the top.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderLineStyle), "None")]
		public BorderLineStyle TopStyle
		{
			get
			{
				return m_lsSides[0];
			}
			set
			{
				if (m_lsSides[0] != value)
				{
					m_lsSides[0] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("TopStyle"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the line style of the bottom.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderLineStyle), "None")]
		public BorderLineStyle BottomStyle
		{
			get
			{
				return m_lsSides[3];
			}
			set
			{
				if (m_lsSides[3] != value)
				{
					m_lsSides[3] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("BottomStyle"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the line style of the left.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderLineStyle), "None")]
		public BorderLineStyle LeftStyle
		{
			get
			{
				return m_lsSides[1];
			}
			set
			{
				if (m_lsSides[1] != value)
				{
					m_lsSides[1] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("LeftStyle"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the line style of the right.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderLineStyle), "None")]
		public BorderLineStyle RightStyle
		{
			get
			{
				return m_lsSides[2];
			}
			set
			{
				if (m_lsSides[2] != value)
				{
					m_lsSides[2] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("RightStyle"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderLineStyle), "None")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BorderLineStyle Style
		{
			get
			{
				// As with Color, the getter reports only the right side.
				return m_lsSides[2];
			}
			set
			{
				if (m_lsSides[1] != value)
				{
					m_lsSides[1] = value;
				}
				if (m_lsSides[2] != value)
				{
					m_lsSides[2] = value;
				}
				if (m_lsSides[0] != value)
				{
					m_lsSides[0] = value;
				}
				if (m_lsSides[3] != value)
				{
					m_lsSides[3] = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Style"));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the border has a shadow.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Shadow
		{
			get
			{
				return m_bShadow;
			}
			set
			{
				if (m_bShadow != value)
				{
					m_bShadow = value;
				}
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Shadow"));
				}
			}
		}

		/// <summary>
		/// Read from a file.
		/// </summary>
		/// <param name="reader">A pointer to the file to be read from.</param>
		/// <param name="fileVersion">The version of the file to be read.</param>
		public void Read(BinaryReader reader, short fileVersion)
		{
			// Files before version 3 start with a 16-bit field that is skipped. Each style is then
			// stored as a 32-bit int, and only its low byte is kept.
			if (fileVersion < 3)
			{
				reader.ReadUInt16();
				m_lsSides[0] = (BorderLineStyle)(byte)reader.ReadInt32();
				m_lsSides[1] = (BorderLineStyle)(byte)reader.ReadInt32();
				m_lsSides[2] = (BorderLineStyle)(byte)reader.ReadInt32();
				m_lsSides[3] = (BorderLineStyle)(byte)reader.ReadInt32();
			}
			else
			{
				m_lsSides[0] = (BorderLineStyle)(byte)reader.ReadInt16();
				m_lsSides[1] = (BorderLineStyle)(byte)reader.ReadInt16();
				m_lsSides[2] = (BorderLineStyle)(byte)reader.ReadInt16();
				m_lsSides[3] = (BorderLineStyle)(byte)reader.ReadInt16();
			}
			// The order must match Write: four styles, then four colors, then the shadow flag,
			// with sides always in top, left, right, bottom order.
			int topColor = reader.ReadInt32();
			int leftColor = reader.ReadInt32();
			int rightColor = reader.ReadInt32();
			int bottomColor = reader.ReadInt32();
			if (fileVersion < 3)
			{
				// Old files store the color as R | G<<8 | B<<16 with no alpha, so FromArgb(r, g,
				// b) gives an opaque color. For example, 0x0000FF becomes pure red.
				m_crSides[0] = Color.FromArgb((byte)topColor, (byte)((short)topColor >> 8), (byte)(topColor >> 16));
				m_crSides[1] = Color.FromArgb((byte)leftColor, (byte)((short)leftColor >> 8), (byte)(leftColor >> 16));
				m_crSides[2] = Color.FromArgb((byte)rightColor, (byte)((short)rightColor >> 8), (byte)(rightColor >> 16));
				m_crSides[3] = Color.FromArgb((byte)bottomColor, (byte)((short)bottomColor >> 8), (byte)(bottomColor >> 16));
			}
			else
			{
				m_crSides[0] = Color.FromArgb(topColor);
				m_crSides[1] = Color.FromArgb(leftColor);
				m_crSides[2] = Color.FromArgb(rightColor);
				m_crSides[3] = Color.FromArgb(bottomColor);
			}
			if (fileVersion < 3)
			{
				// Old files store the shadow as a 16-bit flag followed by a 16-bit padding field.
				m_bShadow = reader.ReadInt16() != 0;
				reader.ReadInt16();
			}
			else
			{
				m_bShadow = reader.ReadBoolean();
			}
		}

		/// <summary>
		/// Copy from a border.
		/// </summary>
		/// <param name="border">The border to be copied.</param>
		public void CopyTo(Border border)
		{
			// Unlike the setters, this copies the values straight into the fields and raises no
			// PropertyChanged on the target.
			m_lsSides.CopyTo(border.m_lsSides, 0);
			m_crSides.CopyTo(border.m_crSides, 0);
			border.m_bShadow = m_bShadow;
		}

		/// <summary>
		/// Write the border information into a report file.
		/// </summary>
		/// <param name="writer">A pointer to the file to be written to.</param>
		/// <param name="fileVersion">The version of the file to be written.</param>
		public void Write(BinaryWriter writer, short fileVersion)
		{
			if (fileVersion < 3)
			{
				// This zero is the leading and trailing 16-bit padding that Read skips for old
				// files.
				short value = 0;
				writer.Write(value);
				writer.Write((int)m_lsSides[0]);
				writer.Write((int)m_lsSides[1]);
				writer.Write((int)m_lsSides[2]);
				writer.Write((int)m_lsSides[3]);
				// Alpha is dropped here, so a transparent color written to an old-format file
				// reads back as opaque.
				int value2 = (int)(m_crSides[0].R + (m_crSides[0].G << 8) + (m_crSides[0].B << 16));
				writer.Write(value2);
				value2 = (int)(m_crSides[1].R + (m_crSides[1].G << 8) + (m_crSides[1].B << 16));
				writer.Write(value2);
				value2 = (int)(m_crSides[2].R + (m_crSides[2].G << 8) + (m_crSides[2].B << 16));
				writer.Write(value2);
				value2 = (int)(m_crSides[3].R + (m_crSides[3].G << 8) + (m_crSides[3].B << 16));
				writer.Write(value2);
				writer.Write((short)(m_bShadow ? 1 : 0));
				writer.Write(value);
			}
			else
			{
				writer.Write((short)m_lsSides[0]);
				writer.Write((short)m_lsSides[1]);
				writer.Write((short)m_lsSides[2]);
				writer.Write((short)m_lsSides[3]);
				writer.Write(m_crSides[0].ToArgb());
				writer.Write(m_crSides[1].ToArgb());
				writer.Write(m_crSides[2].ToArgb());
				writer.Write(m_crSides[3].ToArgb());
				// The shadow is written as a single byte, which matches ReadBoolean.
				writer.Write(m_bShadow);
			}
		}

		/// <summary>
		/// Read from a xml node.
		/// </summary>
		/// <param name="controlNode">The xml node to be read from.</param>
		public void ReadXml(XmlNode controlNode)
		{
			// A side is read only when its style attribute is present. A missing or -1 color falls
			// back to black, which matches WriteXml leaving black out.
			int color = 0;
			XmlNode xmlNode = controlNode.Attributes.GetNamedItem("BorderLeftStyle");
			if (xmlNode != null)
			{
				// int.Parse throws FormatException on text that is not a number.
				LeftStyle = (BorderLineStyle)(byte)int.Parse(xmlNode.Value);
				color = AttributeHelper.ReadIntOrDefault(controlNode, "BorderLeftColor");
				if (-1 == color)
				{
					LeftColor = Color.Black;
				}
				else
				{
					LeftColor = ColorHelper2.RGBIntToColor(color);
				}
			}
			xmlNode = controlNode.Attributes.GetNamedItem("BorderTopStyle");
			if (xmlNode != null)
			{
				TopStyle = (BorderLineStyle)(byte)int.Parse(xmlNode.Value);
				color = AttributeHelper.ReadIntOrDefault(controlNode, "BorderTopColor");
				if (-1 == color)
				{
					TopColor = Color.Black;
				}
				else
				{
					TopColor = ColorHelper2.RGBIntToColor(color);
				}
			}
			xmlNode = controlNode.Attributes.GetNamedItem("BorderRightStyle");
			if (xmlNode != null)
			{
				RightStyle = (BorderLineStyle)(byte)int.Parse(xmlNode.Value);
				color = AttributeHelper.ReadIntOrDefault(controlNode, "BorderRightColor");
				if (-1 == color)
				{
					RightColor = Color.Black;
				}
				else
				{
					RightColor = ColorHelper2.RGBIntToColor(color);
				}
			}
			xmlNode = controlNode.Attributes.GetNamedItem("BorderBottomStyle");
			if (xmlNode != null)
			{
				BottomStyle = (BorderLineStyle)(byte)int.Parse(xmlNode.Value);
				color = AttributeHelper.ReadIntOrDefault(controlNode, "BorderBottomColor");
				if (-1 == color)
				{
					BottomColor = Color.Black;
				}
				else
				{
					BottomColor = ColorHelper2.RGBIntToColor(color);
				}
			}
		}

		/// <summary>
		/// Write the information into a xml node.
		/// </summary>
		/// <param name="controlNode">The xml node to be written to.</param>
		public void WriteXml(XmlElement controlNode)
		{
			// Sides with style None are skipped along with their color, so a non-black color on a
			// None side does not survive an XML round trip.
			if (LeftStyle != BorderLineStyle.None)
			{
				AttributeHelper.WriteInt32Attr(controlNode, "BorderLeftStyle", (byte)LeftStyle);
				if (LeftColor != Color.Black)
				{
					AttributeHelper.WriteInt32Attr(controlNode, "BorderLeftColor", ColorHelper2.ColorToRGBInt(LeftColor));
				}
			}
			if (TopStyle != BorderLineStyle.None)
			{
				AttributeHelper.WriteInt32Attr(controlNode, "BorderTopStyle", (byte)TopStyle);
				if (TopColor != Color.Black)
				{
					AttributeHelper.WriteInt32Attr(controlNode, "BorderTopColor", ColorHelper2.ColorToRGBInt(TopColor));
				}
			}
			if (RightStyle != BorderLineStyle.None)
			{
				AttributeHelper.WriteInt32Attr(controlNode, "BorderRightStyle", (byte)RightStyle);
				if (RightColor != Color.Black)
				{
					AttributeHelper.WriteInt32Attr(controlNode, "BorderRightColor", ColorHelper2.ColorToRGBInt(RightColor));
				}
			}
			if (BottomStyle != BorderLineStyle.None)
			{
				AttributeHelper.WriteInt32Attr(controlNode, "BorderBottomStyle", (byte)BottomStyle);
				if (BottomColor != Color.Black)
				{
					AttributeHelper.WriteInt32Attr(controlNode, "BorderBottomColor", ColorHelper2.ColorToRGBInt(BottomColor));
				}
			}
		}

		/// <summary>
		/// The pen style to draw border lines.
		/// </summary>
		/// <param name="edge">the border edge on which the pen will draw</param>
		/// <returns>DashStyle of the pen.</returns>
		public DashStyle PenStyle(int edge)
		{
			return m_bPenStyle[(int)m_lsSides[edge]];
		}

		public void GetShadowLinePosition(BorderEdges borderEdges, RectangleF borderRect, float pageScale, out PointF shadowStart, out PointF shadowEnd)
		{
			// Only the right and bottom sides can have a shadow.
			if (borderEdges != BorderEdges.Right && borderEdges != BorderEdges.Bottom)
			{
				throw new ArgumentException("Shadow only shows on right and bottom side.");
			}
			BorderLineStyle borderLineStyle = m_lsSides[(int)borderEdges];
			if (borderLineStyle == BorderLineStyle.Double || borderLineStyle == BorderLineStyle.ThickDouble)
			{
				// The inflation uses the width of the right side's style, even when the bottom
				// edge is asked for, but only when the asked-for edge is Double or ThickDouble.
				// This pushes the shadow outside the outer line of the double border.
				float num = 2f * GetBorderLineWidth(m_lsSides[2], pageScale);
				borderRect.Inflate(num, num);
			}
			if (borderEdges == BorderEdges.Right)
			{
				// These numbers are the private offset constants, divided by pageScale. The right
				// shadow starts 3 units below the top and ends 1.5 units past the bottom.
				float num = borderRect.Right + 1.5f / pageScale;
				shadowStart = new PointF(num, borderRect.Y + 3f / pageScale);
				shadowEnd = new PointF(num, borderRect.Bottom + 1.5f / pageScale);
			}
			else
			{
				float num = borderRect.Bottom + 1.5f / pageScale;
				shadowStart = new PointF(borderRect.X + 3f / pageScale, num);
				shadowEnd = new PointF(borderRect.Right + 1.5f / pageScale, num);
			}
		}

		public void Render(ArrayList borderLines, RectangleF bounds, float dpiX, float dpiY, float pageScale)
		{
			// The inch bounds are turned into device units, and each edge helper turns them back
			// into inches.
			RectangleF rectangleF = (bounds).TransformRectangle(x => x * dpiX, y => y * dpiY);
			RenderBorderEdge(borderLines, BorderEdges.Top, rectangleF,  rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.Right, rect.Y), dpiX, dpiY, pageScale);
			RenderBorderEdge(borderLines, BorderEdges.Left, rectangleF, rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.X, rect.Bottom), dpiX, dpiY, pageScale);
			RenderBorderEdge(borderLines, BorderEdges.Bottom, rectangleF, rect => new PointF(rect.X, rect.Bottom), rect => new PointF(rect.Right, rect.Bottom), dpiX, dpiY, pageScale);
			RenderBorderEdge(borderLines, BorderEdges.Right, rectangleF, rect => new PointF(rect.Right, rect.Y), rect => new PointF(rect.Right, rect.Bottom), dpiX, dpiY, pageScale);
			if (Shadow)
			{
				// The shadow takes the right side's dash pattern.
				DrawShadow(borderLines, rectangleF, dpiX, dpiY, pageScale, PenStyle(2));
			}
		}

		private void RenderBorderEdge(ArrayList borderLines, BorderEdges borderEdge, RectangleF rcDraw, Func<RectangleF, PointF> getStartPoint, Func<RectangleF, PointF> getEndPoint, float dpiX, float dpiY, float pageScale)
		{
			BorderLineStyle borderLineStyle = LineStyleOfEdges[(int)borderEdge];
			if (borderLineStyle == BorderLineStyle.None)
			{
				return;
			}
			// Color.Empty is not equal to Color.Black. Only an Empty color with the Solid style is
			// drawn as solid black; Empty with any other style keeps the Empty color.
			var isCustomBlackSolid = ColorOfEdges((int)borderEdge) == Color.Empty && borderLineStyle == BorderLineStyle.Solid;
			Color color = isCustomBlackSolid ? Color.Black : ColorOfEdges((int)borderEdge);
			DashStyle dashStyle = isCustomBlackSolid ? DashStyle.Solid : PenStyle((int)borderEdge);
			float borderLineWidth = GetBorderLineWidth(borderLineStyle, pageScale);
			RectangleF rectangleIn = (rcDraw).TransformRectangle(x => x / dpiX, y => y / dpiY);
			PointF startPoint = getStartPoint.Invoke(rectangleIn);
			PointF endPoint = getEndPoint.Invoke(rectangleIn);
			// The width is divided by dpiY for every edge, including vertical ones.
			BorderLine item = new BorderLine(dashStyle, borderLineWidth / dpiY, color, startPoint, endPoint);
			borderLines.Add(item);
			if (borderLineStyle == BorderLineStyle.Double || borderLineStyle == BorderLineStyle.ThickDouble)
			{
				RectangleF rect = rcDraw;
				// Double borders add a second line pushed out by twice the line width on every
				// side, in device units.
				float num = 2f * borderLineWidth;
				rect.Inflate(num, num);
				rectangleIn = (rect).TransformRectangle(x => x / dpiX, y => y / dpiY);
				startPoint = getStartPoint.Invoke(rectangleIn);
				endPoint = getEndPoint.Invoke(rectangleIn);
				item = new BorderLine(dashStyle, borderLineWidth / dpiY, color, startPoint, endPoint);
				borderLines.Add(item);
			}
		}

		private void DrawShadow(ArrayList borderLines, RectangleF rcDraw, float dpiX, float dpiY, float pageScale, DashStyle style)
		{
			Color color = Color.Black;
			// The width is the public ShadowLineWidth of 3, scaled by the page scale.
			float borderLineWidth = 3f / pageScale;
			GetShadowLinePosition(BorderEdges.Right, rcDraw, pageScale, out var shadowStart, out var shadowEnd);
			// Both coordinates are divided by dpiX, so with dpiX different from dpiY the shadow's
			// Y position is off.
			BorderLine item = new BorderLine(style, borderLineWidth / dpiX, color, new PointF(shadowStart.X / dpiX, shadowStart.Y / dpiX), new PointF(shadowEnd.X / dpiX, shadowEnd.Y / dpiX));
			borderLines.Add(item);
			GetShadowLinePosition(BorderEdges.Bottom, rcDraw, pageScale, out shadowStart, out shadowEnd);
			item = new BorderLine(style, borderLineWidth / dpiX, color, new PointF(shadowStart.X / dpiX, shadowStart.Y / dpiX), new PointF(shadowEnd.X / dpiX, shadowEnd.Y / dpiX));
			borderLines.Add(item);
		}

		/// <summary>
		/// Return the space occupied by the <see cref="T:GrapeCity.ActiveReports.Border" /> object.
		/// </summary>
		/// <param name="pageScale">The page scale.</param>
		/// <returns>The space occupied by the <see cref="T:GrapeCity.ActiveReports.Border" />. If the 
		/// border doesn't take any space all margins are 0.</returns>
		public BorderMargins GetMargins(float pageScale)
		{
			// The cast truncates the width in inches to an int, so any width under one inch gives
			// a margin of 0.
			var left = (int)GetBorderLineWidth(m_lsSides[1], pageScale);
			var top = (int)GetBorderLineWidth(m_lsSides[0], pageScale);
			var right = (int)GetBorderLineWidth(m_lsSides[2], pageScale);
			var bottom = (int)GetBorderLineWidth(m_lsSides[3], pageScale);
			return new BorderMargins(left, top, right, bottom);
		}

		/// <summary>
		/// Returns the space occupied by the <see cref="T:GrapeCity.ActiveReports.Border" /> object.
		/// </summary>
		/// <param name="pageScale">The page scale.</param>
		/// <param name="dpiX">The dpi resolution.</param>
		/// <param name="dpiY">The dpi resolution.</param>
		/// <returns>The <see cref="T:GrapeCity.ActiveReports.Border" /> object's width and height in pixels.</returns>
		[Browsable(false)]
		public BorderMargins MarginsInPoints(float pageScale, float dpiX, float dpiY)
		{
			var margins = GetMargins(pageScale);
			// This turns points into device pixels and rounds half up. For example, 2 points at 96
			// dpi gives 2 * 96 / 72 + 0.5 = 3.17, which becomes 3.
			return new BorderMargins((int)(margins.Left * dpiX / 72f + 0.5f), (int)(margins.Top * dpiY / 72f + 0.5f), (int)(margins.Right * dpiX / 72f + 0.5f), (int)(margins.Bottom * dpiY / 72f + 0.5f));
		}


		/// <summary>
		/// It changes the bounds, so that when you draw borders in this bounds,
		/// they will occupy the same space as the space of the original bounds.
		/// </summary>
		/// <param name="pageScale">The page scale.</param>
		/// <param name="bounds">The original bounds.</param>
		/// <returns>The new bounds.</returns>
		public RectangleF Inflate(float pageScale, RectangleF bounds)
		{
			var margins = GetMargins(pageScale);
			// The bounds are shrunk by the margins on each side. Width or height can go negative
			// when the margins are larger than the bounds.
			bounds.X += margins.Left;
			bounds.Width -= margins.Left + margins.Right;
			bounds.Y += margins.Top;
			bounds.Height -= margins.Top + margins.Bottom;
			return bounds;
		}

		/// <summary>
		/// It changes the bounds, so that when you draw borders in this bounds,
		/// they will occupy the same space as the space of the original bounds.
		/// </summary>
		/// <param name="pageScale">The page scale.</param>
		/// <param name="bounds">The original bounds.</param>
		/// <param name="percentage">The percentage that the space borders occupied.</param>
		/// <returns>The new bounds.</returns>
		public RectangleF Inflate(float pageScale, RectangleF bounds, float percentage)
		{
			var margins = GetMargins(pageScale);
			// A percentage of 1 gives the same result as the two-argument overload, and 0 leaves
			// the bounds unchanged.
			bounds.X += margins.Left * percentage;
			bounds.Width -= (margins.Left + margins.Right) * percentage;
			bounds.Y += margins.Top * percentage;
			bounds.Height -= (margins.Top + margins.Bottom) * percentage;
			return bounds;
		}

		/// <summary>
		/// It changes the bounds, so that when you draw borders in this bounds,
		/// they will occupy the same space as the space of the original bounds.
		/// </summary>
		/// <param name="inchBounds">The original bounds.</param>
		/// <returns>The new bounds.</returns>
		public RectangleF InflateInches(DeviceInfo graphics, RectangleF inchBounds)
		{
			var margins = GetMargins(graphics.PageScale);
			// The margins are divided by the dpi to turn them into inches.
			inchBounds.X += margins.Left / graphics.DpiX;
			inchBounds.Width -= (margins.Left + margins.Right) / graphics.DpiX;
			inchBounds.Y += margins.Top / graphics.DpiY;
			inchBounds.Height -= (margins.Top + margins.Bottom) / graphics.DpiY;
			return inchBounds;
		}

		/// <summary>
		/// Check if a border is empty.
		/// </summary>
		/// <returns>true if the border is empty, false if not.</returns>
		public bool IsEmpty()
		{
			// Shadow is not checked, so a border with only a shadow still counts as empty.
			return TopStyle == BorderLineStyle.None && BottomStyle == BorderLineStyle.None && LeftStyle == BorderLineStyle.None && RightStyle == BorderLineStyle.None && TopColor == Color.Black && BottomColor == Color.Black && LeftColor == Color.Black && RightColor == Color.Black;
		}

		public class BorderMargins
		{
			internal BorderMargins(int argLeft, int argTop, int argRight, int argBottom)
			{
				Left = argLeft;
				Top = argTop;
				Right = argRight;
				Bottom = argBottom;
			}

			public int Left { get; }

			public int Top { get; }

			public int Right { get; }

			public int Bottom { get; }
		}
	}
}
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal static class RectangleExtensions
	{
		internal static RectangleF TransformRectangle(this RectangleF value, Func<float, float> transformX, Func<float, float> transformY)
		{
			// Width and height go through the same transform as the position, which is only right
			// for scaling without an offset.
			return new RectangleF(transformX(value.X), transformY(value.Y), transformX(value.Width), transformY(value.Height));
		}
	}
}
