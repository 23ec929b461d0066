/*
 * Provides the design-time pieces for map report items. A content glyph draws the map through the
 * designer onto the design surface, optionally recoloured. A template selector glyph lays out,
 * paints and hit-tests the available map templates. A point layer designer exposes point rules,
 * the point template and spatial data, and builds a smart-panel wizard. Individual points are
 * edited through PointDesigner, whose X and Y setters rewrite VectorData as POINT text.
 * PointsCollection creates new points at the origin and wraps each one in a PointDesigner that
 * shares the layer and its field definitions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using DrawingPoint = System.Drawing.Point;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SurfaceElements;
using System.Linq;
using ExpressionBaseTypeAttribute = GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GeoPoint = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint;
using WellKnown = GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed partial class MapUi
	{
		#region Glyphs and UI

		private partial class MapContentGlyph : ControlBodyGlyph, IImageGlyph
		{
			/// <summary>
			/// The behavior is taken from the owning MapUi instead of being created here. The
			/// template selector glyph does the same, so both glyphs route input to the same
			/// behavior object.
			/// </summary>
			public MapContentGlyph(MapUi mapUi)
				:base(mapUi._designer.BehaviorService, mapUi._designer, null)
			{
				_mapUi = mapUi;
				_behavior = mapUi._behavior;
			}

			public override Behavior.Behavior Behavior
			{
				get
				{
					return _behavior;
				}
			}

			public override void Paint(PaintEventArgs e)
			{
				Paint(e, null);
			}

			/// <summary>
			/// With a selection-only request the map content is skipped. Otherwise the map is
			/// rendered inside a saved graphics state, and selection and borders are drawn
			/// afterwards, on top of it.
			/// </summary>
			public void Paint(PaintEventArgs e, ColorMatrix colorMatrix)
			{
				if (PaintSelectionOnly(e))
				{
					RenderSelectionAndBorders(e, colorMatrix);
					return;
				}

				// The state is restored in finally so that changes Render makes to the Graphics
				// are undone before the selection pass, even when Render throws.
				GraphicsState state = e.Graphics.Save();

				try
				{
					Graphics g = e.Graphics;
					Rectangle r = Bounds;
					float layoutScale = _mapUi._designer.ConversionService.ScalingFactor;
					ImageAttributes attributes = new ImageAttributes();
					// With a null matrix the attributes stay at their defaults and image colours
					// pass through unchanged. A supplied matrix is applied only to the Bitmap
					// adjust type.
					if (colorMatrix != null)
						attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

					_mapUi._designer.Render(g, r, layoutScale, BackgroundBrush, attributes);
				}
				finally
				{
					e.Graphics.Restore(state);
				}

				RenderSelectionAndBorders(e, colorMatrix);
			}
		}

		#region Template selector

		/// <summary>
		/// A template entry carries its MapTemplateType in the base element's Tag, which the
		/// constructor fills from templateType.
		/// </summary>
		internal sealed class MapTemplateInfo : ImageLabelElement
		{
			public MapTemplateInfo(string name, Image image, MapTemplateType templateType)
				: base(name, image, templateType)
			{
			}

			public MapTemplateType TemplateType
			{
				// Tag holds the templateType given to the constructor, so casting it back recovers
				// that value.
				get { return (MapTemplateType)Tag; }
			}
		}

		internal sealed partial class MapTemplateSelectorGlyph : ControlBodyGlyph
		{
			public override Behavior.Behavior Behavior
			{
				get
				{
					return _behavior;
				}
			}

			public MapTemplateSelectorGlyph(MapUi mapUi)
				: base(mapUi._designer.BehaviorService, mapUi._designer, null)
			{
				_mapTemplateSelector = new MapTemplateSelector(mapUi);
				_behavior = mapUi._behavior;
			}

			internal override bool CanBeTransparent
			{
				get
				{
					return false;
				}
			}

			public override void Paint(PaintEventArgs pe)
			{
				base.Paint(pe);

				if (PaintSelectionOnly(pe))
					return;

				// Layout is recomputed only when the bounds differ from the last laid-out bounds.
				// Repaints at the same size and position reuse the existing layout.
				if (_lastBoundsLayout != (RectangleF)Bounds)
				{
					_mapTemplateSelector.Layout((RectangleF)Bounds);
					_lastBoundsLayout = (RectangleF)Bounds;
				}

				// An empty or negative-sized area is not passed to the selector, although the
				// layout above has already been updated.
				if (Bounds.Width > 0 && Bounds.Height > 0)
				{
					_mapTemplateSelector.Paint(new PaintEventArgs(pe.Graphics, Bounds));
				}
			}

			/// <summary>
			/// Returns null when the point lies outside the glyph or hits no entry. The cast relies
			/// on the selector's elements being MapTemplateInfo instances.
			/// </summary>
			internal MapTemplateInfo GetMapTemplateAtPoint(Point point)
			{
				if (Bounds.Contains(point))
				{
					MapTemplateInfo info = (MapTemplateInfo)_mapTemplateSelector.HitTest(point);
					if (info != null)
						return info;
				}
				return null;
			}

			public override Cursor GetHitTest(Point point)
			{
				// A hand cursor signals that the point is over a clickable template entry.
				// Elsewhere the base cursor applies.
				if (GetMapTemplateAtPoint(point) != null)
					return Cursors.Hand;

				return base.GetHitTest(point);
			}
		}
		#endregion

		#endregion

	}

	[Editor(typeof(SmartPanelComponentEditor), typeof(System.ComponentModel.ComponentEditor))]
	internal sealed partial class PointLayerDesigner : VectorLayerDesigner
	{
		/// <summary>
		/// PointRules and PointTemplate wrap the component's own rule and template objects.
		/// SpatialData is exposed through the lazily created override below.
		/// </summary>
		public PointLayerDesigner(PageReportModel.MapPointLayer component, PageReportModel.Map parent)
			: base(component, parent)
		{
			PointRules = new PointRulesDesigner(component.MapPointRules);
			AddProperty(x => x.PointRules, Categories.Appearance);
			PointTemplate = new MarkerTemplateDesigner(component.MapPointTemplate);
			AddProperty(t => t.PointTemplate, Categories.Appearance);
			AddProperty(x => x.SpatialData, Categories.Spatial);

		}

		[Browsable(false)]
		public new PageReportModel.MapPointLayer Component
		{
			get { return (PageReportModel.MapPointLayer)base.Component; }
		}

		public PointLayerSpatialDataDesigner PointSpatialData
		{
			// This cast holds because the SpatialData override creates a
			// PointLayerSpatialDataDesigner.
			get { return (PointLayerSpatialDataDesigner)SpatialData; }
		}

		public override SpatialDataDesigner SpatialData
		{
			get
			{
				// The spatial data designer is created on first access and cached in _spatialData.
				// Later calls return the same instance.
				return _spatialData ?? (_spatialData = new PointLayerSpatialDataDesigner(this));
			}
		}

		/// <summary>
		/// Builds the wizard steps in a fixed order under one group title. Most pages are bound to
		/// PointTemplate or its parts, the colour rule page to PointRules, and the size rule and
		/// visibility pages to this layer designer.
		/// </summary>
		public override DesignerActionUI.IWizardNavigator CreateWizard()
		{
			string group = Resources.MapSmartPanel.MapPointLayerPagesTitle;

			var wizard = new DesignerActionUI.WizardGroup(null, null, Site);

			var generalPage = new SmartPanel.PointLayerPages.GeneralPage(Site).Attach(PointTemplate, true);
			wizard.AddStep(generalPage, group, Resources.MapSmartPanel.StepGeneral, Resources.MapSmartPanel.General_16);

			var markerRulePage = new SmartPanel.LayerPages.MarkerRulePage(Site, PointTemplate.Marker, PointRules.MarkerRule);
			wizard.AddStep(markerRulePage, group, Resources.MapSmartPanel.StepMarkerRule, Resources.MapSmartPanel.MarkerRule_16);

			var sizeRulePage = new SmartPanel.LayerPages.SizeRulePage(Site,
				Resources.MapSmartPanel.PointLayerSizeRuleUseDefaultLabel,
				Resources.MapSmartPanel.PointLayerSizeRuleUseCustomLabel,
				Resources.MapSmartPanel.PointLayerSizeRuleStartSizeLabel,
				Resources.MapSmartPanel.PointLayerSizeRuleEndSizeLabel).Attach(this, true);
			wizard.AddStep(sizeRulePage, group, Resources.MapSmartPanel.StepSizeRule, Resources.MapSmartPanel.SizeRule_16);

			var colorRulePage = new SmartPanel.LayerPages.ColorRulePage(Site).Attach(PointRules.ColorRule, true);
			wizard.AddStep(colorRulePage, group, Resources.MapSmartPanel.StepColorRule, Resources.MapSmartPanel.ColorRule_16);

			var visibilityPage = new SmartPanel.LayerPages.VisibilityPage(Site, this);
			wizard.AddStep(visibilityPage, group, Resources.MapSmartPanel.StepVisibility, Resources.MapSmartPanel.Visibility_16);

			var navigationPage = new SmartPanel.CommonPages.NavigationPage(Site).Attach(PointTemplate.Action, true);
			wizard.AddStep(navigationPage, group, Resources.MapSmartPanel.StepNavigation, Resources.MapSmartPanel.Navigation_16);

			var appearencePage = new SmartPanel.LayerPages.AppearancePage(Site).Attach(PointTemplate, true);
			wizard.AddStep(appearencePage, group, Resources.MapSmartPanel.StepAppearance, Resources.MapSmartPanel.Appearance_16);

			var fontPage = new SmartPanel.CommonPages.FontPage(Site).Attach(PointTemplate.Style, true);
			wizard.AddStep(fontPage, group, Resources.MapSmartPanel.StepFont, Resources.MapSmartPanel.Font_16);

			// The data output page is given both the HasAuto and HasElementLabel flags.
			const SmartPanel.CommonPages.DataOutputOptions dataOutputOptions = SmartPanel.CommonPages.DataOutputOptions.HasAuto | SmartPanel.CommonPages.DataOutputOptions.HasElementLabel;
			var dataOutputPage = new SmartPanel.CommonPages.DataOutputPage(Site, dataOutputOptions).Attach(PointTemplate, true);
			wizard.AddStep(dataOutputPage, group, Resources.MapSmartPanel.StepDataOutput, Resources.MapSmartPanel.General_16);

			return wizard;
		}

		internal sealed partial class PointDesigner : SpatialElementDesigner, IItemDesigner<PageReportModel.MapPoint>
		{
			public PointDesigner(PointLayerDesigner layer, PageReportModel.MapPoint component, MapFieldDefinitionCollection fieldDefinitions)
				: base(layer, component, fieldDefinitions)
			{
				_layer = layer.Component;
				Component = component;

				AddProperty(x => x.Name, new BrowsableAttribute(false));
				AddProperty(x => x.X, Categories.Data);
				AddProperty(x => x.Y, Categories.Data);

				// A change to UseCustomPointTemplate triggers PointTemplate_DesignerRebuild, which
				// adds or removes the PointTemplate property.
				ShadowProperty property = AddProperty(x => x.UseCustomPointTemplate, Categories.Appearance);
				RegisterDependencyProperty(property, PointTemplate_DesignerRebuild);
				InvalidateDependencyProperties();
			}

			[ExpressionBaseType(typeof(bool))]
			[DefaultValue(typeof(ExpressionInfo), "False")]
			public ExpressionInfo UseCustomPointTemplate
			{
				get { return Component.UseCustomPointTemplate; }
				set { Component.UseCustomPointTemplate = value; }
			}

			[DefaultValue(0d)]
			[RefreshProperties(RefreshProperties.All)]
			public double X
			{
				get
				{
					// The cast to object forces a reference null check, bypassing any overloaded
					// operator on GeoPoint. The getter yields 0 when the shape is not a point.
					var point = Shape as GeoPoint;
					return (((object)point != null) ? point.X : 0);
				}
				// The invariant culture keeps a dot as the decimal separator. For example, X =
				// 12.5 with Y = 3 produces "POINT(12.5 3)". RefreshProperties.All makes the grid
				// reread both coordinates.
				set { VectorData = string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})", value, Y); }
			}

			[DefaultValue(0d)]
			[RefreshProperties(RefreshProperties.All)]
			public double Y
			{
				get
				{
					var point = Shape as GeoPoint;
					return (((object)point != null) ? point.Y : 0);
				}
				// This mirrors the X setter: the current X is kept and only Y is replaced in the
				// rebuilt POINT text.
				set { VectorData = string.Format(System.Globalization.CultureInfo.InvariantCulture, "POINT({0} {1})", X, value); }
			}

			[Browsable(false)]
			public string Name
			{
				// Name is a constant and hidden from the property grid.
				get { return "MapPoint"; }
			}

			/// <summary>
			/// When the flag evaluates to true and the point has no template yet, the point
			/// receives a clone of the layer's template, so edits stay local to this point. When
			/// the flag is false, only the property is removed and any existing template stays on
			/// the component.
			/// </summary>
			private void PointTemplate_DesignerRebuild()
			{
				if (EvaluateToBool(UseCustomPointTemplate))
				{
					if (Component.MapPointTemplate == null)
						Component.MapPointTemplate = (PageReportModel.MapMarkerTemplate)((PageReportModel.MapSpatialElementTemplate)_layer.MapPointTemplate).Clone();

					PointTemplate = new MarkerTemplateDesigner(Component.MapPointTemplate);
					AddProperty(x => x.PointTemplate, Categories.Appearance);
				}
				else
				{
					RemoveProperty("PointTemplate");
				}
			}
		}

		internal sealed partial class PointsCollection : DesignCollection<PageReportModel.MapPoint, PointDesigner>
		{
			static PointsCollection()
			{
				// The static constructor computes Point00 once. It parses "POINT(0 0)" into
				// well-known binary and encodes it as base64 using the designer's byte order.
				Point00 = WellKnown.WkCoder.ToBase64String(WellKnown.WkCoder.FromString("POINT(0 0)"), SpatialElementDesigner.ByteOrder);
			}

			private PointsCollection()
			{ }

			/// <summary>
			/// The constructor is private, so this factory is the only way to create the
			/// collection. The layer and field definitions are assigned before Initialize runs.
			/// </summary>
			public static PointsCollection New(PointLayerDesigner layer, MapFieldDefinitionCollection fieldDefinitions)
			{
				var collection = new PointsCollection
					{ _layer = layer, _fieldDefinitions = fieldDefinitions };
				collection.Initialize(layer.Component.MapPoints);

				return collection;
			}

			/// <summary>
			/// The type argument is ignored. Every new point starts at the origin, encoded as
			/// Point00.
			/// </summary>
			protected override PageReportModel.MapPoint CreateItem(Type type)
			{
				var newPoint = new PageReportModel.MapPoint();
				newPoint.VectorData = Point00;
				return newPoint;
			}
			public override PointDesigner CreateDesigner(PageReportModel.MapPoint component)
			{
				// Each point designer receives the same layer and field definition collection that
				// was given to New.
				return new PointDesigner(_layer, component, _fieldDefinitions);
			}
		}
	}
}
