/*
 * Wraps a Guid as a typed id that travels as a short text token. ToString writes the 16 bytes as
 * Base64, strips the padding and replaces two characters, and Parse and the implicit string
 * conversion reverse that. Equality and hashing come from the Guid alone.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Web.Viewer.Implementation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct Id<T>
    {
        private readonly Guid _id;

        public static Id<T> New()
        {
            return new Id<T>(Guid.NewGuid());
        }

        private Id(Guid id)
        {
            _id = id;
        }

        public override string ToString()
        {
            return Convert.ToBase64String(_id.ToByteArray())
                .TrimEnd('=').Replace('/', '-').Replace('+', '_');
        }

        public static Id<T> Parse(string src)
        {
            // A 16-byte Guid always encodes to 24 Base64 characters ending in two '=' signs, so
            // the 22-character token gets them back. Malformed input makes FromBase64String or the
            // Guid constructor throw.
            return new Id<T>(new Guid(Convert.FromBase64String(src.Replace('-', '/').Replace('_', '+') + "==")));
        }
        
        public override bool Equals(object obj)
        {
            return obj is Id<T> id && _id.Equals(id._id);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static implicit operator Id<T>(string str) => Parse(str);
    }
}
