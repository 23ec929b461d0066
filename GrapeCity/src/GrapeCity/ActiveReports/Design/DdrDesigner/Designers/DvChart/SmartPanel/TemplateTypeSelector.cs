/*
 * Builds and lays out the chart template gallery: one TemplateButton per entry of _chartTypes,
 * placed left to right in rows inside an inner host panel and wrapped when the next button would
 * pass the given width. The chosen template is held in PlotTemplate; a new value raises
 * ChartPlotTemplateChanged and then marks the button whose base type matches, and buttons write
 * clicks back through the same property. Callers never set the height: SetBoundsCore recomputes it
 * from the row layout on every bounds change.
 */
using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using static GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ChartGalleryInfo;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class TemplateTypeSelector : Panel, IPanelEx
	{
		//**********Members**********
		private static ControlRendering _controlRendering;
		/// <summary>
		/// Holds the enum default until the constructor selects a button, which writes that
		/// button's type here; for BarStacked that is Bar, so after construction this is the base
		/// type, not the value passed in. If no button matches, the default stays.
		/// </summary>
		private DvChartTemplateType _plotTemplate;

		//This panel host all buttons.
		protected Panel hostPanel;

		//Fixed width issue of hostPanel.Width=this.ClientSize.Width
		private const int hostPanelSizeAdjustment = 2;
		/// <summary>
		/// The host panel sits one pixel in and is two pixels smaller than this panel, leaving a
		/// one-pixel margin on each side for the border OnPaint draws.
		/// </summary>
		private const int hostPanelOffset = 1;

		//Buttons collection
		private List<TemplateButton> chartButtons;
		private readonly ChartTypeSectionInfo _chartTypeSectionInfo;

		#region Chart Templates
		/// <summary>
		/// Fixes which buttons exist and their order, which is also their tab order; only base
		/// types are listed, so Stacked and Percent variants are shown by their base button.
		/// </summary>
		private readonly DvChartTemplateType[] _chartTypes = new DvChartTemplateType[]
		{
			// Standard chart first.
			DvChartTemplateType.Bar,
			DvChartTemplateType.Column,
			DvChartTemplateType.Line,
			DvChartTemplateType.Area,
			DvChartTemplateType.Funnel,
			DvChartTemplateType.Pie,
			DvChartTemplateType.Doughnut,
			DvChartTemplateType.Spiral,
			DvChartTemplateType.Polar,
			DvChartTemplateType.Pyramid,
			DvChartTemplateType.RadarArea,
			DvChartTemplateType.RadarScatter,
			DvChartTemplateType.RadarLine,
			DvChartTemplateType.RadarBubble,
			DvChartTemplateType.Bubble,
			DvChartTemplateType.Gantt,
			DvChartTemplateType.Candlestick,
			DvChartTemplateType.HighLowClose,
			DvChartTemplateType.HighLowOpenClose,
			DvChartTemplateType.Scatter,
			DvChartTemplateType.RangeArea,
			DvChartTemplateType.RangeBar,
			DvChartTemplateType.RangeColumn,
			DvChartTemplateType.Gauge,
		};
		#endregion
		//**********Constructors**********
		internal TemplateTypeSelector(IServiceProvider serviceProvider, DvChartTemplateType currentTemplateType)
		{
			// _controlRendering is static, so this replaces the rendering used by every selector
			// and by every button reading it through ControlRendering.
			_controlRendering = new ControlRendering(serviceProvider, null);
			_chartTypeSectionInfo = _controlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
			// Must run before UpdateSelectedItem, which walks hostPanel.Controls; no
			// ChartPlotTemplateChanged handler can be attached yet, so the first selection reaches
			// no listener.
			InitializeComponent(currentTemplateType);
			UpdateSelectedItem(currentTemplateType);
		}

		//**********Properties**********
		public ControlRendering ControlRendering
		{
			get
			{
				return _controlRendering;
			}
		}

		//**********Events**********
		public event EventHandler ChartPlotTemplateChanged;
		
		public DvChartTemplateType PlotTemplate
		{
			get
			{
				return _plotTemplate;
			}
			set
			{
				if (this._plotTemplate != value)
				{
					this._plotTemplate = value;
					OnChartPlotTemplateChanged();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			Rectangle rect = new Rectangle(0, 0, this.Bounds.Width - 1, this.Bounds.Height - 1);

			using (Pen pen = new Pen(_controlRendering.Colors.SelectedText, 1.0F))
			{
				pe.Graphics.DrawRectangle(pen, rect);
			}
		}

		private void OnChartPlotTemplateChanged()
		{
			// Handlers run before UpdateSelectedItem, so inside a handler PlotTemplate is already
			// new but the buttons still show the old selection.
			if (ChartPlotTemplateChanged != null)
			{
				ChartPlotTemplateChanged.Invoke(this, EventArgs.Empty);
			}
			UpdateSelectedItem(PlotTemplate);
		}

		private void UpdateSelectedItem(DvChartTemplateType currentPlotType)
		{
			// Strips the suffixes to find the button for a variant: ColumnPercent and
			// ColumnStacked both become Column. LineSmooth keeps its name and matches no button,
			// so all are deselected; Enum.Parse throws ArgumentException if the stripped name is
			// not a member.
			string getBaseType = currentPlotType.ToString().Replace("Percent", "").Replace("Stacked", "");
			DvChartTemplateType baseType = (DvChartTemplateType)Enum.Parse(typeof(DvChartTemplateType), getBaseType);

			// The cast means hostPanel must hold only TemplateButton controls. A button turned on
			// writes its own type back to PlotTemplate, so setting BarStacked while Bar is
			// unselected ends with PlotTemplate set to Bar and the event raised twice.
			foreach (TemplateButton chartButton in hostPanel.Controls)
			{
				bool selected = (chartButton.TemplateType == baseType);
				if (selected != chartButton.Selected)
				{
					chartButton.Selected = selected;
				}
			}
		}

		/// <summary>Sets the Selected property of chartButton if the chartType associated with it matches the chartType specified.</summary>
		/// <param name="chartButton">Reference to the chart type button.</param>
		/// <param name="chartType">Chart type.</param>
		private void CheckSelectedItem(TemplateButton chartButton, DvChartTemplateType chartType)
		{
			bool selected = chartButton.TemplateType == chartType;
			chartButton.Selected = selected;
		}
		
		/// <summary>
		/// hostPanel is created before CreateChartSubtypeButtons, which adds the buttons to it; the
		/// returned height less the two-pixel adjustment becomes its height. Setting this.Height
		/// goes through SetBoundsCore, which lays out again and applies the full computed height.
		/// The host panel is anchored on all four sides so it follows this panel's size.
		/// </summary>
		private void InitializeComponent(DvChartTemplateType currentTemplateType)
		{
			this.SuspendLayout();

			this.hostPanel = new PanelEx();
			this.hostPanel.BackColor = _controlRendering.Colors.Window;
			this.hostPanel.AccessibleName = "PlotTypeSelectorPanel";
			this.hostPanel.Height = CreateChartSubtypeButtons(this.ClientSize.Width) - hostPanelSizeAdjustment;
			this.hostPanel.Width = this.ClientSize.Width - hostPanelSizeAdjustment;
			this.Width = this.ClientSize.Width;
			this.Height = this.hostPanel.Height;
			this.hostPanel.Location = new Point(hostPanelOffset, hostPanelOffset);
			this.hostPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.BackColor = _controlRendering.Colors.Window;

			this.Controls.Add(this.hostPanel);

			//Disable scroll bar.
			this.VerticalScroll.Enabled = false;
			this.VerticalScroll.Visible = false;

			this.ResumeLayout(false);
		}
        
		//Create button collection. Returns the total height of the buttons.
		private int CreateChartSubtypeButtons(int width)
		{
			// Rows start at half the left and top padding. For example, with 90-pixel buttons, a
			// left padding of 10 and a width of 300, x runs 5, 95, 185; the fourth would end at
			// 365 and wraps, giving three per row and 8 rows for the 24 templates.
			int dynamicHeight = 0;
			int currentRow = 1;
			int tabIndex = 0;
			int x = this._chartTypeSectionInfo.ChartTypeSectionPaddingLeft / 2;
			int y = this._chartTypeSectionInfo.ChartTypeSectionPaddingTop / 2;

			this.SuspendLayout();

			// Get buttons collection.
			if (chartButtons == null)
			{
				// Buttons are built only once; later calls, made by SetBoundsCore on every bounds
				// change, only move the existing buttons.
				chartButtons = GetChartGalleryButtons();
			}

			// Add buttons to the hostPanel relative to the look ahead current column position.

			foreach (TemplateButton chartButton in chartButtons)
			{
				// The check also applies to the first button, so if the width is below half the
				// left padding plus one button, every button wraps and the row count is one more
				// than the button count.
				if ((x + chartButton.Width) > width)
				{
					x = this._chartTypeSectionInfo.ChartTypeSectionPaddingLeft / 2;
					y += chartButton.Height + this._chartTypeSectionInfo.ChartTypeSectionPaddingTop / 4;
					++currentRow;
				}

				chartButton.Location = new Point (x, y);
				chartButton.TabStop = true;
				chartButton.TabIndex = tabIndex;

				x += chartButton.Width;
				++tabIndex;

				// Overwritten on each pass, so the row height comes from the last button plus half
				// the bottom and a quarter of the top padding, larger than the step between rows,
				// which omits the bottom term; with no buttons it stays 0 and the method returns
				// 0.
				dynamicHeight = chartButton.Height + this._chartTypeSectionInfo.ChartTypeSectionPaddingBottom / 2 + this._chartTypeSectionInfo.ChartTypeSectionPaddingTop /4;
			}

			this.ResumeLayout(false);
			return (currentRow * dynamicHeight);
		}

		// Helper method to retrieve the collection of chart buttons for the category.
		private List<TemplateButton> GetChartGalleryButtons()
		{
			List<TemplateButton> buttons = new List<TemplateButton>();
			foreach (var chartType in this._chartTypes)
			{
				// Check if button already in existence ...
				bool found = false;
				TemplateButton chartButton = null;
				foreach (object control in this.Controls)
				{
					chartButton = control as TemplateButton;

					if ((chartButton != null) && (chartButton.TemplateType == chartType))
					{
						found = true;
						break;
					}
				}

				// If button wasn't found in existing list, create new one.
				if (!found)
				{
					// Variant cases share their base type's image; the button disposes whatever
					// image it is given, and a type not listed gets a button with no image.
					switch (chartType)
					{
					case DvChartTemplateType.Bar:
					case DvChartTemplateType.BarStacked:
					case DvChartTemplateType.BarPercent:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartBar), chartType);
						break;
					case DvChartTemplateType.Area:
					case DvChartTemplateType.AreaStacked:
					case DvChartTemplateType.AreaPercent:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartArea), chartType);
						break;
					case DvChartTemplateType.Line:
					case DvChartTemplateType.LineSmooth:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartLine), chartType);
						break;
					case DvChartTemplateType.Column:
					case DvChartTemplateType.ColumnStacked:
					case DvChartTemplateType.ColumnPercent:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartColumn), chartType);
						break;
					case DvChartTemplateType.Pie:
					case DvChartTemplateType.PieStacked:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartPie), chartType);
						break;
					case DvChartTemplateType.Doughnut:
					case DvChartTemplateType.DoughnutStacked:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartDoughnut), chartType);
						break;
					case DvChartTemplateType.Spiral:
					case DvChartTemplateType.SpiralStacked:
					case DvChartTemplateType.SpiralPercent:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartSpiral), chartType);
						break;
					case DvChartTemplateType.Polar:
					case DvChartTemplateType.PolarStacked:
					case DvChartTemplateType.PolarPercent:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartPolar), chartType);
						break;
					case DvChartTemplateType.RadarArea:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRadarArea), chartType);
						break;
					case DvChartTemplateType.RadarBubble:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRadarBubble), chartType);
						break;
					case DvChartTemplateType.RadarLine:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRadarLine), chartType);
						break;
					case DvChartTemplateType.RadarScatter:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRadarScatter), chartType);
						break;
					case DvChartTemplateType.Gantt:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartGantt), chartType);
						break;
					case DvChartTemplateType.Candlestick:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartCandlestick), chartType);
						break;
					case DvChartTemplateType.HighLowClose:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartHighLowClose), chartType);
						break;
					case DvChartTemplateType.HighLowOpenClose:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartHighLowOpenClose), chartType);
						break;
					case DvChartTemplateType.Funnel:
					case DvChartTemplateType.FunnelStacked:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartFunnel), chartType);
						break;
					case DvChartTemplateType.Pyramid:
					case DvChartTemplateType.PyramidStacked:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartPyramid), chartType);
						break;
					case DvChartTemplateType.Bubble:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartBubble), chartType);
						break;
					case DvChartTemplateType.Scatter:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartScatter), chartType);
						break;
					case DvChartTemplateType.RangeArea:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRangeArea), chartType);
						break;
					case DvChartTemplateType.RangeBar:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRangeBar), chartType);
						break;
					case DvChartTemplateType.RangeColumn:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartRangeColumn), chartType);
						break;
					case DvChartTemplateType.Gauge:
						chartButton = new TemplateButton(this, ImageHelper2.MakeTransparentCopy(DvChartResources.DvChartGauge), chartType);
						break;
					default:
						chartButton = new TemplateButton(this, null, chartType);
						break;
					}
					this.hostPanel.Controls.Add(chartButton);
				}
				buttons.Add(chartButton);
			}
			return buttons;
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// The caller's height is replaced by the layout height for the new width, and Height
			// is added to the flags so the base applies it even when only the location or width
			// was set.
			height = CreateChartSubtypeButtons(width);
			base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Height);
		}
	}
}
