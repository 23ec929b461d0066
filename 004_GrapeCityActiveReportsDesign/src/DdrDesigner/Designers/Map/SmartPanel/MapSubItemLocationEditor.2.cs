/*
 * Builds a location editor for a map sub-item that shows two property editors side by side: the
 * item's Position and whether it docks outside the viewport. The constructor prepares the viewport
 * label, and CreateControls binds both editors to the given component.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal sealed partial class MapSubItemLocationEditor : TableLayoutContainer
	{
		public MapSubItemLocationEditor(IServiceProvider provider, MapLocationDesigner location, string height) : base(provider, location, false, 1, 2)
		{
			// The height string fills the format pattern from resources to make the
			// outside-viewport label text.
			_outsideViewportText = string.Format(MapSmartPanel.MapSubitemLocationEditor_OutsideViewport, height);
			InitializeComponent();
		}

		protected override void CreateControls(object component)
		{
			LabelText = MapSmartPanel.MapSubItemlLocationLabel;
			TypedValueEditor positionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.MapSubItemPositionLabel, component, "Position");
			positionEditor.Indentions = 1;
			TypedValueEditor viewportEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, _outsideViewportText, component, DataElementLabelNames.DockOutsideViewport);
			viewportEditor.Indentions = 1;
			// The two editors fill the cells [0,0] and [0,1] of one row, each indented one level
			// with its label above.
			Editors[0, 0] = positionEditor;
			Editors[0, 1] = viewportEditor;
		}
	}
}
