/*
 * A report control that draws a shape built from parts of an ellipse or rectangle, using line and
 * background settings, and saves those settings in two formats. Rendering is passed to
 * ShapeRenderer through IControlRenderer.Render. Corner rounding is held as percentages in a
 * CornersRadius value, and the RectRadius properties turn those percentages into lengths. WriteXml
 * and ReadXml store XML attributes, writing only values that differ from a compared constant and
 * supplying a fallback when an attribute is absent. QuickSave and QuickLoad store a uint bit mask
 * followed by only the flagged values, in bit order. In both formats the base control's data comes
 * first, so writer and reader must keep the same sequence.
 */
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using PlatformInfo = GrapeCity.ActiveReports.Internal.ReportUtilities;
using XmlAttributeReader = GrapeCity.ActiveReports.Internal.PropertyNames2;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Provides a shape using portions of an ellipse or rectangle.
	/// </summary>
	/// <example>
	/// <code lang="cs" source="..\..\Shared\Examples\SectionReport\Shape.cs" region="Shape" title="C#" />
	/// <code lang="vb" source="..\..\Shared\Examples\SectionReport\vbShape.vb" region="Shape" title="VB" />
	/// </example>
	[ToolboxBitmap(typeof(Shape), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Shape.bmp")]
	[LocalizedDescription("Desc_Shape")]
	[LocalizedDisplayName(nameof(Resources.ShapeDisplayName))]
	[ToolboxItem(false)]
	[TypeConverter(typeof(ShapeConverter))]
	[DefaultProperty("Style")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportShapeDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
	[DefaultSize(1f, 0.5f)]
	public sealed class Shape : ARControl, IControlRenderer
	{
		/// <summary>
		/// Each value is a percentage, and a corner whose own value is null uses Default. With
		/// Default 10 and a 1 by 0.5 size, RectRadiusTL is 0.5 / 200 * 10 = 0.025.
		/// </summary>
		private CornersRadius _cornersRadius = new CornersRadius { Default = 10 };

		#region QuickSave flags
		/// <summary>
		/// Each bit set in the saved mask means one extra value follows the mask, and values are
		/// written and read in ascending bit order.
		/// </summary>
		[Flags]
		private enum QuickSaveFlags : uint
		{
			LINECOLOR = 0x0010,
			LINESTYLE = 0x0020,
			LINEWEIGHT = 0x0040,
			BACKCOLOR = 0x0080,
			SHAPE = 0x0100,
			ROUNDINGRADIUS = 0x0200,
			ROUNDINGRADIUSTOPLEFT = 0x0400,
			ROUNDINGRADIUSTOPRIGHT = 0x0800,
			ROUNDINGRADIUSBOTTOMRIGHT = 0x1000,
			ROUNDINGRADIUSBOTTOMLEFT = 0x2000,
		}
		#endregion

		#region public properties: static XML written
		/// <summary>
		/// Gets or sets the color to use for the end color of a gradient. About setting the hatch background, see <see cref="BackgroundPattern"/> property.
		/// </summary>
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription("Desc_Shape_BackColor")]
		[Category("Appearance")]
		public Color BackColor { get; set; } = Color.Transparent;

		/// <summary>
		/// Gets or sets the color to use for the start color of a gradient or background color of hatch pattern.
		/// </summary>
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_Shape_BackColor")]
		[Category("Appearance")]
		public Color BackColor2 { get; set; } = Color.Black;

		/// <summary>
		/// Gets or sets the type of gradient used to apply the background color of the Shape.
		/// </summary>
		[DefaultValue(GradientStyle.Vertical)]
		[LocalizedDescription("Desc_Shape_GradientStyle")]
		[Category("Appearance")]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.GradientEditor, SOLDENIX.ActiveReports.Chart.Win", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public GradientStyle GradientStyle { get; set; } = GradientStyle.Vertical;

		/// <summary>
		/// Gets or sets the pattern used to draw the Shape background.
		/// </summary>
		[DefaultValue(HatchStyle.DottedGrid)]
		[LocalizedDescription("Desc_Shape_BackgroundPattern")]
		[Category("Appearance")]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.PatternEditor, SOLDENIX.ActiveReports.Chart.Win", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public HatchStyle BackgroundPattern { get; set; } = HatchStyle.DottedGrid;

		/// <summary>
		/// Gets or sets the display of the Shape line.
		/// </summary>
		[DefaultValue(LineStyle.Solid)]
		[LocalizedDescription("Desc_Shape_LineStyle")]
		[Category("Appearance")]
		public LineStyle LineStyle { get; set; } = LineStyle.Solid;

		/// <summary>
		/// Gets or sets the color used to draw the Shape lines.
		/// </summary>
		[TypeConverter(typeof(ColorTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_Shape_LineColor")]
		[Category("Appearance")]
		public Color LineColor { get; set; } = Color.Black;

		/// <summary>
		/// Gets or set the width of the Shape lines in points.
		/// </summary>
		[DefaultValue(1F)]
		[LocalizedDescription("Desc_Shape_LineWeight")]
		[Category("Appearance")]
		public float LineWeight { get; set; } = 1.0F;

		/// <summary>
		/// Gets or sets the style used to fill the Shape background.
		/// </summary>
		[DefaultValue(BackgroundStyle.Solid)]
		[LocalizedDescription("Desc_Shape_BackStyle")]
		[Category("Appearance")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		public BackgroundStyle BackgroundStyle { get; set; }

		/// <summary>
		/// Gets or sets the type of the Shape.
		/// </summary>
		[DefaultValue(ShapeType.Rectangle)]
		[LocalizedDescription("Desc_Shape_Style")]
		[Category("Appearance")]
		public ShapeType Style { get; set; }
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Shape"/> class.
		/// </summary>
		public Shape()
		{
			// Sets the initial base size to the same 1 by 0.5 given in the DefaultSize attribute.
			m_size = new SizeF(1, .5f);
		}

		#region public properties: static XML not written
		/// <summary>
		/// Gets the top left corner radius.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float RectRadiusTL => Math.Min(Height, Width) / 200f * (_cornersRadius.TopLeft ?? _cornersRadius.Default ?? 0);

		/// <summary>
		/// Gets the top right corner radius.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float RectRadiusTR => Math.Min(Height, Width) / 200f * (_cornersRadius.TopRight ?? _cornersRadius.Default ?? 0);

		/// <summary>
		/// Gets the bottom right corner radius.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float RectRadiusBR => Math.Min(Height, Width) / 200f * (_cornersRadius.BottomRight ?? _cornersRadius.Default ?? 0);

		/// <summary>
		/// Gets the bottom left corner radius.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float RectRadiusBL => Math.Min(Height, Width) / 200f * (_cornersRadius.BottomLeft ?? _cornersRadius.Default ?? 0);

		/// <summary>
		/// Gets or sets the radius of the round edge corners.
		/// </summary>
		[TypeConverter(typeof(CornersRadiusConverterPercent))]
		[LocalizedDescription("Desc_Shape_RoundingRadius")]
		[Category("Layout")]
		public CornersRadius RoundingRadius
		{
			// Returns the stored CornersRadius itself, so callers see the same value that the
			// RectRadius properties read.
			get => _cornersRadius;
			set
			{
				// Each of Default and the four corners must lie in 0..100. A null part passes,
				// because a lifted comparison with null is false, so a cleared corner is allowed
				// and later falls back to Default.
				if (value.Default > 100 || value.Default < 0 ||
					value.TopLeft > 100 || value.TopLeft < 0 ||
					value.TopRight > 100 || value.TopRight < 0 ||
					value.BottomLeft > 100 || value.BottomLeft < 0 ||
					value.BottomRight > 100 || value.BottomRight < 0
					)
					throw new ArgumentOutOfRangeException(nameof(RoundingRadius), value, Resources.RoundingRadiusException);
				// Only stored when every part is in range, so a rejected value leaves the previous
				// radii in place.
				_cornersRadius = value;
			}
		}
		#endregion

		#region protected methods
		/// <inheritdoc />
		protected override ControlType ControlType
		{
			// Identifies this control to the base class as a shape.
			get { return ControlType.Shape; }
		}

		/// <summary>
		/// The whole shape is drawn in one call, and startPos, endPos and the graphics cache are
		/// not passed on to the renderer.
		/// </summary>
		void IControlRenderer.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos, GraphicsCache gcGraphicsCache)
		{
			ShapeRenderer.Render(this, page, pageOffset, 1f, 1f);
		}
		#endregion

		#region XML file I/O methods
		/// <inheritdoc/>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The Type attribute is written before the base data, so it is present even when the
			// base write fails.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.Shape");
			// When the base write fails, no shape attributes are added and the failure is passed
			// up.
			if (!base.WriteXml(controlNode))
				return false;
			if (BackColor != Color.White)
				PlatformInfo.WriteI4Attr(controlNode, "BackColor", PlatformInfo.ColorToRGBInt(BackColor));
			if (BackColor2 != Color.Black)
				PlatformInfo.WriteI4Attr(controlNode, "BackColor2", PlatformInfo.ColorToRGBInt(BackColor2));
			if (BackgroundStyle != BackgroundStyle.Solid)
				PlatformInfo.WriteI4Attr(controlNode, "BackgroundStyle", (int)BackgroundStyle);
			if (GradientStyle != GradientStyle.Vertical)
				PlatformInfo.WriteI4Attr(controlNode, "GradientStyle", (int)GradientStyle);
			if (BackgroundPattern != HatchStyle.DottedGrid)
				PlatformInfo.WriteI4Attr(controlNode, "BackgroundPattern", (int)BackgroundPattern);
			// BackStyle 1 marks an opaque BackColor. ReadXml makes BackColor transparent unless it
			// finds BackStyle 1, so this flag is what keeps a loaded background visible.
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
				PlatformInfo.WriteI4Attr(controlNode, "BackStyle", 1);
			// Marks a transparent or empty BackColor2. ReadXml reads this flag after BackColor2
			// and sets Transparent from it.
			if (BackColor2 == Color.Transparent || BackColor2 == Color.Empty)
				PlatformInfo.WriteI4Attr(controlNode, "TransparentStyle2", 1);
			if (LineColor != Color.Black)
				PlatformInfo.WriteI4Attr(controlNode, "LineColor", PlatformInfo.ColorToRGBInt(LineColor));
			if (LineStyle != LineStyle.Solid)
				PlatformInfo.WriteI4Attr(controlNode, "LineStyle", (int)LineStyle);
			if (LineWeight != 1f)
				PlatformInfo.WriteStringAttr(controlNode, "LineWeight", LineWeight.ToString());
			if (Style != ShapeType.Rectangle)
				PlatformInfo.WriteI4Attr(controlNode, "Shape", (int)Style);
			// Default is written only when positive, and ReadXml treats a missing value as 0. Each
			// corner is written whenever it has a value, even 0, so set and unset corners stay
			// distinct.
			if (_cornersRadius.Default.HasValue && _cornersRadius.Default > 0)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadius", _cornersRadius.Default.Value);
			if (_cornersRadius.TopLeft.HasValue)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusTL", _cornersRadius.TopLeft.Value);
			if (_cornersRadius.TopRight.HasValue)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusTR", _cornersRadius.TopRight.Value);
			if (_cornersRadius.BottomRight.HasValue)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusBR", _cornersRadius.BottomRight.Value);
			if (_cornersRadius.BottomLeft.HasValue)
				PlatformInfo.WriteSingleAttr(controlNode, "RoundingRadiusBL", _cornersRadius.BottomLeft.Value);
			return true;
		}

		/// <inheritdoc/>
		protected override bool ReadXml(XmlNode controlNode)
		{
			// A change notification is still raised before the failure is returned, so listeners
			// refresh even on a partial read.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			// Read the properties first
			int wV = 0;
			// ReadInt32 reports whether the attribute was found and fills wV. The same wV is
			// reused for every attribute, so each result is used only in the branch where its read
			// succeeded.
			BackColor = XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref wV) ? PlatformInfo.RGBIntToColor(wV) : Color.White;
			BackColor2 = XmlAttributeReader.ReadInt32(controlNode, "BackColor2", ref wV) ? PlatformInfo.RGBIntToColor(wV) : Color.Black;
			BackgroundStyle = (BackgroundStyle)(XmlAttributeReader.ReadInt32(controlNode, "BackgroundStyle", ref wV) ? wV : 0);
			GradientStyle = (GradientStyle)(XmlAttributeReader.ReadInt32(controlNode, "GradientStyle", ref wV) ? wV : 1);
			BackgroundPattern = (HatchStyle)(XmlAttributeReader.ReadInt32(controlNode, "BackgroundPattern", ref wV) ? wV : 43);
			// These two flags must be read after BackColor and BackColor2, because they override
			// the colors just set. For example, a BackColor attribute with no BackStyle attribute
			// still ends up Transparent.
			if (XmlAttributeReader.ReadInt32(controlNode, "TransparentStyle2", ref wV) && wV == 1)
				BackColor2 = Color.Transparent;
			if (!XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref wV) || wV != 1)
				BackColor = Color.Transparent;
			LineColor = XmlAttributeReader.ReadInt32(controlNode, "LineColor", ref wV) ? PlatformInfo.RGBIntToColor(wV) : Color.Black;
			LineStyle = (LineStyle)(XmlAttributeReader.ReadInt32(controlNode, "LineStyle", ref wV) ? wV : 1);
			// fV starts at 1, the LineWeight default, and the result of this read is not checked.
			float fV = 1f;
			XmlAttributeReader.ReadSingle(controlNode, "LineWeight", ref fV);
			LineWeight = fV;
			Style = (ShapeType)(XmlAttributeReader.ReadInt32(controlNode, "Shape", ref wV) ? wV : 0);
			// Each radius is kept only if its read succeeds, so missing corners stay null and
			// later fall back to Default.
			float? radDef = null, radDL = null, radDR = null, radUL = null, radUR = null;
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadius", ref fV))
				radDef = fV;
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusTL", ref fV))
				radUL = fV;
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusTR", ref fV))
				radUR = fV;
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusBR", ref fV))
				radDR = fV;
			if (XmlAttributeReader.ReadSingle(controlNode, "RoundingRadiusBL", ref fV))
				radDL = fV;
			// A new CornersRadius is built directly, which skips the RoundingRadius range check. A
			// missing Default becomes 0 here, not the initializer value of 10.
			_cornersRadius = new CornersRadius { Default = radDef ?? 0, TopLeft = radUL, TopRight = radUR, BottomLeft = radDL, BottomRight = radDR };
			// Raised once, after every property has been assigned.
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// Lets internal callers run the protected ReadXml directly.
		/// </summary>
		internal bool ReadXmlForTests(XmlNode controlNode) => ReadXml(controlNode);
		#endregion

		#region Bin file I/O methods
		/// <inheritdoc/>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			// Base data goes first, and QuickLoad reads the base before the mask in the same
			// order.
			base.QuickSave(binWriter);

			// The mask is built from the same conditions that later decide which values are
			// written, so bits and payload always match.
			uint dwFlags = 0;
			if (LineColor != Color.Black)
				dwFlags |= (uint)QuickSaveFlags.LINECOLOR;
			if (LineStyle != LineStyle.Solid)
				dwFlags |= (uint)QuickSaveFlags.LINESTYLE;
			if (LineWeight != 1.0F)
				dwFlags |= (uint)QuickSaveFlags.LINEWEIGHT;
			if (BackColor != Color.Transparent)
				dwFlags |= (uint)QuickSaveFlags.BACKCOLOR;
			if (Style != ShapeType.Rectangle)
				dwFlags |= (uint)QuickSaveFlags.SHAPE;
			if (_cornersRadius.Default != 0.1f )
				dwFlags |= (uint)QuickSaveFlags.ROUNDINGRADIUS;
			if (_cornersRadius.TopLeft.HasValue)
				dwFlags |= (uint)QuickSaveFlags.ROUNDINGRADIUSTOPLEFT;
			if (_cornersRadius.TopRight.HasValue)
				dwFlags |= (uint)QuickSaveFlags.ROUNDINGRADIUSTOPRIGHT;
			if (_cornersRadius.BottomRight.HasValue)
				dwFlags |= (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMRIGHT;
			if (_cornersRadius.BottomLeft.HasValue)
				dwFlags |= (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMLEFT;
			// The 4-byte mask comes before all values so the reader knows which values to expect.
			binWriter.Write(dwFlags);

			if ((dwFlags & (uint)QuickSaveFlags.LINECOLOR) != 0)
				binWriter.Write(LineColor.ToArgb());
			if ((dwFlags & (uint)QuickSaveFlags.LINESTYLE) != 0)
				binWriter.Write((int)LineStyle);
			if ((dwFlags & (uint)QuickSaveFlags.LINEWEIGHT) != 0)
				binWriter.Write(LineWeight);
			if ((dwFlags & (uint)QuickSaveFlags.BACKCOLOR) != 0)
				binWriter.Write(BackColor.ToArgb());
			if ((dwFlags & (uint)QuickSaveFlags.SHAPE) != 0)
				binWriter.Write((int)Style);
			// A null Default is stored as 0.
			if ((dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUS) != 0)
				binWriter.Write(_cornersRadius.Default ?? 0);
			// These casts from nullable are only reached when the bit was set, which happens only
			// when the corner has a value.
			if ((dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSTOPLEFT) != 0)
				binWriter.Write((float)_cornersRadius.TopLeft);
			if ((dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSTOPRIGHT) != 0)
				binWriter.Write((float)_cornersRadius.TopRight);
			if ((dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMRIGHT) != 0)
				binWriter.Write((float)_cornersRadius.BottomRight);
			if ((dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMLEFT) != 0)
				binWriter.Write((float)_cornersRadius.BottomLeft);
		}

		/// <inheritdoc/>
		protected override void QuickLoad(BinaryReader binReader)
		{
			// be careful with the order of property load
			base.QuickLoad(binReader);

			// The mask is read immediately after the base data, matching QuickSave.
			var dwFlags = binReader.ReadUInt32();

			// Each property reads its value only if its bit is set, otherwise it takes a default,
			// and reads follow the writer's order. For example, mask 0x0140 reads a float
			// LineWeight and then an int Style, and everything else gets its default.
			LineColor = ((dwFlags & (uint)QuickSaveFlags.LINECOLOR) != 0) ? ReadColor(binReader) : Color.Black;
			LineStyle = (LineStyle)(((dwFlags & (uint)QuickSaveFlags.LINESTYLE) != 0) ? binReader.ReadInt32() : (int)LineStyle.Solid);
			LineWeight = ((dwFlags & (uint)QuickSaveFlags.LINEWEIGHT) != 0) ? binReader.ReadSingle() : 1.0f;
			BackColor = ((dwFlags & (uint)QuickSaveFlags.BACKCOLOR) != 0) ? ReadColor(binReader) : Color.Transparent;
			Style = (ShapeType)(((dwFlags & (uint)QuickSaveFlags.SHAPE) != 0) ? binReader.ReadInt32() : 0);
			// Assigns into the existing _cornersRadius instead of going through RoundingRadius, so
			// no range check runs. A clear bit restores the initializer value of 10.
			_cornersRadius.Default = (dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUS) != 0 ? binReader.ReadSingle() : 10;
			// A clear corner bit leaves that corner null, so it falls back to Default.
			_cornersRadius.TopLeft = (dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSTOPLEFT) != 0 ? binReader.ReadSingle() : new float?();
			_cornersRadius.TopRight = (dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSTOPRIGHT) != 0 ? binReader.ReadSingle() : new float?();
			_cornersRadius.BottomRight = (dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMRIGHT) != 0 ? binReader.ReadSingle() : new float?();
			_cornersRadius.BottomLeft = (dwFlags & (uint)QuickSaveFlags.ROUNDINGRADIUSBOTTOMLEFT) != 0 ? binReader.ReadSingle() : new float?();
		}
		#endregion

		#region Hidden ARControl Properties

		/// <inheritdoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string DataField
		{
			// DataField is hidden from the designer and serialization but still passes straight
			// through to the base.
			get { return base.DataField; }
			set { base.DataField = value; }
		}
		#endregion
	}
}
