/*
 * Builds the page layout panel, which holds a label and two radio buttons for the pages layout
 * order, Z or N. The radio buttons are bound to the designer's "LayoutPagesOrder" shadow property.
 * The buttons start from the property's current value, and a click on either one writes the chosen
 * order back through SetShadowProperty. The whole panel is one category control, and its preferred
 * size decides the editor's size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageLayoutEditor : ReportPageBase
	{
		private bool _isInitialized;
		private Control _layout;
		private bool _showErrorMessage = true;

		public PageLayoutEditor(ReportDesigner designer) : base(designer, false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;
			var pagesLayoutOrderLabel = Label(ReportSmartPanel.PagesLayoutOrder, true);
			pagesLayoutOrderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			var pagesLayoutOrderZ = Radio(ReportSmartPanel.PagesLayoutOrderZ, true);
			var pagesLayoutOrderN = Radio(ReportSmartPanel.PagesLayoutOrderN, true);
			AttachToProperty(
				"LayoutPagesOrder",
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.ZOrder, pagesLayoutOrderZ),
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.NOrder, pagesLayoutOrderN));
			DesignerHelpers.GetReportDefinitionDesigner(ReportDesigner.Report);
			_layout = Category(ReportSmartPanel.PageLayout, Row(pagesLayoutOrderLabel, pagesLayoutOrderZ, pagesLayoutOrderN));

			using (SuspendLayoutTransaction.Create(this))
				Controls.Add(_layout);

			_isInitialized = true;
		}

		/// <summary>
		/// Reports the size of the single layout category, so the editor fits its content and not
		/// its own control collection.
		/// </summary>
		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
		{
			return _layout.GetPreferredSize(proposedSize);
		}

		/// <summary>
		/// Pairs each enum value with a radio button and keeps them in step with the shadow
		/// property: it checks the button that matches the stored value, then pushes the key of
		/// whichever button is checked back to the property. It does nothing if the designer has no
		/// shadow property of that name.
		/// </summary>
		private void AttachToProperty<T>(string shadowPropertyName, params KeyValuePair<T, RadioButton>[] radioButtons)
		{
			var shadowProperty = ReportDesigner.ShadowProperties[shadowPropertyName];
			if (shadowProperty == null)
				return;
			var value = (T)shadowProperty.GetValue(ReportDesigner.Component);

			var sel = radioButtons.First(x => x.Key.Equals(value));
			if (sel.Value != null)
				sel.Value.Checked = true;

			// Only the first button is subscribed, because in a two-button group any click changes
			// the first button's Checked state. Selecting N unchecks Z and fires this handler,
			// which then finds N checked and stores NOrder.
			radioButtons[0].Value.CheckedChanged += (s, e) =>
			{
				var check = radioButtons.First(x => x.Value.Checked);
				if (check.Value != null && check.Value.Checked)
					SetShadowProperty(shadowPropertyName, check.Key);
			};
		}

		/// <summary>
		/// Flag that starts as true; nothing in this class reads it.
		/// </summary>
		internal bool ShowErrorMessage
		{
			get { return _showErrorMessage; }
			set { _showErrorMessage = value; }
		}
	}
}
