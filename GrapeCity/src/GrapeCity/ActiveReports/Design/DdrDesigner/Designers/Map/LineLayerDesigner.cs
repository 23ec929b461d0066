/*
 * Exposes a map line layer, its individual lines, its color and size rules and its line template
 * to the report designer as editable properties and guided pages. LineLayerDesigner builds a rules
 * designer and a template designer from the layer and creates its spatial-data designer lazily.
 * Most of its pages bind to the layer's line template, which sets how lines are drawn by default.
 * Each line in the layer gets a LineDesigner. That designer can switch the line to its own copy of
 * the template, and it adds or removes the matching property when the switch changes.
 * LinesCollection builds those line designers from the layer's lines and the shared field
 * definitions.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using SmartPanelCommonPages = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages;
using SmartPanelLayerPages = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerPages;
using SmartPanelMapLineLayerPages = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapLineLayerPages;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	[Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
	internal sealed class LineLayerDesigner : VectorLayerDesigner
	{
		/// <summary>
		/// Backing field for SpatialData; it stays null until the property is first read.
		/// </summary>
		SpatialDataDesigner _spatialData;

		public LineLayerDesigner(MapLineLayer layer, Map map) : base(layer, map)
		{
			// Wraps the layer's existing rules and template objects directly, so edits made
			// through these designers go straight to the layer.
			LineRules = new LineRulesDesigner(layer.MapLineRules);
			AddProperty(this, x => x.LineRules, Categories.Appearance);
			LineTemplate = new LineTemplateDesigner(layer.MapLineTemplate);
			AddProperty(this, t => t.LineTemplate, Categories.Appearance);
			AddProperty(this, x => x.SpatialData, Categories.Spatial);
		}

		[Browsable(false)]
		public new MapLineLayer Component => (MapLineLayer)base.Component;
		public LineRulesDesigner LineRules { get; private set; }
		/// <summary>
		/// This cast holds because SpatialData only ever creates a LineLayerSpatialDataDesigner.
		/// </summary>
		public LineLayerSpatialDataDesigner LineSpatialData => (LineLayerSpatialDataDesigner)SpatialData;
		public LineTemplateDesigner LineTemplate { get; private set; }
		/// <summary>
		/// Created on first access and then reused, so every caller gets the same instance.
		/// </summary>
		public override SpatialDataDesigner SpatialData => _spatialData ?? (_spatialData = new LineLayerSpatialDataDesigner(this));

		/// <summary>
		/// Pages are created first and added afterwards. The panel order comes from the AddStep
		/// calls (general, color rule, size rule, visibility, navigation, appearance, font, data
		/// output), not from the order in which the pages were created.
		/// </summary>
		public override IWizardNavigator CreateWizard()
		{
			string generalCategory = MapSmartPanel.LineLayerPanelCaption;
			var wizard = new WizardGroup(null, null, Site);
			var generalStep = new SmartPanelMapLineLayerPages.GeneralPage(Site).Attach(LineTemplate, true);
			var appearanceStep = new SmartPanelMapLineLayerPages.AppearancePage(Site).Attach(LineTemplate, true);
			var fontStep = new SmartPanelCommonPages.FontPage(Site).Attach(LineTemplate.Style, true);
			var visibility = new SmartPanelLayerPages.VisibilityPage(Site, this);
			var navigationStep = new SmartPanelCommonPages.NavigationPage(Site).Attach(LineTemplate.Action, true);
			var dataOutputStep = new SmartPanelCommonPages.DataOutputPage(Site,
				SmartPanelCommonPages.DataOutputOptions.HasAuto |
				SmartPanelCommonPages.DataOutputOptions.HasElementLabel).Attach(LineTemplate, true);

			wizard.AddStep(generalStep, generalCategory, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			wizard.AddStep(new SmartPanelLayerPages.ColorRulePage(Site).Attach(LineRules.ColorRule, true), generalCategory, MapSmartPanel.StepColorRule, MapSmartPanel.ColorRule_16);
			// The size rule page gets line-specific labels, because for lines the size rule
			// controls width. It binds to the layer designer rather than to LineRules.SizeRule.
			wizard.AddStep(new SmartPanelLayerPages.SizeRulePage(Site, MapSmartPanel.LineLayerSizeRuleUseDefaultLabel, MapSmartPanel.LineLayerSizeRuleUseCustomLabel, MapSmartPanel.LineLayerSizeRuleMinimumWidthLabel, MapSmartPanel.LineLayerSizeRuleMaximumWidthLabel).Attach(this, true), generalCategory, MapSmartPanel.StepSizeRule, MapSmartPanel.SizeRule_16);
			wizard.AddStep(visibility, generalCategory, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			wizard.AddStep(navigationStep, generalCategory, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
			wizard.AddStep(appearanceStep, generalCategory, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			wizard.AddStep(fontStep, generalCategory, MapSmartPanel.StepFont, MapSmartPanel.Font_16);
			wizard.AddStep(dataOutputStep, generalCategory, MapSmartPanel.StepDataOutput, MapSmartPanel.DataOutput_16);

			return wizard;
		}

		/// <summary>
		/// Designer for one line. It can give the line its own template in place of the layer's
		/// shared one.
		/// </summary>
		internal sealed class LineDesigner : SpatialElementDesigner, IItemDesigner<MapLine>
		{
			readonly MapLineLayer _layer;
			private readonly MapFieldDefinition _invalidatedField;

			public LineDesigner(LineLayerDesigner layer, MapLine line, MapFieldDefinitionCollection fieldDefinitions) : base(layer, line, fieldDefinitions)
			{
				_layer = layer.Component;
				Component = line;
				AddProperty(this, x => x.Name).SetVisibility(false);
				var property = AddProperty(this, x => x.UseCustomLineTemplate, Categories.Appearance);
				// When UseCustomLineTemplate evaluates to true, the line gets a LineTemplate
				// property. If the line has no template yet, it starts from a clone of the layer's
				// template, so the shared template is never edited through a single line.
				RegisterDependencyProperty(property, () =>
				{
					if (EvaluateToBool(UseCustomLineTemplate))
					{
						if (Component.MapLineTemplate == null)
							Component.MapLineTemplate = (MapLineTemplate)_layer.MapLineTemplate.Clone();

						LineTemplate = new LineTemplateDesigner(Component.MapLineTemplate);
						AddProperty(this, x => x.LineTemplate, Categories.Appearance);
					}
					else
					{
						// Only the property is removed. A template cloned earlier stays on
						// Component.MapLineTemplate, so switching back to true reuses it without
						// cloning again.
						RemoveProperty(nameof(LineTemplate));
					}
				});

				// Called after the callback is registered, so re-evaluating dependencies here can
				// apply it to the line's current UseCustomLineTemplate value.
				InvalidateDependencyProperties();
			}

			public LineTemplateDesigner LineTemplate { get; private set; }
			[ExpressionBaseType(typeof(bool))]
			[DefaultValue(typeof(ExpressionInfo), "False")]
			public ExpressionInfo UseCustomLineTemplate
			{
				get => Component.UseCustomLineTemplate;
				set => Component.UseCustomLineTemplate = value;
			}

			[Browsable(false)]
			public MapLine Component { get; private set; }

			/// <summary>
			/// A fixed, hidden name: every line designer reports the same value.
			/// </summary>
			[Browsable(false)]
			public string Name => "MapLine";
		}

		internal sealed class LinesCollection : DesignCollection<MapLine, LineDesigner>
		{
			LineLayerDesigner _layer;
			MapFieldDefinitionCollection _fieldDefinitions;

			private LinesCollection()
			{

			}

			/// <summary>
			/// The layer and field definitions are set in the object initializer before Initialize
			/// runs, so CreateDesigner already has them whenever it is called.
			/// </summary>
			public static LinesCollection New(LineLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
			{
				var result = new LinesCollection
				{
					_layer = layer,
					_fieldDefinitions = fieldDefinitions
				};

				result.Initialize(layer.Component.MapLines);

				return result;
			}

			/// <summary>
			/// Returns a blank line whatever type is requested; unlike legends, new lines get no
			/// generated name.
			/// </summary>
			protected override MapLine CreateItem(Type type)
			{
				return new MapLine();
			}

			public override LineDesigner CreateDesigner(MapLine item)
			{
				return new LineDesigner(_layer, item, _fieldDefinitions);
			}
		}
	}

	internal sealed class LineRulesDesigner : ItemDesignerBase
	{
		public LineRulesDesigner(MapLineRules lineRules)
		{
			// Each callback writes the chosen rule back onto lineRules with a cast to the base
			// rule type, so a rule replaced in the designer also replaces the one stored on the
			// model.
			ColorRule = new ColorRuleDesignerSwitcher(lineRules.MapColorRule, mcr => lineRules.MapColorRule = (MapColorRule)mcr);
			SizeRule = new SizeRuleDesigner(lineRules.MapSizeRule, msr => lineRules.MapSizeRule = (MapSizeRule)msr);
			AddProperties(this, x => x.ColorRule, x => x.SizeRule);
		}

		public ColorRuleDesignerSwitcher ColorRule { get; private set; }
		public SizeRuleDesigner SizeRule { get; private set; }
	}

	internal sealed class LineTemplateDesigner : SpatialElementTemplateDesigner
	{
		public LineTemplateDesigner(MapLineTemplate lineTemplate) : base(lineTemplate)
		{
			LabelPlacementProperty = AddProperty(lineTemplate, t => t.LabelPlacement, Categories.Appearance);
			WidthProperty = AddProperty(lineTemplate, t => t.Width, Categories.Appearance);
			// Registered on this designer, not on the template, because LineStyle is kept in the
			// style's default border style. It is typed as BorderDrawingStyle2008 and defaults to
			// Solid.
			LineStyleProperty = AddProperty(this, t => t.LineStyle, Categories.Appearance,
				new ExpressionBaseTypeAttribute(typeof(BorderDrawingStyle2008)),
				new DefaultValueAttribute(typeof(ExpressionInfo), nameof(BorderDrawingStyle2008.Solid)));

			Style.SetBordersNotExpandableTypeConverters();
			Style.SetRdl2008();
			RegisterStyles(this, Style, Styles.Color, Styles.BackgroundColor, Styles.BackgroundGradientEndColor, Styles.BackgroundGradientType, Styles.BorderColor, Styles.BorderWidth, Styles.Font, Styles.ShadowOffset, Styles.TextDecoration);
		}

		public PropertyDescriptor LabelPlacementProperty { get; private set; }
		public PropertyDescriptor WidthProperty { get; private set; }
		public PropertyDescriptor LineStyleProperty { get; private set; }

		/// <summary>
		/// Reads and writes RomStyle.BorderStyle.Default, so setting the line style changes the
		/// template's default border style.
		/// </summary>
		public ExpressionInfo LineStyle
		{
			get => RomStyle.BorderStyle.Default;
			set => RomStyle.BorderStyle.Default = value;
		}
	}
}
