/*
 * Draws one clickable tile of the chart template gallery: a background for the selected and hover
 * states, a focus rectangle, the chart icon in the upper two thirds and a caption beneath it.
 * Colors, fonts, spacing and the inch-to-pixel conversion all come from the owning
 * TemplateTypeSelector's ControlRendering, so that must exist before any tile is built. Selection
 * flows into the owner: making a tile selected writes its template type to the owner's
 * PlotTemplate, and the owner then re-syncs the Selected flag of every tile. A click and the
 * Return key both take this path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using static GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ChartGalleryInfo;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>Button containing a single chart template icon.</summary>
	internal class TemplateButton : Control
	{
		#region Members
		
		protected readonly TemplateTypeSelector _parent;
		/// <summary>
		/// Owned by this button: Dispose disposes it, so the image passed in must not be used
		/// anywhere else.
		/// </summary>
		private readonly Image _image;
		protected readonly ChartTypeSectionInfo _chartTypeSectionInfo;
		private readonly DvChartTemplateType _templateType;
		private bool _selected = false;
		private bool _isMouseOver = false;
		/// <summary>
		/// Button size in inches, turned into pixels once by InitializeComponent; later changes to
		/// these fields do not resize the button.
		/// </summary>
		private float minWidth = 0.93f;
		private float minHeight = 0.875f;

		#endregion

		#region Constructors
		
		internal TemplateButton(TemplateTypeSelector parent, Image image, DvChartTemplateType templateType)
		{
			_parent = parent;
			_image = image;
			// OnPaint takes the caption font and text spacing from this section info.
			_chartTypeSectionInfo = _parent.ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
			_templateType = templateType;
			// The enum name is the accessible name, so it is not localized, unlike the caption
			// drawn by OnPaint.
			AccessibleName = _templateType.ToString();
			InitializeComponent();
		}

		#endregion

		#region Overridden Methods

		/// <summary>Dispose the resources used by this control.</summary>
		/// <param name="disposing">True if is disposing resources.</param>
		protected override void Dispose(bool disposing)
		{
			// When disposing is false, as on a finalizer call, the image is left alone.
			if (disposing)
			{
				if (_image != null)
				{
					_image.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
        
		#region Methods

		private void InitializeComponent()
		{
			Size = new Size(_parent.ControlRendering.InchesToPixelsX(this.minWidth), _parent.ControlRendering.InchesToPixelsY(this.minHeight));
		}

		/// <summary>
		/// The owner's setter acts only on a changed value, then re-syncs every button; that
		/// deselects the others and skips this one because it already reads true.
		/// </summary>
		private void SetSelectedChartType()
		{
			_parent.PlotTemplate = _templateType;
		}
		
		#endregion

		#region Properties
		
		/// <summary>Button's chart sub type.</summary>
		public DvChartTemplateType TemplateType => _templateType;

		/// <summary>Button's selected state.</summary>
		public bool Selected
		{
			get {return _selected;}
			set
			{
				_selected = value;

				// Deselecting only repaints and never writes the owner's PlotTemplate, so clearing
				// a button leaves the chosen template as it was.
				if (_selected)
				{
					SetSelectedChartType();
				}
                
				// Need to invalidate to refresh.
				Invalidate();
			}
		}

		#endregion

		#region Events

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);

			// Clicking an already selected button changes nothing, because the owner ignores an
			// unchanged PlotTemplate.
			Selected = true;

			Focus();

			Invalidate();
		}
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover (e);

			// Same flag as OnMouseEnter; only OnMouseLeave clears it.
			_isMouseOver = true;
			
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
            
			_isMouseOver = true;
			
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
            
			_isMouseOver = false;
			
			Invalidate();
		}

		/// <summary>Handles got focus notification.</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		/// <summary>Handles lost focus notification.</summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Return acts as a click and returning true consumes the key, so it is not processed
			// further.
			if (keyData == Keys.Return)
			{
				this.OnClick(EventArgs.Empty);
				return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			
			Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);

			// Layers are painted in order: selected fill, focus rectangle, hover fill and border,
			// image, caption; while the pointer is over the button the hover fill covers the first
			// two.
			if (this.Selected)
			{
				using (Brush brush = new SolidBrush(_parent.ControlRendering.Colors.Selected))
				{
					pe.Graphics.FillRectangle(brush, rect);
				}
			}

			// Draw the focus selector.
			if (this.Focused && ShowFocusCues)
			{
				Rectangle focusRect = new Rectangle(1, 1, this.Width - 1, this.Height - 1);
				ControlPaint.DrawFocusRectangle(pe.Graphics, focusRect);
			}

			// Draw a highlighted border around the chart image if necessary.
			if (_isMouseOver)
			{
				// Fill in the rectangle.
				Color fillColor = ControlColors.Light(_parent.ControlRendering.Colors.Selected, 30);
				
				if(this.Selected)
				{
					fillColor = _parent.ControlRendering.Colors.SelectedHighlight;
				}

				using(Brush brush = new SolidBrush(fillColor))
				{
					pe.Graphics.FillRectangle(brush, rect);
				}

				using (Pen pen = new Pen(_parent.ControlRendering.Colors.ActiveCaptionStart, 1.0F))
				{
					// A one-pixel DrawRectangle covers width plus one pixels, so this width of
					// Width - 2 keeps the right and bottom border lines one pixel inside the
					// control.
					Rectangle selectionRect = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);
					pe.Graphics.DrawRectangle(pen, selectionRect);
				}
			}

			// Now draw the image.
			float imageWidth = this.Width * 2/3F;
			float imageHeight = this.Height * 2/3F;

			if (_image != null)
			{
				// An x of Width/6 centres the two-thirds-wide image: a 90-pixel button draws it 60
				// wide from x 15, leaving 15 on each side; it starts at the top edge with no
				// margin.
				pe.Graphics.DrawImage(_image, this.Width/6F, 0, imageWidth, imageHeight);
			}

			// Now draw the caption.
			int textYPos = (int)(imageHeight + _chartTypeSectionInfo.ChartTypeButtonInfo.TextSpacing);
			// The caption box starts TextSpacing below the image, truncated to whole pixels; for a
			// height of 84 the image is 56 tall, so a spacing of 4 leaves the caption the bottom
			// 24 pixels.
			Rectangle textRect = new Rectangle(0, textYPos, this.Width, this.Height - textYPos);

			using(StringFormat textFormatFlags = new StringFormat())
			{
				textFormatFlags.LineAlignment = StringAlignment.Center;
				textFormatFlags.Alignment = StringAlignment.Center;
				if (_parent.RightToLeft == RightToLeft.Yes)
				{
					textFormatFlags.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				textFormatFlags.Trimming = StringTrimming.EllipsisCharacter;
				// Hotkey prefixes are hidden, so an ampersand in a caption is not drawn and no
				// underline appears.
				textFormatFlags.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
				_parent.ControlRendering.DrawString(pe.Graphics, GetCaption(), _chartTypeSectionInfo.ChartTypeFont,
					_parent.ControlRendering.Brushes.WindowText, textRect, textFormatFlags);
			}
		}

		/// <summary>
		/// Stacked, Percent and Smooth variants share their base type's caption, so BarStacked and
		/// BarPercent both show the Bar text.
		/// </summary>
		private string GetCaption()
		{
			switch (_templateType)
			{
			case DvChartTemplateType.Bar:
			case DvChartTemplateType.BarStacked:
			case DvChartTemplateType.BarPercent:
				return CommonResources.ChartSmartPanelTemplateBar;
			case DvChartTemplateType.Area:
			case DvChartTemplateType.AreaStacked:
			case DvChartTemplateType.AreaPercent:
				return CommonResources.ChartSmartPanelTemplateArea;
			case DvChartTemplateType.Line:
			case DvChartTemplateType.LineSmooth:
				return CommonResources.ChartSmartPanelTemplateLine;
			case DvChartTemplateType.Column:
			case DvChartTemplateType.ColumnStacked:
			case DvChartTemplateType.ColumnPercent:
				return CommonResources.ChartSmartPanelTemplateColumn;
			case DvChartTemplateType.Pie:
				return CommonResources.ChartSmartPanelTemplatePie;
			case DvChartTemplateType.Doughnut:
				return CommonResources.ChartSmartPanelTemplateDoughnut;
			case DvChartTemplateType.Spiral:
			case DvChartTemplateType.SpiralStacked:
			case DvChartTemplateType.SpiralPercent:
				return CommonResources.ChartSmartPanelTemplateSpiral;
			case DvChartTemplateType.Polar:
			case DvChartTemplateType.PolarStacked:
			case DvChartTemplateType.PolarPercent:
				return CommonResources.ChartSmartPanelTemplatePolar;
			case DvChartTemplateType.RadarArea:
				return CommonResources.ChartSmartPanelTemplateRadarArea;
			case DvChartTemplateType.RadarBubble:
				return CommonResources.ChartSmartPanelTemplateRadarBubble;
			case DvChartTemplateType.RadarLine:
				return CommonResources.ChartSmartPanelTemplateRadarLine;
			case DvChartTemplateType.RadarScatter:
				return CommonResources.ChartSmartPanelTemplateRadarScatter;
			case DvChartTemplateType.Gantt:
				return CommonResources.ChartSmartPanelTemplateGantt;
			case DvChartTemplateType.Candlestick:
				return CommonResources.ChartSmartPanelTemplateCandlestick;
			case DvChartTemplateType.HighLowClose:
				return CommonResources.ChartSmartPanelTemplateHighLowClose;
			case DvChartTemplateType.HighLowOpenClose:
				return CommonResources.ChartSmartPanelTemplateHighLowOpenClose;
			case DvChartTemplateType.Funnel:
				return CommonResources.ChartSmartPanelTemplateFunnel;
			case DvChartTemplateType.Pyramid:
				return CommonResources.ChartSmartPanelTemplatePyramid;
			case DvChartTemplateType.Scatter:
				return CommonResources.ChartSmartPanelTemplateScatter;
			case DvChartTemplateType.Bubble:
				return CommonResources.ChartSmartPanelTemplateBubble;
			case DvChartTemplateType.RangeArea:
				return CommonResources.ChartSmartPanelTemplateRangeArea;
			case DvChartTemplateType.RangeBar:
				return CommonResources.ChartSmartPanelTemplateRangeBar;
			case DvChartTemplateType.RangeColumn:
				return CommonResources.ChartSmartPanelTemplateRangeColumn;
			case DvChartTemplateType.Gauge:
				return CommonResources.ChartSmartPanelTemplateGauge;
			// Any value not listed gets an empty caption, so only the image and background are
			// drawn.
			default:
				return "";
			}
		}
		#endregion
	}
}
