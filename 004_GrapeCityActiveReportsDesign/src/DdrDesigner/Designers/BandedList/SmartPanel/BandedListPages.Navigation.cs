using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal sealed partial class BandActionPage : BandedListPageBase
	{
		/// <summary>
		/// Creates an instance of <see cref="BandActionPage"/>.
		/// </summary>
		/// <param name="designer"> Designer object. </param>
		public BandActionPage(BandedListDesigner designer)
			: base(designer, "Navigation_Panel")
		{
			// The band is read once here, so a later band selection needs a new page.
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the element's mandatory subcomponents. This method is called from a
		/// constructor to enable init-only setting.
		/// </summary>
		private void InitializeComponent()
		{
			var band = BandedListDesigner.GetSelectedBand();

			if (band == null)
				throw new Exception("There are no bands selected.");

			_actionEditor = new ActionEditor(ServiceProvider, new DesignAction(BandedListDesigner.BandedListComponent.Site, band, band.Action), false);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_actionEditor.Dock = DockStyle.Fill;

				Controls.Add(_actionEditor);

				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		/// <summary>
		/// Returns the guid for this page's context
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.BandedListSPNavigationContext; }
		}
	}
}
