/*
 * Immutable event data naming a corner and whether rounding is enabled for it; both values are
 * fixed when the object is constructed.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    internal sealed class CornerRoundingHandlerEventArgs : EventArgs
    {
        private readonly CornerType _cornerType;
        private readonly bool _enabled;

        public CornerRoundingHandlerEventArgs(CornerType cornerType, bool enabled)
        {
            _cornerType = cornerType;
            _enabled = enabled;
        }

        public CornerType CornerType => _cornerType;

        public bool Enabled => _enabled;
    }
}
