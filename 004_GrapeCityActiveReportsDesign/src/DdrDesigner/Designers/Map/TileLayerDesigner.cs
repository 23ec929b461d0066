/*
 * Provides the design-time view of a map tile layer by wrapping a MapTileLayer in property
 * descriptors that edit the layer directly. Provider-driven settings decide whether the
 * UseSecureConnection and Type entries appear. The tile provider is created lazily, cached in
 * _provider, and rebuilt whenever the Provider property changes. That rebuild also resets the
 * style list and the selected style. Edits to style, secure connection or provider write through
 * to the layer and then ask the owning MapDesigner to re-embed tiles. Nested types supply the
 * style dropdown and per-tile designers for embedded tiles.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.RdlCodeDom;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.TileLayerPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportDefinition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    [Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
    internal sealed partial class TileLayerDesigner : LayerDesigner
    {
        /// <summary>
        /// Both overloads route through the same filter, so every caller sees the same reduced
        /// property set.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            var properties = base.GetProperties();
            return FilterPropertyCollection(properties);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var properties = base.GetProperties(attributes);
            return FilterPropertyCollection(properties);
        }

        private PropertyDescriptorCollection FilterPropertyCollection(PropertyDescriptorCollection properties)
        {
            // When no provider manager is available, the collection is returned untouched rather
            // than filtered.
            if (_tileProvidersManager == null)
            {
                // Workout: can't retrieve provider.
                // Don't filter out any properties.
                return properties;
            }

            // The descriptors are copied into an array so each filter step can rebuild it with
            // Where.
            var propertyDescriptors = properties.Cast<PropertyDescriptor>().ToArray();
            try
            {
                // filter out UseSecureConnection property.
                var provider = EnsureTileProviderExists();
                // A property is hidden only when the setting equals "False", ignoring case. A
                // missing setting comes back unequal, so the property stays visible.
                if (bool.FalseString.Equals(provider.Settings.Get("UseSecureConnection.IsVisible"), StringComparison.InvariantCultureIgnoreCase))
                    propertyDescriptors = propertyDescriptors.Where(f => f.Name != UseSecureConnectionProperty.Name).ToArray();

                // filter out Type property
                if (bool.FalseString.Equals(provider.Settings.Get("Style.IsVisible"), StringComparison.InvariantCultureIgnoreCase))
                    propertyDescriptors = propertyDescriptors.Where(g => g.Name != TypeProperty.Name).ToArray();
            }
            catch (Exception)
            {
                // Exception while tryin to access provider does not impact
                // other part of designer/components.
                return properties;
            }

            // This is reached only when both checks ran without error. Any exception above
            // discards partial filtering and returns the original collection.
            return new PropertyDescriptorCollection(propertyDescriptors);
        }

        public TileLayerDesigner(MapDesigner mapDesigner, MapTileLayer layer)
            : base(layer)
        {
            // The layer is checked here even though base(layer) has already received it.
            if (layer == null) throw new ArgumentNullException(nameof(layer));
            if (mapDesigner == null) throw new ArgumentNullException(nameof(mapDesigner));

            _layer = layer;

            MapDesigner = mapDesigner;
            // The initial source comes from the layer's contents, and the field is set directly so
            // no embedding call runs during construction. For example, a layer with 3 map tiles
            // starts as Embedded, and one with 0 starts as Internet.
            _source = layer.MapTiles.Count > 0 ? TileLayerSource.Embedded : TileLayerSource.Internet;

            // Wraps the layer's existing MapTiles so each tile gets its own designer.
            Tiles = TileCollection.New(layer);
            // These descriptor fields are kept so FilterPropertyCollection can match them by Name
            // later. TypeProperty edits TileStyle.
            SourceProperty =
                AddProperty(this,
                    x => (object)x.Source,
                    Categories.Spatial);
            TilesProperty =
                AddProperty(this,
                    x => x.Tiles,
                    new BrowsableAttribute(false));
            // StylesTypeConverter supplies the dropdown values for this property, using the Styles
            // list when one is available.
            TypeProperty =
                AddProperty(this,
                    x => x.TileStyle,
                    Categories.Spatial,
                    new TypeConverterAttribute(typeof(StylesTypeConverter)));
            UseSecureConnectionProperty =
                AddProperty(this,
                    x => x.UseSecureConnection,
                    Categories.Spatial);
            ProviderProperty =
                AddProperty(this,
                    x => x.Provider,
                    new TypeConverterAttribute(typeof(TileProviderExpressionInfoConverter)));

            // We need to access the tile providers here to filter out properties later:
            // - UseSecureConnection if not supported
            // - Style if style is not supported.
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
            _tileProvidersManager = new ConfigurableTileProvidersManager(configurationManager);

            // The handler is attached only after the descriptors and provider manager exist,
            // because it depends on both.
            ProviderProperty.AddValueChanged(this, OnProviderChanged);
        }

        private void OnProviderChanged(object sender, EventArgs e)
        {
            // Clearing the cache forces EnsureTileProviderExists to build a provider for the new
            // Provider value instead of returning the old one.
            _provider = null;
            _provider = EnsureTileProviderExists();

            // Styles is reset first, so a provider with no "Styles" setting leaves the converter
            // on its enum fallback. Assigning TileStyle goes through its setter and so re-embeds
            // tiles.
            Styles = null;
            TileStyle = "Road";
            var styles = _provider.Settings.Get("Styles");
            if (!string.IsNullOrEmpty(styles))
            {
                // Empty entries are dropped. For example, "Road;Aerial;;" gives ["Road", "Aerial"]
                // and selects "Road", while ";;" gives an empty array and an empty TileStyle.
                Styles = styles.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                TileStyle = (Styles.Length > 0) ? Styles[0] : string.Empty;
            }
        }

        IMapTileProvider EnsureTileProviderExists()
        {
            // The provider is cached and reused until OnProviderChanged clears it.
            if (_provider != null)
                return _provider;

            // The provider is looked up by the string form of the Provider expression. The
            // remaining arguments are fixed.
            _provider = _tileProvidersManager.CreateTileProvider(Provider.ToString(), false, MapTileStyle.Road, string.Empty);
            return _provider;
        }

        /// <summary>
        /// Represents visual tile sources for the tile layer
        /// </summary>
        public TileLayerSource Source
        {
            get { return _source; }
            set
            {
                // The field is stored before MapDesigner is called. Any value other than Embedded
                // takes the reset branch.
                _source = value;
                if (value == TileLayerSource.Embedded)
                    MapDesigner.EmbedTiles(this);
                else
                    MapDesigner.ResetEmbededTiles(this);
            }
        }

        /// <summary>
        /// Represents visual style to use when retrieving tiles for the tile layer
        /// </summary>
        [DefaultValue(typeof(ExpressionInfo), "Road")]
        public ExpressionInfo TileStyle
        {
            get { return _layer.TileStyle; }
            set
            {
                // Each of these setters writes through to the underlying layer first and only then
                // asks MapDesigner to re-embed this layer's tiles.
                _layer.TileStyle = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        /// <summary>
        /// Indicates whether or not to use HTTPS URLs for the tile layer
        /// </summary>
		[ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), "False")]
        public ExpressionInfo UseSecureConnection
        {
            get { return _layer.UseSecureConnection; }
            set
            {
                // As with TileStyle, the layer value is updated before re-embedding.
                _layer.UseSecureConnection = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        /// <summary>
        /// Represent a string value naming a predefined tile provider.
        /// </summary>
		[ExpressionBaseType(typeof(String))]
		[DefaultValue(typeof(ExpressionInfo), "Bing")]
        public ExpressionInfo Provider
        {
            get { return _layer.Provider; }
            set
            {
                // This assignment is what raises ProviderProperty's value-changed notification,
                // which runs OnProviderChanged.
                _layer.Provider = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        /// <summary>
        /// Builds a two-step wizard, General then Visibility, with both steps under the same
        /// tile-layer tab title.
        /// </summary>
        public override IWizardNavigator CreateWizard()
        {
            var tabName = MapSmartPanel.TileLayerPagesTitle;
            var wizard = new WizardGroup(null, null, Site);

            // The general page is attached to this designer before it is added as the first step.
            var generalPage = new GeneralPage(Site).Attach(this, true);
            wizard.AddStep(generalPage, tabName, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);

            var visibilityPage = new SmartPanel.LayerPages.VisibilityPage(Site, this);
            wizard.AddStep(visibilityPage, tabName, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
            return wizard;
        }

        internal sealed class StylesTypeConverter : StringExpressionInfoConverter
        {
            /// <summary>
            /// Returning true makes the property grid offer a dropdown instead of free text only.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The dropdown uses the provider's styles only when the edited instance is a
                // TileLayerDesigner with a non-empty Styles array. Otherwise it falls back to the
                // MapTileStyle enum names.
                var designer = context.Instance as TileLayerDesigner;
                if (designer != null)
                {
                    if (designer.Styles != null)
                        if (designer.Styles.Length > 0)
                            return new StandardValuesCollection(designer.Styles);
                }

                // Workaround: provide default list of styles.
                // This means, that the tile layer provider cannot be created or 
                // the tile provider doesn't publish any styles.
                return new StandardValuesCollection(Enum.GetNames(typeof(MapTileLayer.MapTileStyle)));
            }
        }

        internal sealed partial class TileCollection : DesignCollection<MapTile, TileLayerDesigner.TileDesigner>
        {
            TileCollection(MapTileLayer layer)
            {
                Layer = layer;
            }

            /// <summary>
            /// The constructor is private, so this factory is the way to obtain a collection
            /// already populated from the layer's MapTiles.
            /// </summary>
            public static TileCollection New(MapTileLayer layer)
            {
                var collection = new TileCollection(layer);
                collection.Initialize(layer.MapTiles);
                return collection;
            }

            /// <summary>
            /// Each MapTile in the collection gets its own TileDesigner.
            /// </summary>
            public override TileDesigner CreateDesigner(MapTile component)
            {
                return new TileDesigner(component);
            }
        }

        internal sealed partial class TileDesigner : ItemDesignerBase, IItemDesigner<MapTile>
        {
            /// <summary>
            /// Exposes the tile's Name, TileData and MIMEType as editable descriptors bound
            /// directly to the MapTile instance.
            /// </summary>
            public TileDesigner(MapTile tile)
            {
                if (tile == null) throw new ArgumentNullException(nameof(tile));
                Component = tile;
                Name = AddProperty(tile, x => x.Name);
                TileData = AddProperty(tile, x => x.TileData);
                MIMEType = AddProperty(tile, x => x.MIMEType);
            }
        }
    }
}
