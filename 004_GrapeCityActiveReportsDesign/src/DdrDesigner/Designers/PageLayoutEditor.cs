/*
 * Shows a page-layout category with a caption and two radio buttons, Z pattern and N pattern. The
 * buttons are bound to the designer's LayoutPagesOrder shadow property, and the category's
 * preferred size is reported as this page's own.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageLayoutEditor : ReportPageBase
	{
		private Control _layout;
		private bool _showErrorMessage = true;

		public PageLayoutEditor(ReportDesigner reportDesigner) : base(reportDesigner, false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var lbl = Label(Resources.SmartPanels.Report.PagesLayoutOrder, true);
			lbl.TextAlign = ContentAlignment.MiddleLeft;
			var radioZ = Radio(Resources.SmartPanels.Report.PagesLayoutOrderZ, true);
			var radioN = Radio(Resources.SmartPanels.Report.PagesLayoutOrderN, true);
			AttachToProperty("LayoutPagesOrder", new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.ZPattern, radioZ), new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.NPattern, radioN));
			ReportHelper.GetReportDefinitionDesigner(ReportDesigner.Report);
			_layout = Category(Resources.SmartPanels.Report.PageLayout, Row(lbl, radioZ, radioN));

			using (SuspendLayoutTransaction.Create(this))
			{
				Controls.Add(_layout);
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// The page's size comes entirely from the category control, which is its only child.
			return _layout.GetPreferredSize(proposedSize);
		}

		private void AttachToProperty<T>(string shadowPropertyName, params KeyValuePair<T, RadioButton>[] radioButtons)
		{
			var shadowPropertyDescriptor = ReportDesigner.ShadowProperties[shadowPropertyName];
			if (shadowPropertyDescriptor == null)
				return;
			var value = (T)shadowPropertyDescriptor.GetValue(ReportDesigner.Component);
			// The current value must match one of the keys, because First throws when nothing
			// matches.
			var button = radioButtons.First(x => x.Key.Equals(value));
			if (button.Value != null)
			{
				button.Value.Checked = true;
			}
			// Only the first button is subscribed. With two buttons acting as one group, every
			// change of selection toggles it, and the handler then stores the key of whichever
			// button is checked.
			radioButtons[0].Value.CheckedChanged += (sender, args) =>
			{
				var selected = radioButtons.First(x => x.Value.Checked);
				if (selected.Value == null)
					return;
				if (selected.Value.Checked)
				{
					SetShadowProperty(shadowPropertyName, selected.Key);
				}
			};
		}

		internal bool ShowErrorMessage
		{
			get { return _showErrorMessage; }
			set { _showErrorMessage = value; }
		}
	}
}
