using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Drawing
{
    /// <summary>
    /// Represents information about custom message to be rendered.
    /// </summary>
    public class EvalMessageInfo
    {
        /// <summary>
        /// Gets message text.
        /// </summary>
        public readonly string Text;
        /// <summary>
        /// Gets whether message position should respect page margins.
        /// </summary>
        public readonly bool IncludePageMargins;
        /// <summary>
        /// Message position.
        /// </summary>
        public readonly EvalPosition Position;
        /// <summary>
        /// Message font.
        /// </summary>
        internal readonly FontInfo Font;

        /// <summary>
        /// The font can only be supplied through this internal constructor; the public constructor
        /// leaves Font null.
        /// </summary>
        internal EvalMessageInfo(string text, bool includePageMargins, EvalPosition position, FontInfo font) : this(text, includePageMargins, position) { Font = font; }
        /// <summary>
        /// Initializes a new instance of the <see cref="EvalMessageInfo"/> class.
        /// </summary>
        /// <param name="text">Message text.</param>
        /// <param name="includePageMargins">Whether message position should respect page margins.</param>
        /// <param name="position">Message position.</param>
        public EvalMessageInfo(string text, bool includePageMargins, EvalPosition position) {
            // Text is stored as given, with no null check.
            this.Text = text;
            this.IncludePageMargins = includePageMargins;
            this.Position = position;
        }
    }
}
