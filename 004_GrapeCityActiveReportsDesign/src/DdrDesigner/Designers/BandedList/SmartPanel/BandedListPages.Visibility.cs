using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal sealed partial class BandedListVisibilityPage : BandedListPageBase
	{
		/// <summary>
		/// Creates an instance of <see cref="BandedListVisibilityPage"/>.
		/// </summary>
		/// <param name="designer"> Designer object. </param>
		public BandedListVisibilityPage(BandedListDesigner designer)
			: base(designer, "Visibility_Panel")
		{
			// Binds the editor directly to the report item's Visibility, so edits change the
			// list's visibility itself.
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the element's mandatory subcomponents. This method is called from a
		/// constructor to enable init-only setting.
		/// </summary>
		private void InitializeComponent()
		{
			_visibilityEditor = new VisibilityEditor(ServiceProvider,
				new VisibilityWrapper(ReportItem.Visibility, ReportItem));

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_visibilityEditor.Dock = DockStyle.Fill;
				Controls.Add(_visibilityEditor);
			}
		}

		/// <summary>
		/// Returns the guid for this page's context
		/// </summary>
		public override Guid UserContext
		{
			get { return SmartPanelContexts.BandedListSPVisibilityContext; }
		}
	}
}
