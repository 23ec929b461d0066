/*
 * Builds a one-cell panel with a single labeled editor for a MaxiCode mode property, choosing the
 * property path by where the panel is shown.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed partial class MaxiCodeOptionsEditor : TableLayoutContainer
	{
		public MaxiCodeOptionsEditor(IServiceProvider serviceProvider, object value, bool smartPanel)
			: base(serviceProvider, value, false, 1, 1)
		{
			// In a smart panel, the mode property is read straight from the owner value with no
			// parent; otherwise "Mode" is read under the "MaxiCode" parent property.
			if (smartPanel)
			{
				_modeProperty = "MaxiCodeMode";
				_parentPropertyName = string.Empty;
			}
			else
			{
				_modeProperty = "Mode";
				_parentPropertyName = "MaxiCode";
			}
			InitializeComponent();
			AccessibleName = "MaxiCodePanel";
		}

		protected override void CreateControls(object ownerValue)
		{
			LabelText = BarcodeSmartPanel.MaxiCodeOptions;
			// Cell [0, 0] is the only cell of the 1-by-1 grid passed to the base constructor.
			Editors[0, 0] = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				BarcodeSmartPanel.MaxiCodeOptionsMode,
				ownerValue,
				_modeProperty,
				_parentPropertyName)
			{
				Indentions = 1
			};
		}
	}
}
