/*
 * Registers a plugin named "MirrorCoordinateSystem" of type "CoordinateSystem" that turns the type
 * string "MirrorCartesianRadial" into a _MirrorRadialCartesianCoordinateSystemDefinition. A host
 * finds its roles through queryInterface, which answers only for the definition-builder and plugin
 * roles. It then calls _buildCoordinateSystemDefinition with a layout definition, a type string
 * and optional alignments. The static constructor creates the shared _defaultPlugin instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using global::System;
    using global::GrapeCity.DataVisualization.Options;

    ///  <internalonly/>
    public class _MirrorRadialCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        ///  <internalonly/>
        public static readonly _MirrorRadialCartesianCoordinateSystemDefinitionPlugin _defaultPlugin;

        private string _name;

        private string _type;

        private double _priority;

        /// <internalonly/>
        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        /// <internalonly/>
        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        /// <internalonly/>
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        /// <internalonly/>
        public _MirrorRadialCartesianCoordinateSystemDefinitionPlugin()
        {
            // The setters are private, so these three values are fixed once the constructor has
            // run.
            this.name = "MirrorCoordinateSystem";
            this.type = "CoordinateSystem";
            this.priority = 2;
        }

        /// <internalonly/>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
        {
            // The match is an exact, case-sensitive string comparison. For any other type, or a
            // null type, the method returns null, which leaves the request unhandled by this
            // plugin. The alignments are passed on unchanged, and the fourth argument is always
            // null.
            if (type == "MirrorCartesianRadial")
            {
                return new _MirrorRadialCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign, null);
            }
            return null;
        }

        /// <internalonly/>
        public IQueryInterface queryInterface(string name)
        {
            // Returns this only for the names "ICoordinateSystemDefinitionBuilder" and "IPlugin".
            // Every other name gets null, including "IQueryInterface" and any name that differs
            // only in case.
            if (name != "ICoordinateSystemDefinitionBuilder")
            {
                if (name != "IPlugin")
                {
                    return null;
                }
            }
            return this;
        }

        static _MirrorRadialCartesianCoordinateSystemDefinitionPlugin()
        {
            _MirrorRadialCartesianCoordinateSystemDefinitionPlugin._defaultPlugin = new _MirrorRadialCartesianCoordinateSystemDefinitionPlugin();
        }
    }
}
