namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents TextBox object.
    /// </summary>
    internal class TextBoxControl : TextControlBase, ITextBoxControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged TextBox object.</param>
        public TextBoxControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets a value of the ControlSource property.
        /// </summary>
        public string ControlSource
        {
            // Unboxed as string, like the other getters; a value of another type throws rather
            // than converting.
            get { return (string) AccessReflection.GetProperty(UnmanagedObject, "ControlSource"); }
        }

        /// <summary>
        /// Gets a value of the RunningSum property.
        /// </summary>
        public byte RunningSum
        {
            // Raw RunningSum code passed through as a byte; mapping it to a running-total mode is
            // up to the caller.
            get { return (byte) AccessReflection.GetProperty(UnmanagedObject, "RunningSum"); }
        }

        /// <summary>
        /// Gets a value of the CanGrow property.
        /// </summary>
        public bool CanGrow
        {
            get { return (bool) AccessReflection.GetProperty(UnmanagedObject, "CanGrow"); }
        }

        /// <summary>
        /// Gets a value of the CanShrink property.
        /// </summary>
        public bool CanShrink
        {
            get { return (bool) AccessReflection.GetProperty(UnmanagedObject, "CanShrink"); }
        }

        /// <summary>
        /// Gets a value of the Format property.
        /// </summary>
        public string Format
        {
            // Returns the format string as stored, with no parsing or validation.
            get { return (string) AccessReflection.GetProperty(UnmanagedObject, "Format"); }
        }

        /// <summary>
        /// Gets a value of the DecimalPlaces property.
        /// </summary>
        public byte DecimalPlaces
        {
            // Raw byte taken from COM; any special meaning of particular values is left to the
            // caller.
            get { return (byte) AccessReflection.GetProperty(UnmanagedObject, "DecimalPlaces"); }
        }
    }
}
