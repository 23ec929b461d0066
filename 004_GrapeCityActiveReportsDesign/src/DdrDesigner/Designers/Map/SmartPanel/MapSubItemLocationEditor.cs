/*
 * Edits a map sub-item's location as a labeled grid holding two editors side by side. One edits
 * Position and the other edits docking outside the viewport; both are bound to the location object
 * passed to CreateControls.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal sealed partial class MapSubItemLocationEditor : TableLayoutContainer
	{
		/// <summary>
		/// Built once in the constructor by inserting the component type name into a resource
		/// format string, so the label names the kind of sub-item.
		/// </summary>
		private readonly string _outsideViewportText;

		public MapSubItemLocationEditor(IServiceProvider serviceProvider, MapLocationDesigner desgnr, string componentTypeName)
			: base(serviceProvider, desgnr, false, 1, 2)
		{
			_outsideViewportText =
				string.Format(Resources.SmartPanels.Map.MapSubitemLocationEditor_OutsideViewport, componentTypeName);
			InitializeComponent();
		}

		protected override void CreateControls(object mapSubItemLocation)
		{
			LabelText = Resources.SmartPanels.Map.MapSubItemlLocationLabel;
			// Both editors put the label above the value and indent one level. The position editor
			// binds to the literal property name "Position"; the other binds to an
			// ElementPropertyNames constant.
			var positionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Map.MapSubItemPositionLabel, mapSubItemLocation, "Position") { Indentions = 1 };
			var outsideViewportEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, _outsideViewportText, mapSubItemLocation, ElementPropertyNames.DockOutsideViewport) { Indentions = 1 };
			// Fills row 0 of the editor grid: column 0 holds position, column 1 holds the
			// outside-viewport editor.
			Editors[0, 0] = positionEditor;
			Editors[0, 1] = outsideViewportEditor;
		}
	}
}
