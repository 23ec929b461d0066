/*
 * Holds one font's attributes as a mutable value type: name, size, style, decorations, a vertical
 * flag and escapement. The constructor stores all six values unchanged, with no checks. Being a
 * struct, an assignment copies all six, and a setter changes only the copy it is called on. The
 * readonly getters let reads on readonly instances skip defensive copies.
 */
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    internal struct FontDescriptor
    {
        private string name;
        private float size;
        private FontStyle style;
        private TextDecorations decorations;
        private bool isVertical;
        private int escapement;

        /// <summary>
        /// Assigns through the property setters, so all six backing fields are set before the
        /// constructor returns.
        /// </summary>
        public FontDescriptor(string name, float size, FontStyle fs, TextDecorations td, bool vertical, int escapement)
        {
            Name = name;
            Size = size;
            Style = fs;
            Decorations = td;
            IsVertical = vertical;
            Escapement = escapement;
        }

        public string Name
        {
            readonly get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public float Size
        {
            readonly get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public FontStyle Style
        {
            readonly get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        public TextDecorations Decorations
        {
            readonly get
            {
                return decorations;
            }
            set
            {
                decorations = value;
            }
        }

        public bool IsVertical
        {
            readonly get
            {
                return isVertical;
            }
            set
            {
                isVertical = value;
            }
        }

        /// <summary>
        /// Kept as the raw integer passed in, with no range check or unit conversion.
        /// </summary>
        public int Escapement
        {
            readonly get
            {
                return escapement;
            }
            set
            {
                escapement = value;
            }
        }
    }
}
