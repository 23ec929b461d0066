using GrapeCity.ActiveReports.AR.Printing;
using System;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Contains properties pertaining to how a document gets printed to a printer.
    /// </summary>
    public sealed class PaperSource
    {
        private string _name;
        private PaperSourceKind _kind;

        /// <summary>
        ///Creates a new instance of the PaperSource class.
        /// </summary>
        public PaperSource()
        {
            // The parameterless constructor gives a Custom source with an empty name rather than a
            // null one.
            _kind = PaperSourceKind.Custom;
            _name = "";
        }

        /// <summary>
        ///Creates a new instance of the PaperSource class.
        /// </summary>
        public PaperSource(PaperSourceKind kind, string name)
        {
            _kind = kind;
            _name = name;
        }

        /// <summary>
        /// Gets type of paper source to use for the print job.
        /// </summary>
        public PaperSourceKind Kind
        {
            get
            {
                // Any raw value of 256 or above reports as Custom, so a driver-defined source such
                // as 258 shows Custom here. RawKind still returns 258.
                if ((int)_kind >= 256)
                    return PaperSourceKind.Custom;
                return _kind;
            }
        }

        /// <summary>
        /// Gets or sets type of paper source to use for the print job by its raw integer value.
        /// </summary>
        public int RawKind
        {
            get { return (int)_kind; }
            // The setter has no range check. Any integer is stored, including values with no named
            // member, and Kind then reports them by the 256 rule.
            set { _kind = (PaperSourceKind)value; }
        }

        /// <summary>
        /// Gets or sets name of paper source.
        /// </summary>
        public string SourceName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Returns a representation of the paper source.
        /// </summary>
        public override string ToString()
        {
            // Uses Kind rather than RawKind, so a source with raw value 300 prints as Kind=Custom.
            return "[PaperSource " + this.SourceName + " Kind=" + this.Kind.ToString() + "]";
        }

        /// <summary>
        /// Returns whether this instance of the PaperSource class is equal to the specified object.
        /// </summary>
        public override bool Equals(object obj)
        {
            PaperSource otherPs = obj as PaperSource;
            if (otherPs != null)
            {
                // Compares the raw kind, not Kind, so sources with raw values 257 and 258 are
                // unequal even though both report Custom. The names are compared ordinally and
                // case-sensitively, and two null names count as equal.
                if ((otherPs._kind == this._kind)
                    && (otherPs._name == this._name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance of the PaperSource class.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the raw kind feeds the hash. This stays consistent with Equals, because equal
            // sources always share the same kind. Sources that differ only by name share a hash
            // code.
            return (int)_kind;
        }

        /// <summary>
        /// Returns whether two instances of the PaperSource are equal (overload).
        /// </summary>
        public static bool operator ==(PaperSource x, PaperSource y)
        {
            // This also returns true when both sides are null.
            if (Object.ReferenceEquals(x, y))
                return true;

            // Casting to object makes this a reference check, so it does not call this operator
            // again and recurse.
            if (((object)x == null) || ((object)y == null))
                return false;

            return x.Equals(y);
        }
        /// <summary>
        /// Returns whether two instances of the PaperSource are not equal (overload).
        /// </summary>
        public static bool operator !=(PaperSource x, PaperSource y)
        {
            return !(x == y);
        }
    }
}
