/*
 * Abstract base for chart shapes that answers interface queries for `IShape` and `IShapeBehavior`.
 * By default it reports no stroke hit and no intersection. Subclasses must supply `_contains`,
 * `type`, `equalsWith` and `clone`.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Diagnostics.CodeAnalysis;

    /// @internal
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    public abstract class _BaseShape :
        IShape,
        IShapeBehavior
    {
        public abstract bool _contains(IPoint point);
        public virtual bool _containsInStroke(IPoint point)
        {
            return false;
        }

        public virtual bool _intersectsWith(IShape other)
        {
            return false;
        }

        /// <summary>
        /// Always gives the zero vector, whatever direction is passed in.
        /// </summary>
        protected Vector2d _support(Vector2d d)
        {
            return new Vector2d(0, 0);
        }

        public virtual IQueryInterface queryInterface(
            string name
        )
        {
            // Only the names "IShape" and "IShapeBehavior" resolve, both to this object; any other
            // name gives null.
            switch (name)
            {
                case "IShape": return this;
                case "IShapeBehavior": return this;
                default: break;
            }
            return null;
        }

        public abstract string type { get; }

        public abstract bool equalsWith(IShape other);

        public abstract IShape clone();
    }
}
