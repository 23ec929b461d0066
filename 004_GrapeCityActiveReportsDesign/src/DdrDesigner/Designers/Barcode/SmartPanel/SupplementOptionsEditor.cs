/*
 * Builds a panel of labelled editors for a barcode's supplement: value, caption location, bar
 * height and spacing, plus a data field for section reports. The caller supplies the property
 * names for the value and the caption location. Bar height, spacing and data field use fixed
 * names. The section-report flag decides whether the extra data field editor appears, and that
 * choice shifts where every other editor sits in the grid.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class SupplementOptionsEditor : TableLayoutContainer
	{
		/// <summary>
		/// None of the three arguments is checked here. The two names are passed as given to the
		/// value and caption location editors in CreateControls.
		/// </summary>
		public SupplementOptionsEditor(IServiceProvider provider, object component, string valuePropertyName, string captionLocationPropertyName, bool isSectionReport)
			: base(provider, component, false, 3, 2)
		{
			_valuePropertyName = valuePropertyName;
			_captionLocationPropertyName = captionLocationPropertyName;
			_isSectionReport = isSectionReport;
			InitializeComponent();
			AccessibleName = "SupplementPanel";
		}

		protected override bool FitColumns => true;

		protected override void CreateControls(object value)
		{
			LabelText = " ";

			// Section reports get five editors. The data field editor takes [0, 0], which pushes
			// value to [1, 0], and bar height and spacing move to [1, 1] and [2, 1]. Only [2, 0]
			// stays empty.
			if (_isSectionReport)
			{
				Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementDataField, value, "SupplementDataField") { Indentions = 1, Dock = DockStyle.Fill };
				Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementValue, value, _valuePropertyName) { Indentions = 1, Dock = DockStyle.Fill };
				Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementCaptionLocation, value, _captionLocationPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
				Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementBarHeight, value, "SupplementBarHeight") { Indentions = 1, Dock = DockStyle.Fill };
				Editors[2, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementSpacing, value, "SupplementSpacing") { Indentions = 1, Dock = DockStyle.Fill };
			}
			else
			{
				// Without the data field, only four editors are placed and first index 2 is never
				// used. Both [2, 0] and [2, 1] stay empty, even though the base grid was sized
				// with 3.
				Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementValue, value, _valuePropertyName) { Indentions = 1, Dock = DockStyle.Fill };
				Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementCaptionLocation, value, _captionLocationPropertyName) { Indentions = 1, Dock = DockStyle.Fill };
				Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementBarHeight, value, "SupplementBarHeight") { Indentions = 1, Dock = DockStyle.Fill };
				Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.SupplementSpacing, value, "SupplementSpacing") { Indentions = 1, Dock = DockStyle.Fill };
			}
		}
	}
}
