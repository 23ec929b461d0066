/*
 * Builds the designer for a map point layer from its point rules, its default marker template and
 * its spatial data, which is created on first use. CreateWizard adds the smart-panel pages in a
 * fixed order. PointDesigner edits one point: X and Y edits rewrite its text as "POINT(x y)", and
 * when UseCustomPointTemplate is true the point gets its own copy of the layer template.
 * PointsCollection wraps the layer's MapPoints, starts new points at 0 0 and builds a
 * PointDesigner for each point.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using SizeRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.SizeRulePage;
	using MarkerRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.MarkerRulePage;
	using ColorRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.ColorRulePage;
	using VisibilityPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.VisibilityPage;
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	internal sealed class PointLayerDesigner : VectorLayerDesigner
	{
		/// <summary>
		/// Cache behind SpatialData.
		/// </summary>
		private SpatialDataDesigner _spatialData;

		public PointLayerDesigner(MapPointLayer layer, Map map)
			: base(layer, map)
		{
			PointRules = new PointRulesDesigner(layer.MapPointRules);
			this.AddProperty(this, x => x.PointRules, Categories.Appearance);

			PointTemplate = new MarkerTemplateDesigner(layer.MapPointTemplate);
			this.AddProperty(this, t => t.PointTemplate, Categories.Appearance);

			this.AddProperty(this, x => x.SpatialData, Categories.Spatial);
		}

		[Browsable(false)] public new MapPointLayer Component => (MapPointLayer) base.Component;
		/// <summary>
		/// The cast holds because the SpatialData getter in this sealed class only ever creates a
		/// PointLayerSpatialDataDesigner.
		/// </summary>
		public PointLayerSpatialDataDesigner PointSpatialData => (PointLayerSpatialDataDesigner) SpatialData;
		public PointRulesDesigner PointRules { get; private set; }
		public MarkerTemplateDesigner PointTemplate { get; private set; }

		public override SpatialDataDesigner SpatialData
		{
			// Created on first access and then reused.
			get => _spatialData ?? (_spatialData = new PointLayerSpatialDataDesigner(this));
		}

		/// <summary>
		/// The order of the AddStep calls is the order of the nine steps: general, marker rule,
		/// size rule, color rule, visibility, navigation, appearance, font and data output.
		/// </summary>
		public override IWizardNavigator CreateWizard()
		{
			var groupTitle = MapSmartPanel.MapPointLayerPagesTitle;
			var wizard = new WizardGroup(null, null, Site);
			DesignerActionPage page;

			page = new SmartPanel.PointLayerPages.GeneralPage(Site).Attach(PointTemplate, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);

			// Gets both the template's marker and the rule's marker designer, so one page can edit
			// the default marker and the marker rule.
			page = new MarkerRulePage(Site,
					PointTemplate.Marker,
					PointRules.MarkerRule);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepMarkerRule, MapSmartPanel.MarkerRule_16);

			// The size rule page is attached to the layer designer itself, not to
			// PointRules.SizeRule.
			page = new SizeRulePage(Site,
					MapSmartPanel.PointLayerSizeRuleUseDefaultLabel,
					MapSmartPanel.PointLayerSizeRuleUseCustomLabel,
					MapSmartPanel.PointLayerSizeRuleStartSizeLabel,
					MapSmartPanel.PointLayerSizeRuleEndSizeLabel)
				.Attach(this, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepSizeRule, MapSmartPanel.SizeRule_16);

			page = new ColorRulePage(Site).Attach(PointRules.ColorRule, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepColorRule, MapSmartPanel.ColorRule_16);

			page = new VisibilityPage(Site, this);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);

			page = new SmartPanel.CommonPages.NavigationPage(Site).Attach(PointTemplate.Action, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);

			page = new SmartPanel.LayerPages.AppearancePage(Site).Attach(PointTemplate, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);

			page = new SmartPanel.CommonPages.FontPage(Site).Attach(PointTemplate.Style, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepFont, MapSmartPanel.Font_16);

			// Allows the Auto and element label options; this step reuses the General icon.
			page = new SmartPanel.CommonPages.DataOutputPage(Site,
				SmartPanel.CommonPages.DataOutputOptions.HasAuto | SmartPanel.CommonPages.DataOutputOptions.HasElementLabel).Attach(PointTemplate, true);
			wizard.AddStep(page, groupTitle, MapSmartPanel.StepDataOutput, MapSmartPanel.General_16);
			return wizard;
		}

		internal sealed class PointDesigner : SpatialElementDesigner, IItemDesigner<MapPoint>
		{
			/// <summary>
			/// The layer's component, kept so its point template can be cloned.
			/// </summary>
			private readonly MapPointLayer _layer;

			public PointDesigner(PointLayerDesigner layer, MapPoint point, MapFieldDefinitionCollection fieldDefinitions)
				: base(layer, point, fieldDefinitions)
			{
				_layer = layer.Component;

				Component = point;

				this.AddProperty(this, x => x.Name, new BrowsableAttribute(false));
				this.AddProperty(this, x => x.X, Categories.Data);
				this.AddProperty(this, x => x.Y, Categories.Data);
				var useCustomMarkerTemplate = this.AddProperty(this, x => x.UseCustomPointTemplate, Categories.Appearance);

				RegisterDependencyProperty(useCustomMarkerTemplate, () =>
				{
					if (EvaluateToBool(UseCustomPointTemplate))
					{
						// Clones only when the point has no template, so a custom template already
						// stored survives toggling the flag.
						if (Component.MapPointTemplate == null)
							Component.MapPointTemplate = (MapMarkerTemplate) _layer.MapPointTemplate.Clone();

						// Each time the flag turns true a new template designer is built over the
						// point's template.
						PointTemplate = new MarkerTemplateDesigner(Component.MapPointTemplate);

						this.AddProperty(this, x => x.PointTemplate, Categories.Appearance);
					}
					else
					{
						// Only the descriptor is removed; the point's template stays on the model.
						RemoveProperty(nameof(this.PointTemplate));
					}
				});

				InvalidateDependencyProperties();
			}

			public MarkerTemplateDesigner PointTemplate { get; private set; }

			[Rdl.ExpressionBaseType(typeof(bool))]
			[DefaultValue(typeof(ExpressionInfo), "False")]
			public ExpressionInfo UseCustomPointTemplate
			{
				get => Component.UseCustomPointTemplate;
				set => Component.UseCustomPointTemplate = value;
			}

			[RefreshProperties(RefreshProperties.All)]
			[DefaultValue(0d)]
			public double X
			{
				// A shape that is not a GeoPoint reads as 0.
				get => Shape is GeoPoint point ? point.X : 0d;
				// Rebuilds the whole text from the new X and the current Y using the invariant
				// culture, so X=12.5 and Y=-3 give "POINT(12.5 -3)".
				set => VectorData = string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})", value, Y);
			}

			[RefreshProperties(RefreshProperties.All)]
			[DefaultValue(0d)]
			public double Y
			{
				get => Shape is GeoPoint point ? point.Y : 0d;
				set => VectorData = string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})", X, value);
			}

			[Browsable(false)]
			public MapPoint Component { get; private set; }

			[Browsable(false)]
			public string Name => nameof(MapPoint);
		}

		internal sealed class PointsCollection : DesignCollection<MapPoint, PointDesigner>
		{
			/// <summary>
			/// Encoded once and shared by every new point, using the designer's byte order.
			/// </summary>
			private static readonly string Point00 = Rendering.Components.Map.Data.WellKnown.WkCoder.ToBase64String(
				Rendering.Components.Map.Data.WellKnown.WkCoder.FromString("POINT(0 0)"), SpatialElementDesigner.ByteOrder);

			private PointLayerDesigner _layer;
			private MapFieldDefinitionCollection _fieldDefinitions;

			private PointsCollection() { }


			public static PointsCollection New(PointLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
			{
				// The fields are set before Initialize runs, so any designer it creates gets the
				// layer and the field definitions.
				var collection = new PointsCollection { _layer = layer, _fieldDefinitions = fieldDefinitions };
				collection.Initialize(layer.Component.MapPoints);
				return collection;
			}

			protected override MapPoint CreateItem(Type type)
			{
				// New points start at the origin.
				return new MapPoint { VectorData = Point00 };
			}

			public override PointDesigner CreateDesigner(MapPoint component)
			{
				return new PointDesigner(_layer, component, _fieldDefinitions);
			}
		}
	}
}
