namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents Unbound Line.
    /// </summary>
    internal class LineControl : VisualControlBase, ILineControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged Line object.</param>
        public LineControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets a value that indicates the direction of a line slope.
        /// </summary>
        public bool LineSlant
        {
            // Only a flag is exposed, so the caller works out which diagonal of the bounding box
            // the line follows from this value.
            get { return (bool) AccessReflection.GetProperty(UnmanagedObject, "LineSlant"); }
        }
    }
}
