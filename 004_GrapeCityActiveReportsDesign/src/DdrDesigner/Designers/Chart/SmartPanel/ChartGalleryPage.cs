/*
 * Builds the chart smart-panel page where the user picks a chart type and subtype from a gallery,
 * in either a simple or an advanced layout. The constructor picks simple mode when the current
 * Type is one of the simple gallery's types and 3D is not enabled, then Init rebuilds the page.
 * Init holds _isInitialized false so that the guarded event handlers ignore changes made while the
 * stored selection is pushed into the gallery. Afterwards, gallery events write Type and Subtype
 * back into Properties, and the 3D check box writes ThreeDProperties.Enabled. The advanced button
 * switches to advanced mode by running Init again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartGalleryPage : ChartPageBase
	{
		public ChartGalleryPage(ChartDesigner diagram)
			: base(diagram, false, "Gallery_Panel")
		{
			// Simple mode is chosen only when the stored Type is in the simple list; for example,
			// Line gives simple mode but Pie does not.
			PageReportModel.ChartType[] chartTypes = SimpleChartGalleryPanel.GetChartTypes();
			PageReportModel.ChartType type = (PageReportModel.ChartType)Properties["Type"];
			foreach (PageReportModel.ChartType ct in chartTypes)
			{
				if (ct == type)
				{
					_useSimpleMode = true;
					break;
				}
			}


			// if the threed properties are enabled then use Advanced
			DesignThreeDProperties p = Properties["ThreeDProperties"] as DesignThreeDProperties;
			// Enabled 3D overrides the type check, so a 3D Bar chart still opens in advanced mode;
			// a missing or non-bool value leaves the mode as chosen above.
			if (p != null)
			{
				object val = p.GetValue("Enabled");
				if (val is bool && ((bool)val))
				{
					_useSimpleMode = false;
				}
			}
			Init();
		}

		private void Init()
		{
			// Every handler returns early while this flag is false, so setting up the controls
			// never writes back into Properties.
			_isInitialized = false;

			InitializeComponent();

			SetSelectedChartTypes();

			_isInitialized = true;
		}

		private BaseChartGalleryPanel CreatePanel()
		{
			BaseChartGalleryPanel gallery;
			// The simple gallery keeps its own fixed height under the top edge, while the advanced
			// one fills everything below the 3D check box. For example, a client height of 400 and
			// a top of 30 give a height of 370.
			if (_useSimpleMode)
			{
				gallery = new SimpleChartGalleryPanel(base.ServiceProvider);
				gallery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				gallery.Width = ClientSize.Width;
				gallery.Height = gallery.HostPanelHeight;
			}
			else
			{
				gallery = new AdvancedChartGalleryPanel(base.ServiceProvider);
				// Bottom anchoring lets the advanced gallery grow with the page; the simple one
				// has a fixed height and leaves room for the advanced button below it.
				gallery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
				// Set top is assigned to raising with the Check Box layout
				gallery.Top = checkBoxThreeD.Bottom + ControlRendering.ChartGalleryInfo.ThreeDControlListBoxSpacing;
				gallery.Width = ClientSize.Width;
				gallery.Height = ClientSize.Height - gallery.Top;
			}

			gallery.TabStop = false;
			gallery.ChartSubtypeChanged += new EventHandler(OnChartSubtypeChanged);
			gallery.ChartTypeChanged += new EventHandler(OnChartTypeChanged);
			return gallery;
		}


		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_useSimpleMode)
			{
				// Layout can run before Init finishes, when the button and gallery are not yet
				// placed; that pass is skipped.
				if (!_isInitialized)
					return;

				using (Graphics gfx = CreateGraphics())
				// setting advanced button's size to suit the size of its string
				{
					SizeF textSizeF = gfx.MeasureString(_advancedButton.Text, _advancedButton.Font, ClientSize.Width);
					int extraPixel = ((ButtonInfo)_advancedButton.ControlInfo).ButtonTextPadding;
					// Convert.ToInt32 rounds the measured size. For example, 60.4 by 13.2 with a
					// padding of 8 gives a 68 by 21 button.
					_advancedButton.Size = new Size(Convert.ToInt32(textSizeF.Width) + extraPixel, Convert.ToInt32(textSizeF.Height) + extraPixel);
				}

				// Advanced button is located at right side
				int left = ClientSize.Width - _advancedButton.Width;
				int top = chartGallery.Bottom + ControlRendering.ChartGalleryInfo.AdvancedButtonControlListBoxSpacing;
				// Only the location is applied, so the zero width and height are ignored and the
				// size set above is kept.
				_advancedButton.SetBounds(left, top, 0, 0, BoundsSpecified.Location);
			}
		}

		private void OnAdvancedButtonClick(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			// This switch is one-way: the code here only ever sets simple mode in the constructor.
			_useSimpleMode = false;

			Init();
		}

		private void OnChartSubtypeChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			Properties["Subtype"] = chartGallery.ChartSubtype;
		}

		private void OnChartTypeChanged(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			Properties["Type"] = chartGallery.ChartType;
		}

		private void ThreeDRadioButtonChangedHandler(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			DesignThreeDProperties p = Properties["ThreeDProperties"] as DesignThreeDProperties;
			if (p != null)
			{
				p.SetValue("Enabled", checkBoxThreeD.Checked, true);
			}
		}

		private void SetSelectedChartTypes()
		{
			// The subtype is read before ChartType is assigned and applied after it, so the stored
			// subtype is the last value set on the gallery.
			PageReportModel.ChartSubtype chartSubType = (PageReportModel.ChartSubtype)Properties["Subtype"];
			chartGallery.ChartType = (PageReportModel.ChartType)Properties["Type"];
			chartGallery.ChartSubtype = chartSubType;
		}

		// Sets the 3D check box from the ThreeD properties.
		private void SetInitialSelected2D3D()
		{

			// The check box is changed only when Enabled holds a bool; otherwise it keeps its
			// designer state.
			DesignThreeDProperties p = Properties["ThreeDProperties"] as DesignThreeDProperties;
			if (p != null)
			{
				Object val = p.GetValue("Enabled");
				if (val is bool)
				{
					if ((bool)val)
					{
						checkBoxThreeD.Checked = true;
					}
					else
					{
						checkBoxThreeD.Checked = false;
					}
				}
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartSPGalleryContext;
			}
		}
	}


	internal sealed class AdvancedChartGalleryPanel : BaseChartGalleryPanel
	{
		internal AdvancedChartGalleryPanel(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{

		}

		protected override void CreateChartTypePanels()
		{
			// Each call adds one ChartTypePanel; types listed together share a panel, so nine
			// panels cover all the advanced types.
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.OverlappedBar });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Bar });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.HBar });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Line });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Rangebar });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Column, PageReportModel.ChartType.Step });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Stock, PageReportModel.ChartType.CandleStick });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Pie, PageReportModel.ChartType.Bubbles, PageReportModel.ChartType.Funnel, PageReportModel.ChartType.Doughnut, PageReportModel.ChartType.Gauge });
			CreateControl(new PageReportModel.ChartType[] { PageReportModel.ChartType.Polar, PageReportModel.ChartType.Radar, PageReportModel.ChartType.Scatter });
		}


		private void CreateControl(PageReportModel.ChartType[] types)
		{

			// A null subtype list is passed here, and the advanced builder lays out the subtypes.
			ChartTypePanel panel = new ChartTypePanel(this, types, null, new ChartTypePanel.AdvancedSubtypePanelBuilder());

			hostPanel.Controls.Add(panel);

		}
	}

	internal sealed class SimpleChartGalleryPanel : BaseChartGalleryPanel
	{
		internal SimpleChartGalleryPanel(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{

		}

		internal static PageReportModel.ChartType[] GetChartTypes()
		{
			// A new array is returned on each call; the page constructor also uses this list to
			// decide between simple and advanced mode.
			return new PageReportModel.ChartType[] { PageReportModel.ChartType.Bar, PageReportModel.ChartType.OverlappedBar, PageReportModel.ChartType.Stock, PageReportModel.ChartType.Line, PageReportModel.ChartType.Rangebar };
		}

		protected override void CreateChartTypePanels()
		{
			// The type selector goes in first, so the subtype panel added next sits at index 1,
			// which OnChartTypeChanged relies on.
			ChartTypePanel panel = new ChartTypePanel(this, GetChartTypes(), null, new ChartTypePanel.SimpleTypePanelBuilder());
			hostPanel.Controls.Add(panel);

			panel = new ChartTypePanel(this, new PageReportModel.ChartType[] { this.ChartType }, null, new ChartTypePanel.SimpleSubypePanelBuilder());
			hostPanel.Controls.Add(panel);
		}

		protected override void OnChartTypeChanged()
		{
			SuspendLayout();
			// Only the subtype panel at index 1 is replaced; the type selector at index 0 stays in
			// place.
			if (this.hostPanel.Controls.Count > 1 && hostPanel.Controls[1] is ChartTypePanel)
			{
				this.hostPanel.Controls.RemoveAt(1);

				PageReportModel.ChartType[] chartTypes = SimpleChartGalleryPanel.GetChartTypes();
				bool wasfound = false;
				foreach (PageReportModel.ChartType ct in chartTypes)
				{
					// When the new type is in the simple list, the subtype resets to Plain and no
					// subtype list is passed. Otherwise the current subtype becomes the only
					// subtype offered.
					if (ct == this.ChartType)
					{
						wasfound = true;
						this.ChartSubtype = PageReportModel.ChartSubtype.Plain;
						break;
					}
				}
				PageReportModel.ChartSubtype[] subtype = null;
				if (!wasfound)
					subtype = new PageReportModel.ChartSubtype[] { this.ChartSubtype };
				ChartTypePanel panel = new ChartTypePanel(this, new PageReportModel.ChartType[] { this.ChartType }, subtype, new ChartTypePanel.SimpleSubypePanelBuilder());
				hostPanel.Controls.Add(panel);
			}

			PerformLayout();

			ResumeLayout(true);

			// The base handling runs only after the subtype panel is rebuilt and ChartSubtype may
			// have been reset.
			base.OnChartTypeChanged();
		}
	}
}
