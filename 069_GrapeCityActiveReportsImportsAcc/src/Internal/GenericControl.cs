using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents the Unmapped Unbound Object.
    /// </summary>
    internal sealed class GenericControl : VisualControlBase, IButtonControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged object.</param>
        public GenericControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets access item name.
        /// </summary>
        public string AccessItemName => UnmanagedObject.GetType().FullName;
    }
}
