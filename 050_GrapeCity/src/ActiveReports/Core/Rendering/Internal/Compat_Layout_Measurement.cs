/*
 * Two immutable value types carry layout data: which interactive features the output device
 * supports, and the result of measuring text against a bounding box.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct InteractivityCaps
    {
        public readonly bool SupportsInteractivity;
        public readonly bool SupportsInteractiveSorting;
        public readonly bool SupportsInteractiveParameters;

        public InteractivityCaps(bool supportsInteractivity, bool supportsInteractiveSorting, bool supportInteractiveParameters) {
            SupportsInteractivity = supportsInteractivity;
            SupportsInteractiveSorting = supportsInteractiveSorting;
            SupportsInteractiveParameters = supportInteractiveParameters;
        }
    }

    internal struct TextMeasurement
    {
        /// <summary>
        /// Width and Height are the rounded-up outer size, including margins and borders.
        /// CharactersFitted and LinesFilled come from the text measurer.
        /// </summary>
        public readonly int Width;
        public readonly int Height;
        public readonly int CharactersFitted;
        public readonly int LinesFilled;
        /// <summary>
        /// ShrinkToFitter accepts a font size only when Fitted is true, Height is within the box
        /// and LinesFilled reaches the required count.
        /// </summary>
        public readonly bool Fitted;

        public TextMeasurement(int width, int height, int charactersFitted, int linesFilled, bool fitted) {
            Width = width;
            Height = height;
            CharactersFitted = charactersFitted;
            LinesFilled = linesFilled;
            Fitted = fitted;
        }
    }
}
