/*
 * A tab control for designer panels in which each page wraps its controls in a filling
 * DesignerActionContainer created by AddTabPage. Its desired height is the largest desired height
 * among those containers. TabAppearance maps the extended appearance onto the standard one. At run
 * time, the None value also suppresses the native adjustment of the page rectangle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
	internal class TabControlEx : TabControl, ILayoutElement
	{
		private readonly IServiceProvider _serviceProvider;
		private TabAppearanceEx _tabAppearance;

		public TabControlEx(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TabAppearanceEx TabAppearance
		{
			get => _tabAppearance;
			set
			{
				_tabAppearance = value;
				// None uses the Normal native style, and hiding the tab strip is left to WndProc.
				// Values outside the four cases go to
				// DesignerExceptions.ThrowInvalidOperationException.
				var appearance = default(System.Windows.Forms.TabAppearance);
				switch (value)
				{
					case TabAppearanceEx.Normal:
						appearance = System.Windows.Forms.TabAppearance.Normal;
						break;
					case TabAppearanceEx.Buttons:
						appearance = System.Windows.Forms.TabAppearance.Buttons;
						break;
					case TabAppearanceEx.FlatButtons:
						appearance = System.Windows.Forms.TabAppearance.FlatButtons;
						break;
					case TabAppearanceEx.None:
						appearance = System.Windows.Forms.TabAppearance.Normal;
						break;
					default:
						DesignerExceptions.ThrowInvalidOperationException();
						break;
				}
				Appearance = appearance;
			}
		}

		/// <summary>
		/// Outside design mode with None, TCM_ADJUSTRECT is answered with 1 and not passed on, so
		/// the rectangle it carries is not adjusted for the tab strip.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int TCM_ADJUSTRECT = 0x1328;
			if (m.Msg == TCM_ADJUSTRECT)
			{
				if (!DesignMode)
				{
					if (_tabAppearance == TabAppearanceEx.None)
					{
						m.Result = new IntPtr(1);
						return;
					}
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// The width is returned unchanged. With pages wanting 120 and 80 pixels, the height is
		/// 120. There must be at least one page and each must contain a DesignerActionContainer,
		/// since Max and First throw otherwise.
		/// </summary>
		public virtual Size GetDesiredSize(Size availableSize)
		{
			int maxHeight = TabPages
				.OfType<TabPage>()
				.Max(tabPage => tabPage.Controls.OfType<DesignerActionContainer>().First().GetDesiredSize(availableSize).Height);
			availableSize.Height = maxHeight;
			return availableSize;
		}

		public TabPage AddTabPage(string text, params Control[] controls)
		{
			var tabPage = new TabPage(text);
			// The wrapper fills the page, and its desired size is what GetDesiredSize measures.
			var wrapper = new DesignerActionContainer(_serviceProvider) { Dock = DockStyle.Fill };
			foreach (var control in controls)
			{
				wrapper.Controls.Add(control);
			}
			tabPage.Controls.Add(wrapper);
			TabPages.Add(tabPage);
			return tabPage;
		}
	}
}
