/*
 * Base for chart values: subclasses supply the text form, and interface lookup returns null unless
 * a subclass overrides it.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public abstract class _ValueInfo : IValue {
        public abstract string _toString(string format, string type);

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }

}
