/*
 * Builds the chart's smart panel home page: a name editor on top and a six-item link list below
 * it. Choosing a link moves the step group to that link's value, which is 1 through 6 in list
 * order. DoLayout sizes the list to fill the panel's height below the editor. It runs both on
 * layout events and when a host calls GetDesiredSize.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Landing page: the chart name editor above a list of links to the chart's settings pages.
	/// </summary>
	internal class ChartHomePage
		: ChartPageBase, DdrDesigner.ReportViewerWinForms.UI.ILayoutElement
	{
		private ReportItemNameEditor nameEditor;
		private ListBoxEx pageList;

		public ChartHomePage(ChartDesigner designer)
			: base(designer, false, "Home_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				this.nameEditor = new DdrDesigner.Services.UI.DesignerActionUI.Controls.ReportItemNameEditor(ServiceProvider, this.Chart);
				this.nameEditor.Top = 0;
				this.nameEditor.Left = 0;
				this.nameEditor.Width = ClientSize.Width;
				this.nameEditor.Height = this.nameEditor.GetDesiredSize(ClientSize).Height;
				this.nameEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				this.Controls.Add(this.nameEditor);

				this.pageList = new ListBoxEx(ServiceProvider, null);
				int pad = this.pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls;
				this.pageList.Left = 0;
				this.pageList.Top = this.nameEditor.Bottom + pad;
				this.pageList.Width = ClientSize.Width;
				this.pageList.Height = ClientSize.Height - this.pageList.Top;
				this.pageList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				this.pageList.TabStop = true;
				this.pageList.TabIndex = 0;
				this.pageList.Font = ControlRendering.Fonts.PageListItemTitle;
				this.pageList.SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle;
				this.pageList.SelectedIndexChanged += this.OnPageListItemSelected;
				this.Controls.Add(this.pageList);

				string[] titles = new[]
				{
				ChartHomeSmartPanel.ChartGalleryTitle,
				ChartDataSmartPanel.ChartDataTitle,
				ChartAppearanceSmartPanel.ChartAppearanceTitle,
				ChartAxesSmartPanel.ChartAxesTitle,
				ChartLegendSmartPanel.ChartLegendTitle,
				ChartDataSmartPanel.ChartSmartPanelDataOutputTitle
			};
				string[] subtitles = new[]
				{
				ChartHomeSmartPanel.ChartGalleryLabelSubtitle,
				ChartDataSmartPanel.ChartDataSubtitle,
				ChartAppearanceSmartPanel.ChartAppearanceSubTitle,
				ChartAxesSmartPanel.ChartAxesSubTitle,
				ChartLegendSmartPanel.ChartLegnedSubTitle,
				ChartDataSmartPanel.ChartSmartPanelDataOutputSubtitle
			};
				Image[] images = new[]
				{
					ChartHomeSmartPanel.Chart_Gallery_32,
					ChartHomeSmartPanel.Data_32,
					ChartHomeSmartPanel.Appearance_32,
					ChartHomeSmartPanel.Axes_32,
					ChartHomeSmartPanel.Legend_32,
					CommonSmartPanel.Data_Output_32
				};
				this.pageList.BeginUpdate();
				for (int i = 0; i < titles.Length; i++)
				{
					ListItemEx item = new ListItemEx(images[i], titles[i], subtitles[i], (i + 1));
					this.pageList.AddItem(item);
				}
				this.pageList.EndUpdate();
			}
		}

		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			// The as cast yields null when nothing is selected, so clearing the selection switches
			// no step.
			DdrDesigner.ReportViewerWinForms.UI.Controls.ListItemEx selItem = ((ListBoxEx)sender).SelectedItem as DdrDesigner.ReportViewerWinForms.UI.Controls.ListItemEx;
			if (selItem != null)
			{
				// The item's value is the step index to switch to.
				int stepIndex = (int)selItem.Value;
				this.Step.Group.CurrentStepIndex = stepIndex;
			}
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Clearing the selection lets the same link be chosen again when the page returns.
			this.pageList.SelectedItem = null;
		}

		#region ILayoutElement implementation

		public override Guid UserContext =>GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartSPHomeContext;

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// DoLayout dereferences pageList, so layout events raised before InitializeComponent
			// creates it are skipped.
			if (this.pageList != null)
			{
				this.DoLayout();
			}
		}

		/// <summary>
		/// availableSize is ignored; the list is resized and the current width with the list's
		/// bottom is returned.
		/// </summary>
		public Size GetDesiredSize(Size availableSize)
		{
			return DoLayout();
		}
		#endregion ILayoutElement implementation

		#region private methods

		/// <summary>
		/// The list fills the height left below the name editor and the spacing; the returned
		/// height ends at the list's bottom.
		/// </summary>
		private Size DoLayout()
		{
			Size size;
			using (new SuspendLayoutTransaction(this, true))
			{
				// Example: Height 300, editor height 24, spacing 8 gives a list height of 268.
				this.pageList.Height = this.Height - (this.nameEditor.GetDesiredSize(this.Size).Height + this.pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls);
				size = new Size(this.Width, this.pageList.Bottom);
			}
			return size;
		}
		#endregion private methods
	}
}
