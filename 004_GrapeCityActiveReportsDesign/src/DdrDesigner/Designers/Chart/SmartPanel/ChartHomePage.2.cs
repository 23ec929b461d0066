/*
 * Implements the chart's home smart-panel page, with a name editor above a list of steps. Choosing
 * a list entry moves the step group to the step index stored in that entry's Value. The list
 * selection is cleared whenever the page's active state changes. Layout stretches the list to fill
 * the height left below the editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartHomePage : ChartPageBase, ILayoutElement
	{
		public ChartHomePage(ChartDesigner designer)
			: base(designer, false, "Home_Panel")
		{
			InitializeComponent();
		}

		private void OnPageListItemSelected(object sender, EventArgs e)
		{
			var item = ((ListBoxEx)sender).SelectedItem as ListItemEx;
			if (item != null)
			{
				// Value must hold a boxed int, or the unboxing cast throws.
				int currentStepIndex = (int)item.Value;
				this.Step.Group.CurrentStepIndex = currentStepIndex;
			}
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			this.pageList.SelectedItem = null;
		}

		public override Guid UserContext
		{
			get
			{
				return Win.Internal.SmartPanelContexts.ChartSPHomeContext;
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Layout is skipped until pageList exists.
			if (this.pageList != null)
			{
				this.DoLayout();
			}
		}

		public Size GetDesiredSize(Size availableSize)
		{
			return this.DoLayout();
		}

		private Size DoLayout()
		{
			Size result;
			using (new Design.Controls.SuspendLayoutTransaction(this, true))
			{
				// For example, with a Height of 400, an editor desired height of 60 and spacing of
				// 8, the list height becomes 332.
				this.pageList.Height = this.Height - (this.nameEditor.GetDesiredSize(this.Size).Height +
					this.pageList.ControlInfo.ControlSpacingInfo.BetweenStandardControls);
				// The reported height is the list's Bottom, so it depends on the list's Top as
				// well as its height.
				result = new Size(this.Width, this.pageList.Bottom);
			}
			return result;
		}
	}
}
