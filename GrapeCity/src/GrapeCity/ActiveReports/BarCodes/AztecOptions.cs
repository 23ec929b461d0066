using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{

    /// <summary>
    /// Represents the options for Aztec Bar Code.
    /// </summary>
    /// <seealso cref="BarCodeOptionsBase" />
    public class AztecOptions : BarCodeOptionsBase
    {
        internal const string ErrorCorrectionPropertyName = "ErrorCorrection";
        internal const string LayersPropertyName = "Layers";
        internal const string EncodingPropertyName = "EncodingCodePage";

        internal const int DEFAULT_ERRORCORRECTION = 33;
        internal const int DEFAULT_LAYERS = 0;

        private int _errorCorrection;
        private int _layers;
        private System.Text.Encoding _encoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="AztecOptions"/> class.
        /// </summary>
        public AztecOptions()
        {
            this._errorCorrection = AztecOptions.DEFAULT_ERRORCORRECTION;
            this._layers = AztecOptions.DEFAULT_LAYERS;
            this._encoding = BarCodeOptionsBase.DEFAULT_ENCODING;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AztecOptions"/> class
        /// from string that represents the properties.
        /// </summary>
        /// <param name="str">The string.</param>
        public AztecOptions(string str) : this()
        {
            if (string.IsNullOrEmpty(str))
                return;

            var props = str.Split(',');

            foreach (var prp in props)
            {
                int idx = -1;

                // Each key is tested with separate ifs rather than else-if, so an entry containing
                // more than one key name is parsed once for each key it contains.
                if ((idx = prp.IndexOf(AztecOptions.ErrorCorrectionPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    // Values are parsed without the setter range checks, so ErrorCorrection
                    // outside 5..95 or Layers outside -4..32 can be loaded from text.
                    this._errorCorrection = int.Parse(prp.Substring(idx + AztecOptions.ErrorCorrectionPropertyName.Length + 1));
                }
                if ((idx = prp.IndexOf(AztecOptions.LayersPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    this._layers = int.Parse(prp.Substring(idx + AztecOptions.LayersPropertyName.Length + 1));
                }
                if ((idx = prp.IndexOf(AztecOptions.EncodingPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    this._encoding = System.Text.Encoding.GetEncoding(int.Parse(prp.Substring(idx + AztecOptions.EncodingPropertyName.Length + 1)));
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the error correction level or symbol size.
        /// </summary>
        [DefaultValue(33), NotifyParentProperty(true)]
        public int ErrorCorrection
        {
            get { return this._errorCorrection; }
            set
            {
                if ( this._errorCorrection == value)
                    return;

                // The valid range is 5..95, and the default 33 lies inside it.
                if (value < 5 || value > 95)
                    throw new BarCodeException(BarCodeException.ErrorCodes.AztecErrorCorrection);

                this._errorCorrection = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the symbol’s structure format and size.
        /// </summary>
        [DefaultValue(0), NotifyParentProperty(true)]
        public int Layers
        {
            get { return this._layers; }
            set
            {
                if (this._layers == value)
                    return;

                // Layers may be negative down to -4; 0 is the default and is omitted from the text
                // form.
                if (value < -4 || value > 32)
                    throw new BarCodeException(BarCodeException.ErrorCodes.AztecLayers);

                this._layers = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the Encoding CodePage used to encode byte data.
        /// </summary>
        [DefaultValue(65001), NotifyParentProperty(true)]
        public int EncodingCodePage
        {
            get { return this._encoding.CodePage; }
            set
            {
                if (this._encoding.CodePage == value)
                    return;

                this._encoding = System.Text.Encoding.GetEncoding(value);
                this.NotifyChangeValue();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal System.Text.Encoding Encoding
        {
            get { return this._encoding; }
            set
            {
                if (value == null && this._encoding.CodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage)
                    return;

                if (value != null && this._encoding.CodePage == value.CodePage)
                    return;

                // A null encoding resets to the default code page instead of storing null, because
                // CodePage is read from this field everywhere else.
                this._encoding = value ?? BarCodeOptionsBase.DEFAULT_ENCODING;
                this.NotifyChangeValue();
            }
        }
        #endregion

        /// <summary>
        /// Returns the string representation of this instance with specified values.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // At defaults ErrorCorrection=33, Layers=0 and the default code page give an empty
            // text form.
            if (this._errorCorrection == AztecOptions.DEFAULT_ERRORCORRECTION &&
                    this._layers == AztecOptions.DEFAULT_LAYERS &&
                    this._encoding.CodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage)
            {
                return string.Empty;
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (this._errorCorrection != AztecOptions.DEFAULT_ERRORCORRECTION)
            {
                result.AppendFormat(", {0}={1}", ErrorCorrectionPropertyName, this._errorCorrection);
            }

            if (this._layers != AztecOptions.DEFAULT_LAYERS)
            {
                result.AppendFormat(", {0}={1}", LayersPropertyName, this._layers);
            }

            if (this._encoding.CodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage)
            {
                result.AppendFormat(", {0}={1}", EncodingPropertyName, this._encoding.CodePage);
            }

            // The StringBuilder starts with ", " from the first appended entry; the early return
            // guarantees at least one entry, so removing two characters is always valid.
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
        /// Creates new AztecOptions copying the properties from the current one.
        /// </summary>
        /// <returns>The cloned instance of AztecOptions class.</returns>
        public override object Clone()
        {
            // Layers is copied before EncodingCodePage; each setter validates independently, so
            // the order matters only in that the first setter to throw stops the copy.
            return new AztecOptions() 
            { 
                ErrorCorrection = this.ErrorCorrection, 
                Layers = this.Layers, 
                EncodingCodePage = this.EncodingCodePage 
            };
        }
    }
}
