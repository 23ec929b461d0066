/*
 * Builds a panel whose two radio buttons edit the report's LayoutPagesOrder shadow property. The
 * buttons are checked from the current value on construction, and a change handler writes the
 * chosen value back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.EditorServices.Value;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageLayoutEditor : ReportPageBase
	{
		public PageLayoutEditor(ReportDesigner designer) : base(designer, false)
		{
			ShowErrorMessage = true;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this._isInitialized = false;
			var label = this.Label(global::GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.PagesLayoutOrder);
			label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			var radioRToL = this.Radio(global::GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.PagesLayoutOrderZ);
			var radioLToR = this.Radio(global::GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.PagesLayoutOrderN);

			AttachToProperty<PagesLayoutOrder>(nameof(ReportModel.LayoutPagesOrder),
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.ZOrder, radioRToL),
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.NOrder, radioLToR));

			DesignerHelper.GetReportDefinitionDesigner(this.ReportDesigner.Report);
			
			_layout = this.Category(global::GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.PageLayout,
				this.Row(label, radioRToL, radioLToR)
			);

			using (SuspendLayoutTransaction.Create(this))
				this.Controls.Add(_layout);

			this._isInitialized = true;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return _layout.GetPreferredSize(proposedSize);
		}

		/// <summary>
		/// Maps each enum value to its button, and returns without wiring anything if no shadow
		/// property exists under that name.
		/// </summary>
		private void AttachToProperty<T>(string shadowPropertyName, params KeyValuePair<T, RadioButton>[] radioButtons)
		{
			var categoryShadowProperty = ReportDesigner.ShadowProperties[shadowPropertyName];
			if (categoryShadowProperty == null)
				return;

			var currentEnumValue = (T)categoryShadowProperty.GetValue(ReportDesigner.Component);
			var radioButton = radioButtons.First(f => f.Key.Equals(currentEnumValue));
			if (radioButton.Value != null)
				radioButton.Value.Checked = true;

			// Only the first button is subscribed: with two mutually exclusive buttons, any switch
			// toggles the first, so this handler runs on each change and reads whichever button is
			// now checked.
			radioButtons[0].Value.CheckedChanged += (sender, args) =>
			{
				var radioButtonChecked = radioButtons.First(pair => pair.Value.Checked);
				if (radioButtonChecked.Value != null)
					if (radioButtonChecked.Value.Checked)
						this.SetShadowProperty(shadowPropertyName, radioButtonChecked.Key);
			};
		}

		internal bool ShowErrorMessage
		{
			get => this._showErrorMessage;
			set => this._showErrorMessage = value;
		}
	}
}
