namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents the Unbound Object.
    /// </summary>
    internal class UnknownControl : VisualControlBase, AccessPageBreakControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged object.</param>
        public UnknownControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets the dummy value which corresponds to the tag property of a managed object.
        /// </summary>
        public override string Tag => string.Empty;

        /// <summary>
        /// Gets the constant value of the width of an unbounded object.
        /// </summary>
        public override short Width => 360;

        /// <summary>
        /// Gets the constant value 0.
        /// </summary>
        public override short Height => 0;

        /// <summary>
        /// Gets the constant value, it indicates that the destination object has no border.
        /// </summary>
        public override byte BorderStyle => 0;

        /// <summary>
        /// Gets the constant value 0.
        /// </summary>
        public override byte BorderWidth => 0;

        /// <summary>
        /// Gets the constant value 0.
        /// </summary>
        public override int BorderColor => 0;

        /// <summary>
        /// Gets the constant value 0.
        /// </summary>
        public override byte SpecialEffect => 0;
    }
}
