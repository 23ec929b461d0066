namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents Label object.
    /// </summary>
    internal class LabelControl : TextControlBase, ILabelControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LabelControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged Label object.</param>
        public LabelControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets the value that is shown inside the Label.
        /// </summary>
        public string Caption
        {
            // A label shows its Caption text; unlike TextBoxControl it has no ControlSource
            // binding.
            get { return (string) AccessReflection.GetProperty(UnmanagedObject, "Caption"); }
        }
    }
}
