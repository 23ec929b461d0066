/*
 * A ruler control for the report designer that keeps unit and tick settings, zoom, scroll and
 * corner values, a selection rectangle and a list of highlight ranges. Selection trackers raise
 * its events through OnRulerSelection and OnRulerSelectionHide. Its colors come from system colors
 * by default, from the ColorTheme property, or from the colorable elements returned by
 * GetElements, whose delegates write straight into the color fields. Painting here only fills the
 * client area with the background color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Summary description for Ruler.
	/// </summary>
	internal partial class Ruler : Control, IColorableControl
	{
		#region Constructor and Destructor

		public Ruler()
		{
			_hightlightAreas = new List<KeyValuePair<int, HighlightRange>>();

			backColor = SystemColors.Control;
			marginColor = SystemColors.AppWorkspace;
			rulerBackColor = SystemColors.ControlLightLight;
			selectionColor = SystemColors.ControlDark;
			guideColor = SystemColors.ControlDark;
			textColor = SystemColors.ControlText;

			// These defaults match the Inches case of the Units setter: 8 ticks per unit,
			// large-tick value 4 and increment 1.
			m_fZoomFactor = 1F;
			m_nLargeTickPerTick = 4;
			m_nTicksPerUnit = 8;
			m_nUnitsIncrement = 1;
			m_puUnits = Units.Inches;
			m_theVerticalGuides = new RulerGuides();
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			this.Font = new System.Drawing.Font("Tahoma", 7.0F);
		}

		#endregion

		/// <summary>
		/// Each element pairs a control and element type with a delegate that overwrites one color
		/// field; applying a color does not itself invalidate the control.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements() => new ColorableElement[] {
			new ColorableElement { ControlType = ControlType.Ruler, ElementType = ElementType.Back, ApplyColor = (a) => backColor = a },
			new ColorableElement { ControlType = ControlType.Ruler, ElementType = ElementType.Guide, ApplyColor = (a) => guideColor = a },
			new ColorableElement { ControlType = ControlType.Ruler, ElementType = ElementType.Text, ApplyColor = (a) => textColor = a },
			new ColorableElement { ControlType = ControlType.Ruler, ElementType = ElementType.Indicator, ApplyColor = (a) => selectionColor = a },
			new ColorableElement { ControlType = ControlType.RulerContainer, ElementType = ElementType.Back, ApplyColor = (a) => rulerBackColor = a },
			new ColorableElement { ControlType = ControlType.RulerMargin, ElementType = ElementType.Back, ApplyColor = (a) => marginColor = a }
		};

		public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

		#region Public Properties
		[System.ComponentModel.DefaultValue(typeof(ColorTheme), "Normal")]
		public ColorTheme ColorTheme
		{
			get
			{
				return colorTheme;
			}
			set
			{
				// Assigning the current theme returns early, so no fields are reset and no repaint
				// happens.
				if (colorTheme == value)
				{
					return;
				}
				colorTheme = value;
				switch (colorTheme)
				{
					case ColorTheme.Normal:
						{
							backColor = SystemColors.Control;
							marginColor = SystemColors.AppWorkspace;
							rulerBackColor = SystemColors.ControlLightLight;
							break;
						}
					case ColorTheme.SystemTheme:
						{
							// Lightening the active caption color three times gives a pale
							// background; the margin gets one LightLight and one Light step, so it
							// stays darker than the background.
							backColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
							backColor = ControlPaint.LightLight(backColor);
							backColor = ControlPaint.LightLight(backColor);
							marginColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
							marginColor = ControlPaint.Light(marginColor);
							rulerBackColor = SystemColors.ControlLightLight;
							break;
						}
				}
				this.Invalidate();
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public RectangleF Selection
		{
			get { return rcSelection; }
			set
			{
				// Invalidate followed by Update repaints synchronously, so each assignment a
				// tracker makes during a drag is painted before the call returns.
				rcSelection = value;
				Invalidate();
				Update();
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public bool DynaSize
		{
			get { return m_bDynaSize; }
			set { m_bDynaSize = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Units Units
		{
			get { return m_puUnits; }
			set
			{
				m_puUnits = value;
				// Units values outside the four cases keep the previous tick settings but still
				// trigger a repaint; Document uses an increment of 300, and Pixels uses the
				// designer's horizontal DPI truncated to int.
				switch (m_puUnits)
				{
					case Units.Centimeters:
						m_nTicksPerUnit = 4;
						m_nLargeTickPerTick = 2;
						m_nUnitsIncrement = 1;
						break;
					case Units.Inches:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 1;
						break;
					case Units.Document:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = 300;
						break;
					case Units.Pixels:
						m_nTicksPerUnit = 8;
						m_nLargeTickPerTick = 4;
						m_nUnitsIncrement = (int)DesignerOptions.dpiX;
						break;
					default:
						break;
				}
				Invalidate();
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float Corner
		{
			// Corner, Range, ScrollPos and Zoom only store their values and do not repaint, unlike
			// Selection and Units.
			get { return m_fCorner; }
			set { m_fCorner = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float Range
		{
			get { return m_fRange; }
			set { m_fRange = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float ScrollPos
		{
			get { return m_fScrollAmount; }
			set { m_fScrollAmount = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public float Zoom
		{
			get { return m_fZoomFactor; }
			set { m_fZoomFactor = value; }
		}

		#endregion

		#region Public Methods

		public void ShowHighlight(int index, float start, float length)
		{
			// Entries are appended, not replaced, so repeated calls with the same index accumulate
			// until HideHighlight clears them all.
			_hightlightAreas.Add(new KeyValuePair<int, HighlightRange>(index, new HighlightRange(start, length)));
			Invalidate();
		}

		public void HideHighlight()
		{
			_hightlightAreas.Clear();
			Invalidate();
		}

		#endregion

		internal void OnRulerSelection(Rectangle local, Rectangle external, int band)
		{
			// Nothing happens when no handler is attached; the horizontal tracker passes band -1
			// here.
			RulerSelection?.Invoke(this, new RulerSelectionEventArgs(local, external, band));
		}

		internal void OnRulerSelectionHide(int band)
		{
			// The hide event carries empty rectangles, so handlers get only the band number.
			RulerSelectionHide?.Invoke(this, new RulerSelectionEventArgs(Rectangle.Empty, Rectangle.Empty, band));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			using (var brush = new SolidBrush(backColor))
				e.Graphics.FillRectangle(brush, this.ClientRectangle);
		}

		internal partial class HighlightRange
		{
			public HighlightRange(float start, float length)
			{
				Start = start;
				Length = length;
			}
		}
	}
}
