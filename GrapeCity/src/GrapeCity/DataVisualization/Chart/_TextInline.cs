/*
 * Pairs a piece of text with a size and a location; location is not set by the constructor and has
 * to be assigned separately.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextInline
    {
        private string _text;
        public string text
        {
            get => _text;
            set => _text = value;
        }

        private ISize _size;
        public ISize size
        {
            get => _size;
            set => _size = value;
        }

        private IPoint _location;
        public IPoint location
        {
            get => _location;
            set => _location = value;
        }

        /// <summary>
        /// The constructor leaves location null until a caller assigns it.
        /// </summary>
        public _TextInline(string text, ISize size)
        {
            this.text = text;
            this.size = size;
        }
    }
}
