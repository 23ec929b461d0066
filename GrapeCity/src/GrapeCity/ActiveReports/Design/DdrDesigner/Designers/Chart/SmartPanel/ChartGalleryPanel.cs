/*
 * Chart gallery controls: a control with a one-pixel border around a scrolling PanelEx that stacks
 * ChartTypePanel rows. The base class holds the selected type and subtype; setting either raises
 * its event and passes the selection to every row through UpdateSelectedItem. Subclasses add the
 * rows in CreateChartTypePanels, which the base constructor calls before the subclass constructor
 * body runs. The advanced panel builds fixed groups of types. The simple panel builds a type row
 * and a subtype row, and replaces the subtype row whenever the type changes. LayoutSubPanels runs
 * on layout, bounds changes and resize, and restacks the rows top to bottom at the scroll offset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.PageReportModel.ChartSubtype;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal abstract class BaseChartGalleryPanel : Control
	{
		private ChartType _chartType = ChartType.Bar;
		private ChartSubtype _chartSubtype = ChartSubtype.Plain;
		protected Panel hostPanel;
		/// <summary>
		/// This is static and shared by all gallery panels; each constructor replaces it with a new
		/// instance.
		/// </summary>
		private static ControlRendering _controlRendering;
		/// <summary>
		/// Two pixels account for the one-pixel border on each side. The host panel sits at offset
		/// 1, inside the rectangle drawn by OnPaint.
		/// </summary>
		private const int hostPanelSizeAdjustment = 2;
		private const int hostPanelOffset = 1;

		internal BaseChartGalleryPanel(IServiceProvider serviceProvider)
		{
			_controlRendering = new ControlRendering(serviceProvider, null);
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.hostPanel = new PanelEx();
			this.hostPanel.AutoScroll = true;
			this.hostPanel.BackColor = ControlRendering.Colors.Window;
			this.hostPanel.Size = new Size(this.Width - hostPanelSizeAdjustment, this.Height - hostPanelSizeAdjustment);
			this.hostPanel.Location = new System.Drawing.Point(hostPanelOffset, hostPanelOffset);
			this.hostPanel.Anchor = AnchorStyles.Left |AnchorStyles.Bottom|AnchorStyles.Top|  AnchorStyles.Right;
			this.BackColor = ControlRendering.Colors.Window;

			this.Controls.Add(this.hostPanel);

			this.CreateChartTypePanels();
			this.ResumeLayout(false);
		}

		public event System.EventHandler ChartTypeChanged;
		public event System.EventHandler ChartSubtypeChanged;

		internal ChartType ChartType
		{
			get { return _chartType; }
			set
			{
				// The type setter raises its events only on a real change, while the subtype
				// setter raises them on every assignment.
				if (_chartType != value)
				{
					_chartType = value;
					OnChartTypeChanged();
				}
			}
		}

		internal int HostPanelHeight
		{
			get
			{
				int height = 0;

				// Every host child is cast to ChartTypePanel. For example, rows of height 40 and
				// 120 give 40 + 120 + 2 = 162.
				foreach (ChartTypePanel panel in this.hostPanel.Controls)
					height += panel.Height;

				return height + hostPanelSizeAdjustment;
			}
		}

		protected virtual void OnChartTypeChanged()
		{
			if (ChartTypeChanged != null)
				ChartTypeChanged(this, EventArgs.Empty);

			foreach (ChartTypePanel panel in hostPanel.Controls)
				panel.UpdateSelectedItem(ChartType, ChartSubtype);
		}

		public ChartSubtype ChartSubtype
		{
			get { return _chartSubtype; }
			set
			{
				_chartSubtype = value;
				OnChartSubtypeChanged();
			}
		}

		private void OnChartSubtypeChanged()
		{
			if (ChartSubtypeChanged != null)
				ChartSubtypeChanged(this, EventArgs.Empty);

			foreach (ChartTypePanel panel in hostPanel.Controls)
				panel.UpdateSelectedItem(ChartType, ChartSubtype);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			this.LayoutSubPanels();
		}

		protected override void SetBoundsCore(int x, int y, int width,
				int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			this.LayoutSubPanels();
		}

		private void LayoutSubPanels()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// AutoScrollPosition.Y is zero or negative, so when scrolled the first row starts
				// above the visible top.
				int top = hostPanel.AutoScrollPosition.Y;

				foreach (Panel panel in hostPanel.Controls)
				{
					// Height is left out of BoundsSpecified, so each row keeps its own height.
					// Subtracting AutoScrollPosition.X, which is zero or negative, widens rows by
					// the horizontal scroll amount.
					panel.SetBounds(0, top, hostPanel.ClientSize.Width - hostPanel.AutoScrollPosition.X, 0,
					BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					top = panel.Bottom;
				}
			}
			this.hostPanel.PerformLayout();
		}

		internal static int ChartTypePanelHeight
		{
			get
			{
				// Height of a type row with one button row: the title bar height plus the initial
				// chart type button height.
				return ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo.ChartAreaTitleBarHeight + ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight;
			}
		}

		internal static ControlRendering ControlRendering
		{
			get { return _controlRendering; }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// The control shrinks to fit its content when it is taller than the rows; it never
			// grows here.
			if (this.HostPanelHeight < this.ClientSize.Height)
				this.Height = this.HostPanelHeight;
			this.hostPanel.Size = new Size(this.Size.Width - hostPanelSizeAdjustment, this.Size.Height - hostPanelSizeAdjustment);
			this.hostPanel.Location = new System.Drawing.Point(hostPanelOffset, hostPanelOffset);

			this.LayoutSubPanels();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Width and height are reduced by 1 so the right and bottom border lines fall inside
			// the control.
			Rectangle rect = new Rectangle(0, 0, Bounds.Width - 1, Bounds.Height - 1);

			using (Pen borderPen = new Pen(ControlRendering.Colors.SelectedText, 1))
				e.Graphics.DrawRectangle(borderPen, rect);
		}

		protected abstract void CreateChartTypePanels();
	}
	internal sealed class AdvancedChartGalleryPanel : BaseChartGalleryPanel
	{
		internal AdvancedChartGalleryPanel(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		protected override void CreateChartTypePanels()
        {
			this.CreateControl(new[] { ChartType.Column });

			this.CreateControl(new[] { ChartType.Bar });

			this.CreateControl(new[] { ChartType.Area });

			this.CreateControl(new[] { ChartType.Line });
			
			this.CreateControl(new[] { ChartType.DotPlot });
			
			this.CreateControl(new[] { ChartType.Pie, ChartType.Doughnut });
			
			this.CreateControl(new[] { ChartType.Scatter, ChartType.Bubble });

			this.CreateControl(new[] { ChartType.Stock, ChartType.Renko, ChartType.Kagi, ChartType.PointAndFigure, ChartType.ThreeLineBreak });

			this.CreateControl(new[] { ChartType.Funnel, ChartType.Pyramid, ChartType.Gantt });
		}

		private void CreateControl(ChartType[] types)
        {
			var panel = new ChartTypePanel(this, types, null, new ChartTypePanel.AdvancedSubtypePanelBuilder());
			this.hostPanel.Controls.Add(panel);
		}

	}

	internal sealed class SimpleChartGalleryPanel : BaseChartGalleryPanel
	{
		internal SimpleChartGalleryPanel(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		internal static ChartType[] GetChartTypes()
        {
			return new[]
				   {
				ChartType.Bar,
				ChartType.Column,
				ChartType.Scatter,
				ChartType.Line,
				ChartType.DotPlot
			   };
		}

		protected override void CreateChartTypePanels()
		{
			var panel = new ChartTypePanel(this, GetChartTypes(), null, new ChartTypePanel.SimpleTypePanelBuilder());
			this.hostPanel.Controls.Add(panel);

			// At construction ChartType still holds its default, Bar, so the first subtype row
			// shows Bar.
			panel = new ChartTypePanel(this, new[] { this.ChartType }, null, new ChartTypePanel.SimpleSubypePanelBuilder());
			this.hostPanel.Controls.Add(panel);
		}

		protected override void OnChartTypeChanged()
		{
			this.SuspendLayout();

			// Index 1 is the subtype row added by CreateChartTypePanels; it is replaced with one
			// for the new type.
			if (this.hostPanel.Controls.Count > 1 && this.hostPanel.Controls[1] is ChartTypePanel)
			{
				this.hostPanel.Controls.RemoveAt(1);

				var chartTypes = GetChartTypes();

				bool found = false;

				foreach (var ct in chartTypes)
				{
					if (ct == this.ChartType)
					{
						found = true;
						// Choosing one of the simple types resets the subtype to Plain; this
						// assignment raises ChartSubtypeChanged.
						this.ChartSubtype = ChartSubtype.Plain;
						break;
					}
				}

				ChartSubtype[] chartSubTypes = null;

				if (!found)
                {
					// For a type outside the simple list, the current subtype is passed as the
					// only entry; otherwise null is passed.
					chartSubTypes = new[] { this.ChartSubtype };
				}

				var panel = new ChartTypePanel(this, new[] { this.ChartType }, chartSubTypes, new ChartTypePanel.SimpleSubypePanelBuilder());
				this.hostPanel.Controls.Add(panel);
			}

			this.PerformLayout();
			this.ResumeLayout(true);

			// The base call raises ChartTypeChanged and updates every row, including the new
			// subtype row.
			base.OnChartTypeChanged();
		}
	}
}
