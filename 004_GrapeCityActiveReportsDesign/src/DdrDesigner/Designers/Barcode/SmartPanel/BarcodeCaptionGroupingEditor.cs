/*
 * Wraps one typed value editor, bound to whatever label and property name the caller passes, under
 * a Caption Grouping heading, and adds a static test of whether a barcode style is in the
 * caption-grouping list.
 */
#nullable enable
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class BarcodeCaptionGroupingEditor : TableLayoutContainer
	{
		public BarcodeCaptionGroupingEditor(IServiceProvider serviceProvider, object editContextInstance, string labelText, string propertyName)
		: base(serviceProvider, editContextInstance, false, 1, 1)
		{
			_labelText = labelText;
			_propertyName = propertyName;
			InitializeComponent();
		}

		protected override void CreateControls(object? model)
		{
			LabelText = BarcodeSmartPanel.CaptionGrouping;
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, _labelText, model, _propertyName) { Indentions = 1 };
		}

		/// <summary>
		/// Array.IndexOf returns -1 when the style is absent, so this is true only for styles
		/// listed in StylesWithCaptionGrouping.
		/// </summary>
		public static bool HasCaptionGrouping(BarCodeStyle style) => Array.IndexOf(StylesWithCaptionGrouping, style) >= 0;
	}
}
