namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents a subform.
    /// </summary>
    internal class SubformControl : VisualControlBase, ISubformControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubformControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged Subform object.</param>
        public SubformControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets the name of the subreport.
        /// </summary>
        public string SourceObjectName => (string) AccessReflection.GetProperty(UnmanagedObject, "sourceObject");
    }
}
