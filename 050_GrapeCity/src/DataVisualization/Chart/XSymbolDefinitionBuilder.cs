/*
 * Plugin that supplies the X symbol, with name "X", plugin type "Symbol" and priority 2.
 * buildSymbolDefinition hands out a fresh XSymbolDefinition on every call. queryInterface exposes
 * this object only under its builder and plugin interface names.
 */
using System.Runtime;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class XSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance created when the type initializes; the public constructor still allows
        /// others.
        /// </summary>
        public static readonly XSymbolDefinitionBuilder _xSymbolDefinitionBuilder = new XSymbolDefinitionBuilder();

        string _name;

        public string name
        {
            get
            {
                return _name;
            }

            private set
            {
                _name = value;
            }
        }

        string _type;

        public string type
        {
            get
            {
                return _type;
            }

            private set
            {
                _type = value;
            }
        }

        double _priority;
        public double priority
        {
            get
            {
                return _priority;
            }

            private set
            {
                _priority = value;
            }
        }

        public XSymbolDefinitionBuilder()
        {
            name = "X";
            type = "Symbol";
            priority = 2;
        }

        /// <summary>
        /// A new definition per call, so callers never share one.
        /// </summary>
        public ISymbolDefinition buildSymbolDefinition()
        {
            return new XSymbolDefinition();
        }

        /// <summary>
        /// Exact, case-sensitive string match. Any other name returns null, including
        /// "IQueryInterface".
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ISymbolDefinitionBuilder")
            {
                return this;
            }

            if (name == "IPlugin")
            {
                return this;
            }

            return null;
        }
    }
}
