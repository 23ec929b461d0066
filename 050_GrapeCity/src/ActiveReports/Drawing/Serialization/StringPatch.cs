using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    /// <summary>
    /// Text, format, transform and bounds describing replacement content for a patchable string.
    /// </summary>
    public class StringPatch
    {
        internal StringPatch(string text, StringFormatEx format, System.Numerics.Matrix3x2 transform, RectangleF bounds)
        {
            Text = text;
            Format = format;
            Transform = transform;
            Bounds = bounds;
        }

        public string Text { get; }
        public StringFormatEx Format { get; }
        public System.Numerics.Matrix3x2 Transform { get; }
        public RectangleF Bounds { get; }
    }
}
