/*
 * Designer wrapper for a map tile layer that exposes the layer's tile settings in the property
 * grid and smart panel, and keeps the map's embedded tiles in step with them. The constructor
 * chooses the initial Source from whether the layer already holds tiles, registers property
 * descriptors, creates a tile provider manager from the configuration and listens for provider
 * changes. The provider is created lazily and cached. OnProviderChanged drops and rebuilds it and
 * refreshes the style list used by StylesTypeConverter, while FilterPropertyCollection hides
 * settings the provider marks as not visible. Setters write to the layer first and then call back
 * into the owning MapDesigner.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.Enterprise.Data.Expressions;
using MapTileLayer = GrapeCity.ActiveReports.PageReportModel.MapTileLayer;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    [Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
    internal sealed class TileLayerDesigner : LayerDesigner
    {
        internal enum TileLayerSource
        {
            TileServer,
            Embedded
        }

        /// <summary>
        /// Cached provider for the current Provider value. It is null until first needed and is
        /// rebuilt whenever the Provider property changes.
        /// </summary>
        private IMapTileProvider _provider;
        private TileLayerSource _source;
        private readonly MapTileLayer _layer;
        /// <summary>
        /// Assigned at the end of the constructor. While it is null, FilterPropertyCollection
        /// returns the properties unfiltered.
        /// </summary>
        private readonly ITileProvidersManager _tileProvidersManager;

        public override System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            return FilterPropertyCollection(base.GetProperties());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] a)
        {
            return FilterPropertyCollection(base.GetProperties(a));
        }

        /// <summary>
        /// Hides UseSecureConnection when the provider setting UseSecureConnection.IsVisible equals
        /// False in any letter case, and hides TileStyle when Style.IsVisible does. A missing
        /// setting leaves the property shown. If building the provider or reading a setting throws,
        /// the unfiltered collection is returned.
        /// </summary>
        private PropertyDescriptorCollection FilterPropertyCollection(PropertyDescriptorCollection a)
        {
            if (_tileProvidersManager == null) {
                return a;
            }

            PropertyDescriptor[] pds = a.Cast<PropertyDescriptor>().ToArray();
            try {
                IMapTileProvider tileProvider = EnsureTileProviderExists();
                if (bool.FalseString.Equals(tileProvider.Settings.Get("UseSecureConnection.IsVisible"), StringComparison.InvariantCultureIgnoreCase)) {
                    pds = pds.Where(ce => ce.Name != UseSecureConnectionProperty.Name).ToArray();
                }
                if (bool.FalseString.Equals(tileProvider.Settings.Get("Style.IsVisible"), StringComparison.InvariantCultureIgnoreCase)) {
                    pds = pds.Where(cg => cg.Name != TypeProperty.Name).ToArray();
                }
            }
            catch (Exception) {
                return a;
            }

            return new PropertyDescriptorCollection(pds);
        }

        internal sealed class StylesTypeConverter : DdrDesigner.Tools.StringExpressionInfoConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext a)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
            {
                var d = a.Instance as TileLayerDesigner;
                // Uses the style list taken from the current provider when it has entries.
                // Otherwise every name of MapTileStyle is offered.
                if (d != null && d.Styles != null && d.Styles.Length > 0)
                {
                    return new StandardValuesCollection(d.Styles);
                }

                return new StandardValuesCollection(Enum.GetNames(typeof(MapTileLayer.MapTileStyle)));
            }
        }

        public TileLayerDesigner(MapDesigner a, MapTileLayer b) : base(b)
        {
            if (b == null)
            {
                throw new ArgumentNullException("layer");
            }

            if (a == null)
            {
                throw new ArgumentNullException("mapDesigner");
            }

            _layer = b;

            MapDesigner = a;
            // A layer with at least one embedded tile starts as Embedded, otherwise as TileServer.
            // The field is assigned directly, so the Source setter and its MapDesigner calls do
            // not run here.
            _source = b.MapTiles.Count > 0 ? TileLayerSource.Embedded : TileLayerSource.TileServer;
            // Wraps the layer's existing MapTiles, so each tile gets its own TileDesigner.
            this.Tiles = TileCollection.New(b);
            this.SourceProperty = AddProperty(this, x => x.Source, Categories.Spatial);
            // BrowsableAttribute(false) keeps Tiles out of the grid, but it still has a
            // descriptor.
            this.TilesProperty = AddProperty(this, x => x.Tiles, new BrowsableAttribute(false));
            // TypeProperty is the descriptor for TileStyle. Its drop-down comes from
            // StylesTypeConverter, and its Name is what FilterPropertyCollection removes when
            // styles are not visible.
            this.TypeProperty = AddProperty(this, x => x.TileStyle, Categories.Spatial, new TypeConverterAttribute(typeof (StylesTypeConverter)));
            this.UseSecureConnectionProperty = AddProperty(this, x => x.UseSecureConnection, Categories.Spatial);
            // This converter shows provider display names, while the layer stores provider names.
            this.ProviderProperty = AddProperty(this, x => x.Provider, new TypeConverterAttribute(typeof (TileProviderExpressionInfoConverter)));

            var manager = GlobalServices.Instance.EnsureConfigurationManager(null);
            _tileProvidersManager = new ConfigurableTileProvidersManager(manager);
            // The handler is attached only after the manager exists, because OnProviderChanged
            // builds a provider through it.
            this.ProviderProperty.AddValueChanged(this, OnProviderChanged);
        }

        private void OnProviderChanged(object a, EventArgs b)
        {
            // Clearing the cache first makes EnsureTileProviderExists build a provider for the new
            // Provider value instead of returning the old one.
            _provider = null;
            // here we need to fix the dependencies between Provider and Style both properties
            _provider = EnsureTileProviderExists();
            Styles = null;
            // Both this reset and the later assignment go through the TileStyle setter, so each
            // one writes to the layer and calls ReembedTiles.
            TileStyle = "Road";
            var styles = _provider.Settings.Get("Styles");
            if (!string.IsNullOrEmpty(styles))
            {
                // Splits on ';' and drops empty parts, so a setting of "A;B;" gives styles A and B
                // and selects A. A setting made only of separators leaves Styles empty and
                // TileStyle an empty string. With no Styles setting, Styles stays null and
                // StylesTypeConverter falls back to the MapTileStyle names.
                Styles = styles.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                TileStyle = Styles.Length > 0 ? Styles[0]: string.Empty;
            }
        }

        private IMapTileProvider EnsureTileProviderExists()
        {
            if (_provider != null)
            {
                return _provider;
            }

            // The provider is built from the text of the current Provider expression, with Road as
            // the style argument. It is kept until OnProviderChanged clears it.
            _provider = _tileProvidersManager.CreateTileProvider(Provider.ToString(), false, MapTileStyle.Road, string.Empty);
            return _provider;
        }

        /// <summary>
        /// Style names from the provider's Styles setting. They stay null until OnProviderChanged
        /// runs and finds a non-empty setting.
        /// </summary>
        public string[] Styles { get; private set; }
        public PropertyDescriptor SourceProperty { get; private set; }
        public PropertyDescriptor TypeProperty { get; private set; }
        public PropertyDescriptor UseSecureConnectionProperty { get; private set; }
        public PropertyDescriptor TilesProperty { get; private set; }
        public PropertyDescriptor ProviderProperty { get; private set; }

        internal sealed class TileCollection : DesignCollection<MapTile, TileDesigner>
        {
            private TileCollection(MapTileLayer a)
            {
                this.Layer = a;
            }

            /// <summary>
            /// The constructor is private, so this is the only way to build the collection, and
            /// Initialize always runs with the layer's MapTiles.
            /// </summary>
            public static TileCollection New(MapTileLayer a)
            {
                var c = new TileCollection(a);
                c.Initialize(a.MapTiles);
                return c;
            }

            private MapTileLayer Layer { get; set; }

            /// <summary>
            /// Wraps one tile in a TileDesigner that exposes its Name, TileData and MIMEType.
            /// </summary>
            public override TileDesigner CreateDesigner(MapTile a)
            {
                return new TileDesigner(a);
            }
        }

        public TileCollection Tiles { get; set; }

        internal sealed class TileDesigner : ItemDesignerBase, IItemDesigner<MapTile>
        {
            public TileDesigner(MapTile a)
            {
                // A null tile is rejected because every descriptor below is bound to it.
                if (a == null)
                {
                    throw new ArgumentNullException("tile");
                }

                this.Component = a;
                this.Name = AddProperty(a, x => x.Name);
                this.TileData = AddProperty(a, x => x.TileData);
                this.MIMEType = AddProperty(a, x => x.MIMEType);
            }

            public PropertyDescriptor Name { get; private set; }
            public PropertyDescriptor TileData { get; private set; }
            public PropertyDescriptor MIMEType { get; private set; }

            /// <summary>
            /// Hidden from the grid, so only the three tile descriptors show.
            /// </summary>
            [Browsable(false)]
            public MapTile Component { get; private set; }
        }

        [DefaultValue(TileLayerSource.TileServer)]
        public TileLayerSource Source
        {
            get { return _source; }
            // MapDesigner embeds or resets tiles every time the value is set, even when it equals
            // the current one.
            set
            {
                _source = value;
                if (value == TileLayerSource.Embedded)
                {
                    MapDesigner.EmbedTiles(this);
                }
                else
                {
                    MapDesigner.ResetEmbededTiles(this);
                }
            }
        }

        [DefaultValue(typeof(ExpressionInfo), "Road")]
        public ExpressionInfo TileStyle
        {
            get
            {
                return _layer.TileStyle;
            }

            set
            {
                // The layer is updated before ReembedTiles runs, so the map designer sees the new
                // style.
                _layer.TileStyle = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), "False")]
        public ExpressionInfo UseSecureConnection
        {
            get
            {
                return _layer.UseSecureConnection;
            }

            set
            {
                // As with TileStyle, the layer value is written before the tiles are re-embedded.
                _layer.UseSecureConnection = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        [ExpressionBaseType(typeof(string))]
        [DefaultValue(typeof(ExpressionInfo), "Bing")]
        public ExpressionInfo Provider
        {
            get
            {
                return _layer.Provider;
            }

            set
            {
                // Setting this property directly does not call OnProviderChanged. That handler is
                // tied only to ProviderProperty's value-changed event.
                _layer.Provider = value;
                MapDesigner.ReembedTiles(this);
            }
        }

        private MapDesigner MapDesigner { get; set; }

        /// <summary>
        /// Builds the smart panel with two steps under the same title: general tile settings first,
        /// then layer visibility.
        /// </summary>
        public override IWizardNavigator CreateWizard()
        {
            string panelTitle = Resources.MapSmartPanel.TileLayerPagesTitle;
            var navigator = new WizardGroup(null, null, Site);

            var generalPage = new SmartPanel.TileLayerPages.GeneralPage(Site).Attach(this, true);
            navigator.AddStep(generalPage, panelTitle, Resources.MapSmartPanel.StepGeneral, Resources.MapSmartPanel.General_16);
            var visualityPage = new SmartPanel.LayerPages.VisibilityPage(Site, this);
            navigator.AddStep(visualityPage, panelTitle, Resources.MapSmartPanel.StepVisibility, Resources.MapSmartPanel.Visibility_16);

            return navigator;
        }
    }
}
