using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{

    /// <summary>
    /// Represents the options for GS1 Composite Bar Code.
    /// </summary>
    /// <seealso cref="GS1CompositeType" />
    public class GS1CompositeOptions : BarCodeOptionsBase
    {
        private const string Option_Type = "Type";
        private const string Option_Value = "Value";

        internal const char FNC1 = '\u2000'; // Unicode Character “EN QUAD” (U+2000)

        private GS1CompositeType _type;
        private string _value = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GS1CompositeOptions" /> class.
        /// </summary>
        public GS1CompositeOptions() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GS1CompositeOptions" /> class from the specified string.
        /// </summary>
        /// <param name="str">The string.</param>
        public GS1CompositeOptions(string str) : this()
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            var opts = str.Split(',');

            foreach (var opt in opts)
            {
                int idx = -1;

                // Keys are matched with culture-sensitive, case-sensitive comparison, unlike the
                // other option classes, which ignore case. "Type" is tested first, so a Value
                // entry whose text contains "Type" is read as a type.
                if ((idx = opt.IndexOf(Option_Type, StringComparison.InvariantCulture)) >= 0)
                {
                    this._type = (GS1CompositeType)Enum.Parse(typeof(GS1CompositeType),
                            opt.Substring(idx + Option_Type.Length + 1), true);
                }
                else if ((idx = opt.IndexOf(Option_Value, StringComparison.InvariantCulture)) >= 0)
                {
                    // The value is cut at commas by the split above, so a value that contained a
                    // comma is truncated when read back.
                    this._value = opt.Substring(idx + Option_Value.Length + 1);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GS1CompositeOptions" /> class with a specified composite type and composite value.
        /// </summary>
        /// <param name="type">The composite type.</param>
        /// <param name="value">The composite value.</param>
        public GS1CompositeOptions(GS1CompositeType type, string value) : this()
        {
            this._type = type;
            // A null value is stored as empty so ToString and IsNullOrEmpty checks treat it the
            // same as no value.
            this._value = value ?? string.Empty;
        }

        /// <summary>
        /// Gets or sets type of GS1 Composite Bar Code.
        /// </summary>
        [DefaultValue(GS1CompositeType.None)]
        [NotifyParentProperty(true)]
        public GS1CompositeType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                if (this._type != value)
                {
                    this._type = value;
                    this.NotifyChangeValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets GS1 Composite Bar Code value.
        /// </summary>
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Unlike the constructor, this setter stores null as given; ToString treats null
                // and empty alike, so such an instance still prints as the default.
                if (this._value != value)
                {
                    this._value = value;
                    this.NotifyChangeValue();
                }
            }
        }

        /// <summary>
        /// Returns the string representation of this instance with specified values.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Both parts are at their defaults, so the text form is empty.
            if (this._type == GS1CompositeType.None && string.IsNullOrEmpty(this._value))
            {
                return string.Empty;
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (this._type != GS1CompositeType.None)
            {
                result.AppendFormat(", {0}={1}", Option_Type, this._type);
            }

            if (!string.IsNullOrEmpty(this._value))
            {
                result.AppendFormat(", {0}={1}", Option_Value, this._value);
            }

            // Drops the leading ", " from the first entry; the guard above ensures at least one
            // entry was appended.
            result.Remove(0, 2);

            return result.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj != null && obj.ToString() == this.ToString();
        }

        /// <summary>
        /// Creates new GS1CompositeOptions copying the properties from the current one.
        /// </summary>
        /// <returns>The cloned instance of GS1CompositeOptions class.</returns>
        public override object Clone()
        {
            return new GS1CompositeOptions()
            {
                Type = this.Type,
                Value = this.Value
            };
        }
    }
}
