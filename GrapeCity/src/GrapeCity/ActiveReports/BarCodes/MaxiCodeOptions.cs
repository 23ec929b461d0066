using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{

    /// <summary>
    /// Represents the options for MaxiCode Bar Code.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.BarCodes.MaxiCodeMode" />
    public class MaxiCodeOptions : BarCodeOptionsBase
    {
        /// <summary>
        /// Gets or sets the symbol's Mode (1 to 6) as defined by the standard.
        /// </summary>
        [DefaultValue(MaxiCodeMode.Mode4), NotifyParentProperty(true)]
        public MaxiCodeMode Mode
        {
            get { return this._mode; }
            set
            {
                if (this._mode == value)
                    return;

                this._mode = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxiCodeOptions"/> class.
        /// </summary>
        public MaxiCodeOptions()
        {
            this._mode = MaxiCodeMode.Mode4;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxiCodeOptions"/> class from string.
        /// </summary>
        /// <param name="str">The string.</param>
        public MaxiCodeOptions(string str) : this()
        {
            if ( string.IsNullOrEmpty(str))
                return;

            // Only the form "Mode=<name>" is read, with the key in any case; anything else,
            // including "Mode=" with no name, keeps Mode4.
            if (str.Length > 5 && str.StartsWith("Mode=", StringComparison.OrdinalIgnoreCase))
            {
                this._mode = (MaxiCodeMode)Enum.Parse(typeof(MaxiCodeMode), str.Substring(5), true);
            }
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
        /// Returns the string representation of this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Mode4 is the default, so it is written as an empty string and reads back as Mode4.
            if (this.Mode == MaxiCodeMode.Mode4)
                return string.Empty;

            return "Mode=" + this.Mode.ToString();
        }

        /// <summary>
        /// Creates new MaxiCodeOptions copying the properties from the current one.
        /// </summary>
        /// <returns>The cloned instance of MaxiCodeOptions class.</returns>
        public override object Clone()
        {
            // The trailing comma in the initializer is allowed by C# and has no effect.
            return new MaxiCodeOptions() 
            {
                Mode = this.Mode,
            };
        }

        private MaxiCodeMode _mode;
    }
}
