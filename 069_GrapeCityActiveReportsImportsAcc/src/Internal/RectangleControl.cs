namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents Unbound Box.
    /// </summary>
    internal class RectangleControl : AccessControl, AccessShapeControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged Rectangle object.</param>
        public RectangleControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }
    }
}
