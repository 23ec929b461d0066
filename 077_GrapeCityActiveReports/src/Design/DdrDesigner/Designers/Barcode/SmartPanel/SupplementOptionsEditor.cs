/*
 * Builds the supplement section of a barcode smart panel as a three-row, two-column grid of
 * editors with the label above each field, each bound by property name to the edited value.
 * Section reports get an extra SupplementDataField editor, five cells in all; other reports get
 * four. The caller passes in the names of the value and caption-location properties, while the bar
 * height, spacing and data field names are fixed.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class SupplementOptionsEditor : TableLayoutContainer
	{
		private readonly string _valuePropertyName;
		private readonly string _captionLocationPropertyName;
		private readonly bool _isSectionReport;

		/// <summary>
		/// CreateControls reads these three fields, so they must be set before the editors are
		/// built.
		/// </summary>
		public SupplementOptionsEditor(IServiceProvider serviceProvider, object value, string textPropertyName, string captionLocationPropertyName, bool isSectionReport) :
			base(serviceProvider, value, false, rowCount: 3, columnCount: 2)
		{
			_valuePropertyName = textPropertyName;
			_captionLocationPropertyName = captionLocationPropertyName;
			_isSectionReport = isSectionReport;
			InitializeComponent();
			AccessibleName = "SupplementPanel";
		}

		protected override void CreateControls(object value)
		{
			LabelText = " ";
			if (_isSectionReport)
			{
				// Editors is indexed [row, column] within the 3×2 grid set by the base call. Here
				// row 0 holds the data field and caption location, row 1 the value and bar height,
				// and row 2 only spacing in column 1.
				Editors[0, 0] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementDataField, value, "SupplementDataField")
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[1, 0] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementValue, value, _valuePropertyName)
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[0, 1] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementCaptionLocation, value, _captionLocationPropertyName)
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[1, 1] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementBarHeight, value, "SupplementBarHeight")
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[2, 1] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementSpacing, value, "SupplementSpacing")
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
			}
			else
			{
				// Without the data field, the value and caption location fill column 0 in rows 0
				// and 1, bar height and spacing fill column 1 in the same rows, and row 2 stays
				// empty.
				Editors[0, 0] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementValue, value, _valuePropertyName)
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[1, 0] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementCaptionLocation, value, _captionLocationPropertyName)
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[0, 1] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementBarHeight, value, "SupplementBarHeight")
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
				Editors[1, 1] =
					new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BarcodeSmartPanel.SupplementSpacing, value, "SupplementSpacing")
					{
						Indentions = 1,
						Dock = DockStyle.Bottom
					};
			}
		}

		protected override bool FitColumns => true;
	}
}
