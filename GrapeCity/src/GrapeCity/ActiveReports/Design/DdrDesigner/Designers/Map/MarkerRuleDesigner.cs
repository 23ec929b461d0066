/*
 * Wraps a marker rule for the designer and uses a new MapMarkerRule when the model has none. The
 * third base argument records whether the rule came from the model. MapMarkerCollection wraps that
 * rule's MapMarkers list and gives each marker its own MarkerDesigner.
 */
using System;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MarkerRuleDesigner : AppearanceRuleDesigner
	{
		public MarkerRuleDesigner(MapMarkerRule mapMarkerRule, Action<MapAppearanceRule> onRuleCreated)
			: base(mapMarkerRule ?? new MapMarkerRule(), onRuleCreated, mapMarkerRule != null)
		{
			// Reads the rule back from the base so the collection wraps the same object as the
			// base, whether it is the model's rule or the placeholder.
			Markers = MapMarkerCollection.New((MapMarkerRule) AppearanceRule);

			StateDependentProperties.Add(this.AddProperty(this, rule => rule.Markers));
		}

		public MapMarkerCollection Markers { get; private set; }
	}

	internal sealed class MapMarkerCollection : DesignCollection<MapMarker, MarkerDesigner>
	{
		/// <summary>
		/// A private constructor leaves New as the only entry point, so Initialize is always
		/// called.
		/// </summary>
		private MapMarkerCollection()
		{ }

		public static MapMarkerCollection New(MapMarkerRule rule)
		{
			var collection = new MapMarkerCollection();
			collection.Initialize(rule.MapMarkers);
			return collection;
		}

		public override MarkerDesigner CreateDesigner(MapMarker component)
		{
			return new MarkerDesigner(component);
		}
	}
}
