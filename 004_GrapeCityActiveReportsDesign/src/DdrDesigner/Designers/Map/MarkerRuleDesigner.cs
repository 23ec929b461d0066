/*
 * Designs the marker appearance rule of a map. MarkerRuleDesigner hands its base either the given
 * rule or a fresh one when given null, along with a flag telling which. It then wraps the rule's
 * MapMarkers in a MapMarkerCollection, which creates one MarkerDesigner per marker.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using MapAppearanceRule = GrapeCity.ActiveReports.PageReportModel.MapAppearanceRule;
using MapMarkerRule = GrapeCity.ActiveReports.PageReportModel.MapMarkerRule;
using MapMarker = GrapeCity.ActiveReports.PageReportModel.MapMarker;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MarkerRuleDesigner : AppearanceRuleDesigner
	{
		/// <summary>
		/// The third base argument is true only when a real rule was supplied; ruleSetter is passed
		/// through unchanged.
		/// </summary>
		public MarkerRuleDesigner(MapMarkerRule markerRule, Action<MapAppearanceRule> ruleSetter)
			: base(markerRule ?? new MapMarkerRule(), ruleSetter, markerRule != null)
		{
			// Reads the rule back from the base so the collection wraps the substituted rule when
			// markerRule was null, not the null argument.
			Markers = MapMarkerCollection.New((MapMarkerRule)AppearanceRule);
			StateDependentProperties.Add(this.AddProperty(this, (MarkerRuleDesigner rule) => rule.Markers));
		}

		public MapMarkerCollection Markers { get; private set; }
	}

	internal sealed class MapMarkerCollection : DesignCollection<MapMarker, MarkerDesigner>
	{
		/// <summary>
		/// The private constructor forces callers through New, which guarantees Initialize runs on
		/// the rule's markers.
		/// </summary>
		private MapMarkerCollection()
		{
			Title = Resources.Ddr.Resources.MarkerDesigner_CollectionEditorTitle;
		}

		public static MapMarkerCollection New(MapMarkerRule rule)
		{
			var markerCollection = new MapMarkerCollection();
			markerCollection.Initialize(rule.MapMarkers);
			return markerCollection;
		}

		/// <summary>
		/// Each marker item gets its own MarkerDesigner built around that existing marker.
		/// </summary>
		public override MarkerDesigner CreateDesigner(MapMarker item)
		{
			return new MarkerDesigner(item);
		}
    }
}
