/*
 * Builds a two-by-two panel for the four quiet-zone margins. It takes no page-barcode flag. Each
 * editor binds a fixed flat name (QuietZoneLeft, QuietZoneRight, QuietZoneTop or QuietZoneBottom)
 * through the TypedValueEditor overload that has no parent property name.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class QuietZoneEditor : TableLayoutContainer
	{
		public QuietZoneEditor(IServiceProvider serviceProvider, object referenceList) : base(serviceProvider, referenceList, true, 2, 2)
		{
			AccessibleName = "QuietZonePanel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.QuietZone;

			// Left and Right fill the first row of cells, and Top and Bottom the second.
			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QuietZoneLeft, referenceList, "QuietZoneLeft")
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QuietZoneRight, referenceList, "QuietZoneRight")
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QuietZoneTop, referenceList, "QuietZoneTop")
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.QuietZoneBottom, referenceList, "QuietZoneBottom")
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}
	}
}
