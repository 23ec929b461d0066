using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Capabilities for data transfer in clipboard.
    /// </summary>
    public struct CompositionCapabilities
    {
        /// <summary>
        /// Immutable; a default instance has both flags false, unlike the one-argument constructor,
        /// which sets supportsOthersFormats to true.
        /// </summary>
        private readonly bool canAccept;
        private readonly bool supportsOthersFormats;

        /// <inheritdoc cref="CanAccept"/>
        public CompositionCapabilities(bool canAccept) : this(canAccept, true)
        {
        }

        /// <inheritdoc cref="CanAccept"/>
        /// <param name="supportsOthersFormats">Is supports others format</param>
        public CompositionCapabilities(bool canAccept, bool supportsOthersFormats)
        {
            this.canAccept = canAccept;
            this.supportsOthersFormats = supportsOthersFormats;
        }

        /// <summary>
        /// Whether the data can be accepted.
        /// </summary>
        public bool CanAccept => canAccept;

        /// <summary>
        /// Supports others formats
        /// </summary>
        public bool SupportsOtherFormats => supportsOthersFormats;

        /// <summary>
        /// Lets the value be tested directly as a bool; only CanAccept counts, and
        /// SupportsOtherFormats is ignored.
        /// </summary>
        public static implicit operator bool(CompositionCapabilities capabilties)
        {
            return capabilties.CanAccept;
        }
    }
}
