/*
 * Event data pairing a MarginType with a float value, both fixed by the constructor in readonly
 * fields.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    /// <summary>
    /// Summary description for MarginChangedEventArgs.
    /// </summary>
    internal sealed class MarginChangedEventArgs : EventArgs
    {
        readonly MarginType MarginType;
        readonly float Value;

        public MarginChangedEventArgs(MarginType whichMargin, float value)
        {
            this.MarginType = whichMargin;
            this.Value = value;
        }
    }
}
