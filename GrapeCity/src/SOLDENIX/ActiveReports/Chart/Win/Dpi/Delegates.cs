/*
 * Declares delegate types; all of them except PropertyPaneHandler take a sender first and an
 * argument second.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using System;
	using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

	internal delegate void DesignerEventHandler2(object sender, ColorPickedEventArgs e);

	/// <summary>
	/// ItemPickedHandler and ItemActivatedHandler share one signature, so a method fits both, yet
	/// the two delegate types cannot be converted into each other.
	/// </summary>
	internal delegate void ItemPickedHandler(object sender, GrapeCity.ActiveReports.Chart.Win.Internal2.GridSizeEventArgs e);

	internal delegate void ItemActivatedHandler(object sender, GrapeCity.ActiveReports.Chart.Win.Internal2.GridSizeEventArgs e);

	internal delegate void NotifyEventHandler(object sender, EventArgs e);

	/// <summary>
	/// ObjectEventHandler passes a raw object as its argument instead of an EventArgs type.
	/// </summary>
	internal delegate void ObjectEventHandler(object sender, object value);

	internal delegate void PropertyPaneHandler(CustomPropertyPane pane);

	internal delegate void ItemSelectedHandler(object sender, PanelStateEventArgs e);
}
