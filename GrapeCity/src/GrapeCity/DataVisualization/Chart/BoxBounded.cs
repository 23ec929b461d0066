/*
 * Wraps a rectangle taken from another box-bounded object in a standalone IBoxBounded. The
 * constructor is protected, so Pack is the public way to create one, and each CloneRectangle call
 * returns the result of a fresh clone call on the stored rectangle.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BoxBounded : IBoxBounded
    {
        public static IBoxBounded Pack(IBoxBounded box)
        {
            if (box == null)
            {
                return null;
            }
            // A null box, or a null rectangle from it, makes Pack return null rather than a box.
            var rect = box.CloneRectangle();
            if (rect != null)
            {
                return new BoxBounded(rect);
            }
            return null;
        }

        private readonly IRectangle BoxField;

        protected BoxBounded(IRectangle rect)
        {
            BoxField = rect.clone();
        }

        public IRectangle CloneRectangle()
        {
            return BoxField.clone();
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IBoxBounded")
            {
                return this;
            }
            return null;
        }
    }
}
