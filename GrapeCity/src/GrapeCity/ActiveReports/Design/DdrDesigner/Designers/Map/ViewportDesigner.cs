/*
 * Exposes a map viewport model to the designer's property grid and smart-panel wizard, wrapping it
 * with property descriptors grouped into Layout, Elements and View categories. Nested designers
 * cover the meridian and parallel grid lines, the limits and the location, and the viewport
 * designer owns them. Changing the coordinate system rewrites the projection and the grid-line
 * label formats. Toggling Docked moves the location between the model and a cached copy, then
 * refreshes the location designer so its read-only state follows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using Action = System.Action;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.ViewportPages;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using GeneralPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.ViewportPages.GeneralPage;
	internal sealed class ViewportDesigner : SubItemDesigner, IWizardProvider
	{
		/// <summary>
		/// Shared by the center, limits and grid-line interval descriptors so those double-valued
		/// expressions all use the same converter.
		/// </summary>
		public static readonly TypeConverterAttribute DoubleConverter = new TypeConverterAttribute(typeof(DoubleWithAutoExpressionInfoConverter));
		public readonly PropertyDescriptor CoordinateSystem;
		public readonly ShadowProperty ProjectionProperty;
		public readonly PropertyDescriptor MinZoomProperty;
		public readonly PropertyDescriptor MaxZoomProperty;
		public readonly PropertyDescriptor ResolutionProperty;
		public readonly PropertyDescriptor CenterXProperty;
		public readonly PropertyDescriptor CenterYProperty;
		public readonly PropertyDescriptor ShowGridLinesBelowProperty;
		/// <summary>
		/// Kept in addition to the base model so the coordinate-system and Docked accessors can
		/// read and write the model directly.
		/// </summary>
		private readonly MapViewport _viewport;
		/// <summary>
		/// Remembers the last non-null location so that docking and then undocking restores it; it
		/// starts as a fresh MapLocation when the model has none.
		/// </summary>
		private MapLocation _viewportLocation;
		private readonly Action _dockedChanged;

		public GridLinesDesigner Meridians { get; private set; }
		public GridLinesDesigner Parallels { get; private set; }
		public LimitsDesigner Limits { get; private set; }
		public ViewportViewDesigner View { get; private set; }
		public ItemDesignerBase Location { get; private set; }

		[ExpressionBaseType(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapCoordinateSystem))]
		[DefaultValue(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapCoordinateSystem.Planar)]
		public ExpressionInfo MapCoordinateSystem
		{
			get { return _viewport.MapCoordinateSystem; }
			set
			{
				_viewport.MapCoordinateSystem = value;
				// The flag is true only for a constant Planar value; an expression or any other
				// constant leaves it false.
				bool isGeo = value.IsConstant && value.ToString() == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapCoordinateSystem.Planar.ToString();
				if (isGeo)
				{
					// The current projection is stashed before being overwritten with
					// Equirectangular, so a later switch away from Planar can restore it.
					_geoViewportProjection = (ProjectionProperty.GetValue(this) as ExpressionInfo);
					ProjectionProperty.SetValue(this, ExpressionInfo.FromString(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapProjection.Equirectangular.ToString()));
				}
				else if (_geoViewportProjection != null)
				{
					ProjectionProperty.SetValue(this, _geoViewportProjection);
					_geoViewportProjection = null;
				}
				UpdateGridLinesFormat(isGeo);
				// The projection stays locked while the forced value is in place and unlocks
				// otherwise.
				ProjectionProperty.SetReadonly(isGeo);
			}
		}

		/// <summary>
		/// Each grid-line format is swapped only when it still equals the opposite preset, so
		/// formats the user customised are left untouched. For example, with true, a meridian
		/// format of "#°E;#°W;0°" becomes "#;#;0", while "0.00" is kept.
		/// </summary>
		private void UpdateGridLinesFormat(bool cartesian)
		{
			var geoLongFormat = ExpressionInfo.FromString(cartesian ? "#;#;0" : "#°E;#°W;0°");
			var geoLatFormat = ExpressionInfo.FromString(cartesian ? "#;#;0" : "#°N;#°S;0°");
			var cartLongFormat = ExpressionInfo.FromString(cartesian ? "#°E;#°W;0°" : "#;#;0");
			var cartLatFormat = ExpressionInfo.FromString(cartesian ? "#°N;#°S;0°" : "#;#;0");
			if (Meridians.Style.FormatProperty.GetValue(Meridians.Style) as ExpressionInfo == cartLongFormat)
			{
				Meridians.Style.FormatProperty.SetValue(Meridians.Style, geoLongFormat);
			}
			if (Parallels.Style.FormatProperty.GetValue(Parallels.Style) as ExpressionInfo == cartLatFormat)
			{
				Parallels.Style.FormatProperty.SetValue(Parallels.Style, geoLatFormat);
			}
		}

		/// <summary>
		/// Null means no projection is waiting to be restored.
		/// </summary>
		private ExpressionInfo _geoViewportProjection;
		public ViewportDesigner(MapViewport model)
			: base(model, new SizeDesigner(model, false))
		{
			_viewport = model;
			// The cache is filled at construction so that undocking has a location to assign even
			// if the model started docked.
			_viewportLocation = model.MapLocation ?? new MapLocation();

			// Meridians and Parallels must exist before any coordinate-system assignment, because
			// that setter reads their styles.
			Meridians = new GridLinesDesigner(model.MapMeridians, GridLineTypes.Meridians);
			Parallels = new GridLinesDesigner(model.MapParallels, GridLineTypes.Paralells);
			Limits = new LimitsDesigner(model.MapLimits);
			View = new ViewportViewDesigner(model);
			LocationDesigner location;
			Location = location = new LocationDesigner(model);

			//Default size
			Size.SetAutoSize((ExpressionInfo)"100", (ExpressionInfo)"100");
			// Bound here so the Docked setter can refresh the location designer's read-only
			// attributes without keeping a typed reference to it.
			_dockedChanged = location.Update;

			this.AddProperty(this, x => x.Size, Categories.Layout);
			this.AddProperty(this, x => x.Location, Categories.Layout);
			this.AddProperty(this, x => x.Docked, Categories.Layout);
			// The returned descriptors are kept in public fields, which lets the wizard pages bind
			// to specific properties.
			ShowGridLinesBelowProperty = this.AddProperty(model, m => m.GridUnderContent, Categories.Elements);
			this.AddProperty(this, m => m.Meridians, Categories.Elements);
			this.AddProperty(this, m => m.Parallels, Categories.Elements);
			this.AddProperty(model, m => m.ContentMargin, Categories.Layout);

			CenterXProperty = this.AddProperty(model, m => m.ProjectionCenterX, Categories.View, DoubleConverter);
			CenterYProperty = this.AddProperty(model, m => m.ProjectionCenterY, Categories.View, DoubleConverter);
			CoordinateSystem = this.AddProperty(this, m => m.MapCoordinateSystem, Categories.View);
			// This descriptor has to be assigned here because the MapCoordinateSystem setter reads
			// and locks it.
			ProjectionProperty = this.AddProperty(model, m => m.MapProjection, Categories.View);
			MinZoomProperty = this.AddProperty(model, m => m.MinimumZoom, Categories.View);
			MaxZoomProperty = this.AddProperty(model, m => m.MaximumZoom, Categories.View);
			ResolutionProperty = this.AddProperty(model, m => m.SimplificationResolution, Categories.View);
			this.AddProperties(this, Categories.View, m => m.Limits, m => m.View);

			Style.SetBordersNotExpandableTypeConverters();
			RegisterStyles(this, Style, Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor,
				Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor,
				Styles.ShadowOffset);

			// Removed from the inherited property set so it is not shown for a viewport.
			RemoveProperty("ZIndex");
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool Docked
		{
			// The viewport counts as docked only when the model has neither a location nor a size.
			get { return _viewport.MapLocation == null && _viewport.MapSize == null; }
			set
			{
				if (value)
				{
					if (_viewport.MapLocation != null)
					{
						// The location is cached before it is cleared, so it survives the null
						// assignment and comes back on undock.
						_viewportLocation = _viewport.MapLocation;
					}
					_viewport.MapLocation = null;
				}
				else
				{
					_viewport.MapLocation = _viewportLocation;
				}
				// Runs after the model's location has changed, so the refresh sees the new null or
				// non-null state.
				_dockedChanged();
				Size.Auto = value;
			}
		}

		/// <summary>
		/// Builds the five viewport steps in this order: general, meridians, parallels, view and
		/// appearance. All of them share one group title.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			string title = MapSmartPanel.ViewportPagesTitle;
			WizardGroup wizard = new WizardGroup(null, null, Site);
			var generalPage = new GeneralPage(Site).Attach(this, false);
			wizard.AddStep(generalPage, title, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			var meridiansPage = new GridLinesPage(Site, GridLineTypes.Meridians).Attach(Meridians, false);
			wizard.AddStep(meridiansPage, title, MapSmartPanel.StepMeridians, MapSmartPanel.Meridians_16);
			var paralellsPage = new GridLinesPage(Site, GridLineTypes.Paralells).Attach(Parallels, false);
			wizard.AddStep(paralellsPage, title, MapSmartPanel.StepParallels, MapSmartPanel.Parallels_16);
			var viewPage = new ViewPage(Site).Attach(View, true);
			wizard.AddStep(viewPage, title, MapSmartPanel.StepView, MapSmartPanel.View_16);
			var appearancePage = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.SubitemPages.AppearancePage(Site).Attach(this, true);
			wizard.AddStep(appearancePage, title, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);

			return wizard;
		}

		/// <summary>
		/// Puts the four axis bounds of the model's limits on double-converting descriptors.
		/// </summary>
		internal sealed class LimitsDesigner : ItemDesignerBase
		{
			public readonly PropertyDescriptor XMaxProperty;
			public readonly PropertyDescriptor XMinProperty;
			public readonly PropertyDescriptor YMaxProperty;
			public readonly PropertyDescriptor YMinProperty;

			public LimitsDesigner(MapLimits model)
			{
				XMaxProperty = this.AddProperty(model, m => m.MaximumX, DoubleConverter);
				XMinProperty = this.AddProperty(model, m => m.MinimumX, DoubleConverter);
				YMaxProperty = this.AddProperty(model, m => m.MaximumY, DoubleConverter);
				YMinProperty = this.AddProperty(model, m => m.MinimumY, DoubleConverter);
			}
		}

		/// <summary>
		/// Wraps one set of grid lines. The line type selects the title and icon for its own wizard
		/// step.
		/// </summary>
		internal sealed class GridLinesDesigner : ItemDesignerBase, IWizardProvider
		{
			private readonly MapGridLines _gridlines;
			private readonly GridLineTypes _gridLineType;
			public readonly PropertyDescriptor HiddenProperty;
			public readonly PropertyDescriptor IntervalProperty;
			public readonly PropertyDescriptor ShowLabelsProperty;
			public readonly PropertyDescriptor LabelPositionProperty;
			private readonly string _stepTitle;

			public readonly StyleDesigner Style;

			public GridLinesDesigner(MapGridLines model, GridLineTypes gridLineType)
			{
				_gridlines = model;
				_gridLineType = gridLineType;
				IntervalProperty = this.AddProperty(model, m => m.Interval, DoubleConverter);
				HiddenProperty = this.AddProperty(model, m => m.Hidden);
				ShowLabelsProperty = this.AddProperty(model, m => m.ShowLabels);
				LabelPositionProperty = this.AddProperty(model, m => m.LabelPosition);
				// A null style on the model is replaced with a new Style, so the model itself is
				// changed and the designer always edits a real object.
				Style = new StyleDesigner(model.Style ?? (model.Style = new Style()));
				Style.SetBordersNotExpandableTypeConverters();
				Style.SetRdl2008();
				RegisterStyles(this, Style, Styles.Font, Styles.TextDecoration, Styles.Color, Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor, Styles.Format);
			}

			public IWizardNavigator CreateWizard()
			{
				WizardGroup wizard = new WizardGroup(null, null, Site);
				// The title and icon both follow the line type given at construction, and anything
				// other than Meridians falls to the parallels resources.
				var stepTitle = _gridLineType == GridLineTypes.Meridians ? MapSmartPanel.StepMeridians : MapSmartPanel.StepParallels;
				var stepIcon = _gridLineType == GridLineTypes.Meridians ? MapSmartPanel.Meridians_16 : MapSmartPanel.Parallels_16;
				var gridLinesPage = new GridLinesPage(Site, _gridLineType).Attach(this, true);
				wizard.AddStep(gridLinesPage, MapSmartPanel.ViewportPagesTitle, stepTitle, stepIcon);
				return wizard;
			}
		}

		/// <summary>
		/// Shows the viewport's top, left and unit, and is read-only while the model has no
		/// location.
		/// </summary>
		private sealed class LocationDesigner : ItemDesignerBase
		{
			private readonly MapViewport _viewport;

			public LocationDesigner(MapViewport viewport)
			{
				_viewport = viewport;
				Update();
			}

			public void Update()
			{
				// The read-only flag is computed from the model at call time, which is why the
				// Docked setter calls this again after each change.
				var isLocationNull = new ReadOnlyAttribute(_viewport.MapLocation == null);
				//Always use non-null location (for the property browser to use actual data from it when we set it back to model)
				var location = _viewport.MapLocation ?? new MapLocation();
				this.AddProperty(location, x => x.Top, isLocationNull);
				this.AddProperty(location, x => x.Left, isLocationNull);
				this.AddProperty(location, x => x.Unit, isLocationNull);
			}
		}
	}
}
