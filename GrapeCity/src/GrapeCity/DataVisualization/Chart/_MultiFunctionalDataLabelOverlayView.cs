/*
 * Copies multi-functional data label options and builds a multi-row tick label layout policy for
 * horizontal line axes. The clone maker creates a new overlay option from the source's raw JSON.
 * It copies the base data label fields through the shared data label clone maker and copies the
 * placement fields itself. The overlay view only passes its plot view and definition to the base
 * overlay view. The plugin answers interface queries with itself and reads its row setting from
 * typed arguments or from their JSON.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.Options;
    using System.Text.Json;
    
    public class _MultiFunctionalDataLabelOptionCloneMarker
        : ICloneMaker<IDataLabelOption>
    {
        public IDataLabelOption _cloneOf(IDataLabelOption other)
        {
            Options._MultiFunctionalDataLabelOverlayOption _MultiFunctionalDataLabelOverlayOption;
            // The new option starts with no JSON and then takes the source's raw option, so the
            // typed properties copied below are written over it.
            _MultiFunctionalDataLabelOverlayOption = new Options._MultiFunctionalDataLabelOverlayOption(default(Nullable<JsonElement>), false);
            _MultiFunctionalDataLabelOverlayOption._setOption(other.option());
            // The cast throws InvalidCastException if the source is not an
            // IMultiFunctionalDataLabelOption.
            this.CopyProperties(((IMultiFunctionalDataLabelOption)other), _MultiFunctionalDataLabelOverlayOption);
            return _MultiFunctionalDataLabelOverlayOption;
        }

        private void CopyProperties(IMultiFunctionalDataLabelOption source, IMultiFunctionalDataLabelOption target)
        {
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(source, target);
            target.offset = source.offset;
            target.position = source.position;
            target.placement = source.placement;
            target.angle = source.angle;
            target.relativeAngle = source.relativeAngle;
            target.shape = source.shape;
            // A null connecting line stays null, and any other value goes through the line style
            // clone maker instead of being assigned directly.
            target.connectingLine = ((source.connectingLine == null) ? null : _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(source.connectingLine));
        }
        
        /// <summary>
        /// Shared instance created once by the static constructor, so callers need not allocate a
        /// clone maker.
        /// </summary>
        public static readonly _MultiFunctionalDataLabelOptionCloneMarker _multiFunctionalDataLabelOptionCloneMarker;

        static _MultiFunctionalDataLabelOptionCloneMarker()
        {
            _multiFunctionalDataLabelOptionCloneMarker = new _MultiFunctionalDataLabelOptionCloneMarker();
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Runtime.CompilerServices;
    using GrapeCity.DataVisualization.Options;
    using System.Text.Json;
    
    public class _MultiFunctionalDataLabelOverlayView
        : _BaseDataLabelOverlayView<IPlotView, IDataLabelDefinition>
    {
        public _MultiFunctionalDataLabelOverlayView(IPlotView plotView, IDataLabelDefinition definition)
            : base(plotView, definition)
        {
        }
    }
    
    public class MultiRowTickLabelLayoutPlugin
        : ITickLabelLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        private string pluginName;
        private string pluginType;
        private double priorityValue;

        public MultiRowTickLabelLayoutPlugin()
        {
            this.PluginName = "MultiRowTickLabelLayoutPlugin";
            this.PluginType = "TickLabelLayout";
            // The priority is fixed at 0 because its setter is private.
            this.priority = 0;
        }
        
        /// <summary>
        /// Returns null when the axis is not horizontal or is not an ILineAxisView, so the plugin
        /// applies only to horizontal line axes.
        /// </summary>
        public ITickLabelLayoutPolicy _buildTickLabelLayoutPolicy(IAxisView axis, IConfigPluginOption option)
        {
            IOption iOption; Nullable<JsonElement> jsonElement; IMultiRowTickLabelLayoutPluginOption iMultiRowTickLabelLayoutPluginOption; 
            if (axis._getDefinition()._orientation != Orientation.Horizontal)
            {
                return null;
            }
            if (!(axis is ILineAxisView))
            {
                return null;
            }
            // A null plugin option gives null arguments, which later yield a null JSON element.
            iOption = ((option != null) ? option.arguments : null);
            // Typed arguments are used as they are, and any other arguments, or none, are rebuilt
            // from their JSON, which may be null.
            if (iOption is IMultiRowTickLabelLayoutPluginOption)
            {
                iMultiRowTickLabelLayoutPluginOption = ((IMultiRowTickLabelLayoutPluginOption)(object)iOption);
            }
            else
            {
                jsonElement = ((iOption != null) ? iOption.option() : null);
                iMultiRowTickLabelLayoutPluginOption = new Options._MultiRowTickLabelLayoutPluginOption(jsonElement, false);
            }
            return new _MultiRowTickLabelLayoutPolicy(iMultiRowTickLabelLayoutPluginOption.row);
        }

        public string PluginName
        {
            get
            {
                return this.pluginName;
            }
            private set
            {
                this.pluginName = value;
            }
        }
        
        public string PluginType
        {
            get
            {
                return this.pluginType;
            }
            private set
            {
                this.pluginType = value;
            }
        }
        
        public double priority
        {
            get
            {
                return this.priorityValue;
            }
            private set
            {
                this.priorityValue = value;
            }
        }
        
        /// <summary>
        /// Name matching is exact and case-sensitive, and any other name, including
        /// "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ITickLabelLayoutPolicyBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        
        /// <summary>
        /// Default instance shared by all callers that do not build their own plugin.
        /// </summary>
        public static readonly MultiRowTickLabelLayoutPlugin defaultPlugin;
        
        static MultiRowTickLabelLayoutPlugin()
        {
            defaultPlugin = new MultiRowTickLabelLayoutPlugin();
        }
    }
}
