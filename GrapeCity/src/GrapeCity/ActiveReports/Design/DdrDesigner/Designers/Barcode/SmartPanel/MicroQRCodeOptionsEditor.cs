/*
 * Builds the Micro QR Code option group and ties the error-level choice to the selected version.
 * The version and error-level editors are held in locals so that setNone and the ValueChanged
 * handler can reach them. On each version change the handler enables, disables or resets the error
 * level. Property names get a "MicroQRCode" prefix on page barcodes, or are bare names under a
 * "MicroQRCode" parent.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class MicroQRCodeOptionsEditor : TableLayoutContainer
	{
		private readonly bool _isPageBarcode;
		private readonly string _parentPropertyName;

		public MicroQRCodeOptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 4)
		{
			_isPageBarcode = isPageBarcode;
			_parentPropertyName = isPageBarcode ? string.Empty : "MicroQRCode";
			InitializeComponent();
			AccessibleName = "MicroQRCodePanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.MicroQRCodeOptions;
			var propertyPrefix = _isPageBarcode ? "MicroQRCode" : string.Empty;

			// Kept in a local rather than placed at once: it goes into Editors[1, 1] later and is
			// read by both closures.
			var mv = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsVersion, referenceList, propertyPrefix + "Version", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			
			var el = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsErrorLevel, referenceList, propertyPrefix + "ErrorLevel", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 0] = el;
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsMask, referenceList, propertyPrefix + "Mask", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = mv;
			
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QRCodeOptionsEncoding, referenceList, propertyPrefix + "EncodingCodePage", _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};

			// Refills the error-level combo, then shows "None" when the version is M1 and "L"
			// otherwise. It writes that same value through the presenter so the bound property
			// matches the display.
			Action setNone = () =>
			{
				var editor = el.EditControl as TypedValueEditControlFactory.ComboBoxControl;
				editor.PopulateCombo();
				el.EditControl.Control.Text = mv.ControlText == "M1" ? "None" : "L";
				object result = mv.ControlText == "M1" ? "None" : "L";
				((IPresenter) el).SetValueFromUI(el.EditControl, ref result, out _);
			};
			
			// Sets the starting enabled state once; later version changes go through the handler.
			if (mv.ControlText == "M1")
			{
				el.SetEnabled(false);
			}

			// Example: moving from M1 to M3 while "None" is shown enables the editor, and setNone
			// writes "L". Moving to M4 with "Q" shown keeps "Q". Any version text not listed
			// changes nothing.
			mv.ValueChanged += (_, _) =>
			{
				switch (mv.ControlText)
				{
					case "M1":
						setNone();

						el.SetEnabled(false);
						break;
					case "M2":
					case "M3":
						el.SetEnabled(true);
						if (el.ControlText is "Q" or "None")
						{
							setNone();
						}

						break;
					case "M4":
					case "Auto":
						el.SetEnabled(true);
						if (el.ControlText == "None")
						{
							setNone();
						}

						break;
				}
			};
		}
	}
}
