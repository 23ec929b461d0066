/*
 * Exposes a polygon map layer to the report designer as designer objects, browsable properties and
 * a smart-panel wizard. The constructor wraps the layer model's rules and templates in
 * sub-designers and registers them as properties; the center-point designer combines the
 * center-point template and rules. CreateWizard attaches each wizard page to one of those
 * sub-designers. The nested PolygonDesigner lets a single polygon hold its own templates, cloned
 * from the layer's, and PolygonsCollection builds one PolygonDesigner per polygon in the layer
 * model.
 */
using System;
using System.IO.Compression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Res = GrapeCity.ActiveReports.Design.Resources.MapSmartPanel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using ColorRulePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.ColorRulePage;
	using DataOutputPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.DataOutputPage;
	using DataOutputOptions = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.DataOutputOptions;
	using GeneralPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.PolygonLayerPages.GeneralPage;
	using VisibilityPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.VisibilityPage;
	using NavigationPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.NavigationPage;
	using AppearancePage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages.AppearancePage;
	using FontPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.FontPage;
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	[System.ComponentModel.Editor(typeof(SmartPanelComponentEditor), typeof(System.ComponentModel.ComponentEditor))]
	internal sealed class PolygonLayerDesigner : VectorLayerDesigner
	{
		/// <summary>
		/// Backing field for the SpatialData override. It is created on first read and then reused,
		/// so every caller gets the same instance.
		/// </summary>
		private VectorLayerDesigner.PolygonLayerSpatialDataDesigner _spatialData;

		public PolygonLayerDesigner(MapPolygonLayer model, Map parent) : base(model, parent)
		{
			CenterPointRules = new PointRulesDesigner(model.MapCenterPointRules);
			PolygonRules = new PolygonRulesDesigner(model.MapPolygonRules);
			AddProperty(this, c => c.CenterPointRules, Categories.Appearance);
			AddProperty(this, c => c.PolygonRules, Categories.Appearance);


			PolygonTemplate = new PolygonTemplateDesigner(model.MapPolygonTemplate);
			CenterPointTemplate = new MarkerTemplateDesigner(model.MapCenterPointTemplate);
			AddProperty(this, c => c.PolygonTemplate, Categories.Appearance);
			AddProperty(this, c => c.CenterPointTemplate, Categories.Appearance);

			AddProperty(this, c => c.SpatialData, Categories.Spatial);
			// This must follow the assignments above, because it receives CenterPointTemplate and
			// CenterPointRules and would get null if it ran earlier. It is registered as hidden,
			// so it is kept off the property grid.
			CenterPoint = new CenterPointDesigner(this, CenterPointTemplate, CenterPointRules);
			AddProperty(this, p => p.CenterPoint, new System.ComponentModel.BrowsableAttribute(false));
		}

		[System.ComponentModel.Browsable(false)]
		public new MapPolygonLayer Component => (MapPolygonLayer)base.Component;


		/// <summary>
		/// The cast cannot fail: the class is sealed, and its SpatialData override only ever
		/// returns a PolygonLayerSpatialDataDesigner.
		/// </summary>
		public VectorLayerDesigner.PolygonLayerSpatialDataDesigner PolygonSpatialData => (VectorLayerDesigner.PolygonLayerSpatialDataDesigner)SpatialData;
		public PointRulesDesigner CenterPointRules { get; private set; }
		public PolygonRulesDesigner PolygonRules { get; private set; }
		public CenterPointDesigner CenterPoint { get; private set; }

		public override VectorLayerDesigner.SpatialDataDesigner SpatialData => _spatialData ?? (_spatialData = new VectorLayerDesigner.PolygonLayerSpatialDataDesigner(this));

		public MarkerTemplateDesigner CenterPointTemplate { get; private set; }
		public PolygonTemplateDesigner PolygonTemplate { get; private set; }

		/// <summary>
		/// Builds a wizard with seven steps, in the order added here. All steps share one caption.
		/// General, Appearance and Data Output edit the layer-wide polygon template, Navigation
		/// edits its Action, and Font edits its Style. Color Rule edits the polygon rules' color
		/// rule, and Visibility receives this whole layer designer.
		/// </summary>
		public override IWizardNavigator CreateWizard()
		{
			var caption = Res.PolygonLayerPanelCaption;
			var smartPanel = new WizardGroup(null, null, Site);
			smartPanel.AddStep(new GeneralPage(Site).Attach(PolygonTemplate), caption, Res.StepGeneral, Res.General_16);
			smartPanel.AddStep(new ColorRulePage(Site).Attach(PolygonRules.ColorRule), caption, Res.StepColorRule, Res.ColorRule_16);
			smartPanel.AddStep(new VisibilityPage(Site, this), caption, Res.StepVisibility, Res.Visibility_16);
			smartPanel.AddStep(new NavigationPage(Site).Attach(PolygonTemplate.Action), caption, Res.StepNavigation, Res.Navigation_16);
			smartPanel.AddStep(new AppearancePage(Site).Attach(PolygonTemplate), caption, Res.StepAppearance, Res.Appearance_16);
			smartPanel.AddStep(new FontPage(Site).Attach(PolygonTemplate.Style), caption, Res.StepFont, Res.Font_16);
			// The flags are combined with a bitwise OR, so this page gets both the Auto option and
			// the element-label option.
			smartPanel.AddStep(new DataOutputPage(Site, DataOutputOptions.HasAuto | DataOutputOptions.HasElementLabel).Attach(PolygonTemplate), caption, Res.StepDataOutput, Res.DataOutput_16);
			return smartPanel;
		}


		/// <summary>
		/// Designer for one polygon of the layer. Per-polygon templates appear in the property grid
		/// only while the matching UseCustom flag evaluates to true.
		/// </summary>
		internal sealed class PolygonDesigner : SpatialElementDesigner, IItemDesigner<MapPolygon>
		{
			private readonly MapPolygonLayer _layer;

			public PolygonDesigner(PolygonLayerDesigner parent, MapPolygon model, MapFieldDefinitionCollection fieldDefinitions) : base(parent, model, fieldDefinitions)
			{
				// The parent layer's model is kept so that a custom template can be cloned from
				// the layer's template when it is first needed.
				_layer = parent.Component;
				Component = model;
				AddProperty(this, c => c.Name, new System.ComponentModel.BrowsableAttribute(false));

				var useCustomPolygonTemplateProperty = AddProperty(this, c => c.UseCustomPolygonTemplate, Categories.Appearance);
				var useCustomCenterPointTemplateProperty = AddProperty(this, c => c.UseCustomCenterPointTemplate, Categories.Appearance);

				// When the flag becomes true and the polygon has no template yet, the layer's
				// template is cloned. The polygon then starts from the layer's settings, and its
				// edits leave the shared layer template unchanged. A template that already exists
				// is kept, so turning the flag off and on again keeps earlier edits. Turning it
				// off only removes the property from the grid.
				RegisterDependencyProperty(useCustomPolygonTemplateProperty, () =>
				{
					if (EvaluateToBool(UseCustomPolygonTemplate))
					{
						if (Component.MapPolygonTemplate == null)
							Component.MapPolygonTemplate = (MapPolygonTemplate)_layer.MapPolygonTemplate.Clone();
						PolygonTemplate = new PolygonTemplateDesigner(Component.MapPolygonTemplate);
						AddProperty(this, c => c.PolygonTemplate, Categories.Appearance);
					}
					else
						RemoveProperty(nameof(PolygonTemplate));
				});
				// Same pattern as the polygon template, applied to the center-point marker
				// template.
				RegisterDependencyProperty(useCustomCenterPointTemplateProperty, () =>
				{
					if (EvaluateToBool(UseCustomCenterPointTemplate))
					{
						if (Component.MapCenterPointTemplate == null)
							Component.MapCenterPointTemplate = (MapMarkerTemplate)_layer.MapCenterPointTemplate.Clone();
						CenterPointTemplate = new MarkerTemplateDesigner(Component.MapCenterPointTemplate);
						AddProperty(this, c => c.CenterPointTemplate, Categories.Appearance);
					}
					else
						RemoveProperty(nameof(CenterPointTemplate));
				});
				// Called after both handlers are registered, so they can act on the flags already
				// stored in the model.
				InvalidateDependencyProperties();
			}

			/// <summary>
			/// Stays null until UseCustomPolygonTemplate has evaluated to true at least once.
			/// </summary>
			public PolygonTemplateDesigner PolygonTemplate { get; private set; }

			[Rdl.ExpressionBaseType(typeof(bool))]
			[System.ComponentModel.DefaultValue(typeof(Enterprise.Data.Expressions.ExpressionInfo), "False")]
			public Enterprise.Data.Expressions.ExpressionInfo UseCustomPolygonTemplate
			{
				get => Component.UseCustomPolygonTemplate;
				set => Component.UseCustomPolygonTemplate = value;
			}


			public MarkerTemplateDesigner CenterPointTemplate { get; private set; }

			[Rdl.ExpressionBaseType(typeof(bool))]
			[System.ComponentModel.DefaultValue(typeof(Enterprise.Data.Expressions.ExpressionInfo), "False")]
			public Enterprise.Data.Expressions.ExpressionInfo UseCustomCenterPointTemplate
			{
				get => Component.UseCustomCenterPointTemplate;
				set => Component.UseCustomCenterPointTemplate = value;
			}

			[System.ComponentModel.Browsable(false)]
			public new MapPolygon Component { get; private set; }

			[System.ComponentModel.Browsable(false)]
			public new string Name => "MapPolygon";
		}

		/// <summary>
		/// The private constructor makes New the only way to build one. New sets both fields before
		/// Initialize is called with the layer's MapPolygons.
		/// </summary>
		internal sealed class PolygonsCollection : DesignCollection<MapPolygon, PolygonDesigner>
		{
			private PolygonLayerDesigner _layer;
			private MapFieldDefinitionCollection _fieldDefinitions;

			private PolygonsCollection() { }

			public static PolygonsCollection New(PolygonLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
			{
				var result = new PolygonsCollection() { _layer = layer, _fieldDefinitions = fieldDefinitions };
				result.Initialize(layer.Component.MapPolygons);
				return result;
			}


			/// <summary>
			/// The requested item type is ignored; this method always creates a plain MapPolygon.
			/// </summary>
			protected override MapPolygon CreateItem(Type itemType)
			{
				return new MapPolygon();
			}

			public override PolygonDesigner CreateDesigner(MapPolygon model)
			{
				return new PolygonDesigner(_layer, model, _fieldDefinitions);
			}
		}
	}
}
