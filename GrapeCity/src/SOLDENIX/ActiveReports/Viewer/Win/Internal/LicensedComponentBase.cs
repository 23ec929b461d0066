using System;
using Microsoft.Win32;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    /// Product identity is the Guid alone, so Equals and GetHashCode ignore Name and Version.
    /// </summary>
    internal abstract class LicensedComponentBase
    {
        public abstract Guid Guid { get; }
        public abstract string Name { get; }
        public abstract Version Version { get; }

        public override bool Equals( object obj )
        {
            var productInfo = obj as LicensedComponentBase;
            return productInfo != null && Guid == productInfo.Guid;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        /// <summary>
        /// Determines whether product is supposed to be used in 'Designer product level' licenses.
        /// ARv6 - false, ARv7+ - true
        /// </summary>
        public virtual bool AllowLicenseInLibrary
        {
            get
            {
                return false;
            }
        }
    }
}
