using System;

using System.Text.Json;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Text decoration flags; each is nullable, so null means not set rather than off.
    /// </summary>
    public class _TextDecorationOption : _Option, ITextDecorationOption, GrapeCity.DataVisualization.Chart.IEquatable<ITextDecorationOption>
    {
        /// <summary>
        /// Field a backs overline, b backs lineThrough and c backs underline, which is not the
        /// order of the properties.
        /// </summary>
        private bool? a = null;
        private bool? b = null;
        private bool? c = null;
        // Property: underline

        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool? underline
        {
            set
            {
                if (this.c != value)
                {
                    this.c = value;
                }
            } // End of property set underline
            get
            {
                return this.c;
            } // End of property get underline
        } // End of Property underline

        // Property: overline

        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool? overline
        {
            set
            {
                if (this.a != value)
                {
                    this.a = value;
                }
            } // End of property set overline
            get
            {
                return this.a;
            } // End of property get overline
        } // End of Property overline

        // Property: lineThrough

        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool? lineThrough
        {
            set
            {
                if (this.b != value)
                {
                    this.b = value;
                }
            } // End of property set lineThrough
            get
            {
                return this.b;
            } // End of property get lineThrough
        } // End of Property lineThrough

        //Constructor public TextDecorationOption
        /// <summary>
        /// Constructs a textDecoration option class.
        /// </summary>
        public _TextDecorationOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Fields are reset to null before reading JSON, so any flag missing from the element
            // stays unset.
            this.a = null;
            this.b = null;
            this.c = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_TextDecorationOption>(this, option, null);
            }
        } // End of constructor TextDecorationOption

        /// <summary>
        /// Equal when all three flags match, with null equal only to null, so an unset flag differs
        /// from an explicit false.
        /// </summary>
        public bool equalsWith(ITextDecorationOption other)
        {
            // A null other is never equal, even when every flag here is null.
            if (other == null)
            {
                return false;
            }
            // The same instance is equal to itself without comparing the flags.
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return this.overline == other.overline
                && this.lineThrough == other.lineThrough
                && this.underline == other.underline;
        }
    } // End of class TextDecorationOption
} // End of namespace GrapeCity.DataVisualization.Options
