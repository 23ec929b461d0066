using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Collection of the build-in overlay detail key policy builders.
    /// </summary>
    public class _BuildInOverlayDetailKeyPolicyBuilderCollection : _BuildInObjectCollection<IOverlayDetailKeyPolicyBuilder>
    {
        private static _BuildInOverlayDetailKeyPolicyBuilderCollection s_buildInOverlayDetailKeys;

        /// <summary>
        /// The plugin type.
        /// </summary>
        public const String _pluginType = "Compatible";

        /// <summary>
        /// Returns the build-in overlay detail keys collection.
        /// </summary>
        public static _BuildInOverlayDetailKeyPolicyBuilderCollection _buildInOverlayDetailKeys()
        {
            // The lock on the type makes concurrent first calls create a single shared instance.
            lock (typeof(_BuildInOverlayDetailKeyPolicyBuilderCollection))
            {
                if (s_buildInOverlayDetailKeys == null)
                    s_buildInOverlayDetailKeys = new _BuildInOverlayDetailKeyPolicyBuilderCollection(new List<IOverlayDetailKeyPolicyBuilder>(), _pluginType);

                return s_buildInOverlayDetailKeys;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="extractors">The build-in overlay detail key extractors.</param>
        /// <param name="pluginType">The plugin type</param>
        public _BuildInOverlayDetailKeyPolicyBuilderCollection(List<IOverlayDetailKeyPolicyBuilder> extractors, String pluginType) : base(extractors, pluginType)
        {

        }

        /// <summary>
        /// Convert the plugin object to IOverlayDetailKeyPolicyBuilder.
        /// </summary>
        protected override IOverlayDetailKeyPolicyBuilder _convert(IPlugin plugin)
        {
            // Plugins that are not detail key policy builders turn into null here.
            if (plugin is IOverlayDetailKeyPolicyBuilder)
                return (IOverlayDetailKeyPolicyBuilder)plugin;
            return null;
        }

        /// <summary>
        /// Query an IOverlayDetailKeyPolicy.
        /// </summary>
        public IOverlayDetailKeyPolicy _overlayDetailKey(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            // The first builder that yields a non-null policy wins, so the order of _objects
            // decides which one takes precedence.
            foreach (var extractor in _objects(pluginOptions, pluginCollection))
            {
                IOverlayDetailKeyPolicy r = extractor.item._buildOverlayDetailKeyPolicy();
                if (r != null)
                    return r;
            }

            // Used when there are no plugins or every builder returns null, so callers never
            // receive a null policy.
            return _DefaultOverlayDetailKeyPolicyBuilder._overlayDetailKeyPolicyBuilder._buildOverlayDetailKeyPolicy();
        }

    }


    /// <summary>
    /// IOverlayDetailKey implemention class with default detail key algorithm.
    /// </summary>
    public class _DefaultOverlayDetailKeyPolicyBuilder : IOverlayDetailKeyPolicyBuilder, IOverlayDetailKeyPolicy
    {
        /// <summary>
        /// The default overlay detail key policy builder.
        /// </summary>
        public static readonly _DefaultOverlayDetailKeyPolicyBuilder _overlayDetailKeyPolicyBuilder = new _DefaultOverlayDetailKeyPolicyBuilder();

        /// <summary>
        /// Builds the overlay detail key policy.
        /// </summary>
        public IOverlayDetailKeyPolicy _buildOverlayDetailKeyPolicy()
        {
            // The builder is its own policy and has no state, so the shared static instance can be
            // handed out freely.
            return this;
        }

        /// <summary>
        /// Checks whether the detail value's key is in the detail key collection.
        /// </summary>
        public bool _containsDetailKey(List<DataValueType> detailKeyCollection, IDetailValue detailValue)
        {
            // A null collection means no filter, so every detail, including a null one, is
            // covered. An empty list covers nothing.
            if (detailKeyCollection == null)
                return true;
            // Once a filter exists, a missing detail value cannot match any key.
            if (detailValue == null)
                return false;

            foreach (var o in detailKeyCollection)
            {
                // Keys are compared with the option utility's data-versus-config equality, not
                // with Equals, so config values written in a different form can still match.
                if (_OptionUtility._isDataEqualsConfigData(detailValue._key(), o))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Query the specific interface.
        /// </summary>
        public IQueryInterface queryInterface(String name)
        {
            switch (name)
            {
                case "IOverlayDetailKeyPolicy":
                case "IOverlayDetailKeyPolicyBuilder":
                    return this;
            }
            return null;
        }
    }
}
