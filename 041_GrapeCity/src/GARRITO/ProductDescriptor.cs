/*
 * Describes a product and decides whether a component license fits it. A license whose version
 * number, as computed by Crypto.VersionToNumber, is zero fits every version; otherwise the number
 * must equal the product's.
 */
using System;

namespace GARRITO
{
    internal abstract class ProductDescriptor
    {
        public abstract string ProductName { get; }
        public abstract string Code { get; }
        public abstract Guid Guid { get; }
        public abstract Version Version { get; }

        /// <summary>
        /// Get whether this product accepts one license.
        /// </summary>
        /// <param name="license">Component license</param>
        public virtual bool Accepts(SA3ComponentLicense license)
        {
            if (Crypto.VersionToNumber(license.Version) == 0 || 
                Crypto.VersionToNumber(license.Version) == Crypto.VersionToNumber(this.Version))
            {
                return true;
            }
            return false;
        }
    }
}
