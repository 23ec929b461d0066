/*
 * Provides the design-time wrapper for a map polygon layer. The constructor builds sub-designers
 * for the layer's polygon and center-point templates and rule sets, and shows them as grid
 * properties under Appearance and Spatial. CreateWizard turns those same sub-designers into
 * smart-panel pages. For each polygon, PolygonDesigner lets that polygon switch to its own
 * templates, which start as clones of the layer's templates. PolygonsCollection builds one
 * PolygonDesigner for each entry in the layer's MapPolygons.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Designers;
using GrapeCity.ActiveReports.Design.Tools.RdlExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	internal sealed class PolygonLayerDesigner : VectorLayerDesigner
	{
		public PolygonLayerDesigner(MapPolygonLayer layer, PageReportModel.Map mapDesigner) : base(layer, mapDesigner)
		{
			
			CenterPointRules = new PointRulesDesigner(layer.MapCenterPointRules);
			PolygonRules = new PolygonRulesDesigner(layer.MapPolygonRules);

			AddProperty(x => x.CenterPointRules).AddCategory(Categories.Appearance);
			AddProperty(x => x.PolygonRules).AddCategory(Categories.Appearance);

			PolygonTemplate = new PolygonTemplateDesigner(layer.MapPolygonTemplate);
			CenterPointTemplate = new MarkerTemplateDesigner(layer.MapCenterPointTemplate);

			// Template and Spatial Data are displayed in its categories but remained in the LayerDesigner
			AddProperty(x => x.PolygonTemplate).AddCategory(Categories.Appearance);
			AddProperty(x => x.CenterPointTemplate).AddCategory(Categories.Appearance);
			AddProperty(x => x.SpatialData).AddCategory(Categories.Spatial);
			
			// CenterPointDesigner receives the center-point template and rules designers, so both
			// must already exist at this point.
			CenterPoint = new CenterPointDesigner(this, CenterPointTemplate, CenterPointRules);

			// Registered so it can be reached by property, but kept out of the property grid.
			AddProperty(x => x.CenterPoint).Browsable(false);
		}

		[Browsable(false)] 
		public new MapPolygonLayer Component => ((MapPolygonLayer)base.Component);

		/// <summary>
		/// The cast holds because the SpatialData override below creates a
		/// PolygonLayerSpatialDataDesigner.
		/// </summary>
		public PolygonLayerSpatialDataDesigner PolygonSpatialData => (PolygonLayerSpatialDataDesigner)SpatialData;

		/// <summary>
		/// Created on the first read and cached in _spatialData, so every later read returns the
		/// same instance.
		/// </summary>
		public override SpatialDataDesigner SpatialData
			=> _spatialData ?? (_spatialData = new PolygonLayerSpatialDataDesigner(this));

		/// <summary>
		/// Each step attaches a page to one of the layer's sub-designers, and the order of AddStep
		/// calls is the order of the pages. Every page shares the polygon layer caption as its
		/// title.
		/// </summary>
		public override IWizardNavigator CreateWizard()
		{
			string title = MapSmartPanel.PolygonLayerPanelCaption;
			WizardGroup group = new WizardGroup(null, null, Site);

			// Template Pages
			group.AddStep(new SmartPanel.PolygonLayerPages.GeneralPage(Site).Attach(PolygonTemplate, true), title, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			group.AddStep(new ColorRulePage(Site).Attach(PolygonRules.ColorRule, true), title, MapSmartPanel.StepColorRule, MapSmartPanel.ColorRule_16);
			// Unlike the other pages, the visibility page is given the layer designer itself.
			group.AddStep(new VisibilityPage(Site, this), title, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			group.AddStep(new NavigationPage(Site).Attach(PolygonTemplate.Action, true), title, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			group.AddStep(new AppearancePage(Site).Attach(PolygonTemplate, true), title, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			group.AddStep(new FontPage(Site).Attach(PolygonTemplate.Style, true), title, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			group.AddStep(new DataOutputPage(Site, DataOutputOptions.HasAuto | DataOutputOptions.HasElementLabel).Attach(PolygonTemplate, true),
				title, MapSmartPanel.StepDataOutput, MapSmartPanel.DataOutput_16);
			return group;
		}

		internal sealed class PolygonDesigner : SpatialElementDesigner, IItemDesigner<MapPolygon>
		{
			public PolygonDesigner(PolygonLayerDesigner owner, MapPolygon polygon, MapFieldDefinitionCollection fieldDefinitions) 
				: base(owner, polygon, fieldDefinitions)
			{
				_layer = owner.Component;
				Component = polygon;

				AddProperty(x => x.Name).Browsable(false);

				var customizeTemplateProperty = AddProperty(x => x.UseCustomPolygonTemplate).AddCategory(Categories.Appearance);
				var customizeCenterPointTemplateProperty = AddProperty(x => x.UseCustomCenterPointTemplate).AddCategory(Categories.Appearance);

				// When the flag is true, the polygon gets its own template designer and a grid
				// property for it. When the flag is false, only the grid property is removed; the
				// polygon's template object stays in place.
				RegisterDependencyProperty(customizeTemplateProperty, () =>
				{
					if (EvaluateToBool(UseCustomPolygonTemplate))
					{
						// The clone is made only when the polygon has no template yet, so custom
						// settings survive if the flag is turned off and then on again.
						Component.MapPolygonTemplate ??= (MapPolygonTemplate)((MapPolygonLayer)_layer).MapPolygonTemplate.Clone();
						PolygonTemplate = new PolygonTemplateDesigner(Component.MapPolygonTemplate);
						AddProperty(x => x.PolygonTemplate).AddCategory(Categories.Appearance);
					}
					else
					{
						RemoveProperty("PolygonTemplate");
					}
				});

				RegisterDependencyProperty(customizeCenterPointTemplateProperty, () =>
				{
					if (EvaluateToBool(UseCustomCenterPointTemplate))
					{
						// The same rule applies here: the layer's center-point template is cloned
						// only if the polygon has none.
						Component.MapCenterPointTemplate ??=
							(MapMarkerTemplate)((MapPolygonLayer)_layer).MapCenterPointTemplate.Clone();
						CenterPointTemplate = new MarkerTemplateDesigner(Component.MapCenterPointTemplate);
						AddProperty(x => x.CenterPointTemplate).AddCategory(Categories.Appearance);
					}
					else
					{
						RemoveProperty("CenterPointTemplate");
					}
				});

				// This runs after both registrations, so both template properties are brought in
				// line with the flags the polygon already has.
				InvalidateDependencyProperties();
			}

			/// <summary>
			/// Stored as an expression with a bool base type and read through EvaluateToBool; by
			/// default it evaluates to False.
			/// </summary>
			[ExpressionBaseType(typeof(bool))]
			[DefaultValue(typeof(ExpressionInfo), "False")]
			public ExpressionInfo UseCustomPolygonTemplate
			{
				get => Component.UseCustomPolygonTemplate;
				set => Component.UseCustomPolygonTemplate = value;
			}

			[ExpressionBaseType(typeof(bool))]
			[DefaultValue(typeof(ExpressionInfo), "False")]
			public ExpressionInfo UseCustomCenterPointTemplate
			{
				get => Component.UseCustomCenterPointTemplate;
				set => Component.UseCustomCenterPointTemplate = value;
			}

			[Browsable(false)] 
			public new string Name => "MapPolygon";
		}

		internal sealed class PolygonsCollection : DesignCollection<MapPolygon, PolygonDesigner>
		{
			/// <summary>
			/// The constructor is private, so instances are created only through New. New sets the
			/// layer and the field definitions, which CreateDesigner depends on.
			/// </summary>
			PolygonsCollection() {}

			public static PolygonsCollection New(PolygonLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
			{
				PolygonsCollection collection = new PolygonsCollection { _layer = layer, _fieldDefinitions = fieldDefinitions };
				// The fields are set in the object initializer before Initialize runs over the
				// layer's polygons.
				collection.Initialize(layer.Component.MapPolygons);
				return collection;
			}
			
			/// <summary>
			/// The requested type is ignored, and a plain MapPolygon is always created.
			/// </summary>
			protected override MapPolygon CreateItem(Type type) => 
				new MapPolygon();
			
			public override PolygonDesigner CreateDesigner(MapPolygon item) 
				=> new PolygonDesigner(_layer, item, _fieldDefinitions);
		}
	}
}
