/*
 * Carries a text value and its alignment as one settable pair.
 */
namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    public class DelayedStringUpdated
    {
        public StringAlignmentEx Alignment { get; set; }
        public string Value { get; set; }
    }
}
