/*
 * Builds a one-cell panel with a single editor for the MaxiCode mode. The editor binds
 * "MaxiCodeMode" on page barcodes, or "Mode" under a "MaxiCode" parent otherwise.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class MaxiCodeOptionsEditor : TableLayoutContainer
	{
		private readonly string _modeProperty;
		private readonly string _parentPropertyName;

		public MaxiCodeOptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 1, 1)
		{
			_modeProperty = isPageBarcode ? "MaxiCodeMode" : "Mode";
			_parentPropertyName = isPageBarcode ? string.Empty : "MaxiCode";
			InitializeComponent();
			AccessibleName = "MaxiCodePanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.MaxiCodeOptions;
			// Unlike the editors in the sibling panels, this one leaves Dock unset, since it is
			// the only cell in its one-by-one grid.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MaxiCodeOptionsMode, referenceList, _modeProperty, _parentPropertyName)
			{
				Indentions = 1
			};
		}
	}
}
