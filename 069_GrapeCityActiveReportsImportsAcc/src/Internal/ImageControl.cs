namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents Unbound Image.
    /// </summary>
    internal class ImageControl : AccessControl, IImageControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged Picture object.</param>
        public ImageControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets an alignment of a picture by default.
        /// </summary>
        public byte PictureAlignment
        {
            // Unboxed as byte, so this returns the raw alignment code and leaves its meaning to
            // the caller.
            get { return (byte) AccessReflection.GetProperty(UnmanagedObject, "PictureAlignment"); }
        }

        /// <summary>
        /// Gets the application's object.
        /// </summary>
        public object Application
        {
            // Returns the raw COM object with no wrapper; the caller decides how long to hold it.
            get { return AccessReflection.GetProperty(UnmanagedObject, "Application"); }
        }

        /// <summary>
        /// Gets the parent object of the control.
        /// </summary>
        public object Parent
        {
            // The parent comes back as an untyped COM object, not as one of the wrapper types.
            get { return AccessReflection.GetProperty(UnmanagedObject, "Parent"); }
        }

        /// <summary>
        /// Sets a value indicating whether an object is selected.
        /// </summary>
        public bool InSelection
        {
            // Write-only: it changes the selection state in the host application and nothing is
            // read back.
            set { AccessReflection.SetProperty(UnmanagedObject, "InSelection", value); }
        }

        /// <summary>
        /// Gets SizeMode of the control.
        /// </summary>
        public byte SizeMode { get { return (byte) AccessReflection.GetProperty(UnmanagedObject, "SizeMode"); } }

        /// <summary>
        /// Gets the picture.
        /// </summary>
        public object Picture { get { return AccessReflection.GetProperty(UnmanagedObject, "Picture"); } }

        /// <summary>
        /// Gets the type of the picture.
        /// </summary>
        public byte PictureType { get { return (byte) AccessReflection.GetProperty(UnmanagedObject, "PictureType"); } }
    }
}
