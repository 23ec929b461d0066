namespace GrapeCity.ActiveReports.BarCodes
{
    using System;
    using System.Text;
    using System.ComponentModel;
    using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Barcode.Resources;

    /// <summary>
    /// Represents of barcode option exception.
    /// </summary>
    [Serializable]
    public class BarCodeException : Exception
    {
        /// <summary>
        /// Error codes which is used by <see cref="BarCodeException"/>.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Required value is not specified.
            /// </summary>
            HaveNoValue = 0,

            /// <summary>
            /// Incorrect value length.
            /// </summary>
            IncorrectValueLength,

            /// <summary>
            /// Contained not enough character.
            /// </summary>
            BadValue,

            /// <summary>
            /// Too big value.
            /// </summary>
            TooBigValue,

            /// <summary>
            /// Code 49 non grouping.
            /// </summary>
            NoMoreGroup,

            /// <summary>
            /// There are invalid parameters. Please check your value.
            /// </summary>
            ParameterError,

            /// <summary>
            /// Composite component non grouping.
            /// </summary>
            NoMoreConnection,

            /// <summary>
            /// Composite component over grouping.
            /// </summary>
            OverConnection,

            /// <summary>
            /// Code 49 grouping number.
            /// </summary>
            Code49GroupNo,

            /// <summary>
            /// PDF417 error level.
            /// </summary>
            PDF417ErrorLevel,

            /// <summary>
            /// PDF417 column.
            /// </summary>
            PDF417Col,

            /// <summary>
            /// PDF417 row.
            /// </summary>
            PDF417Row,

            /// <summary>
            /// QR Code model1, version.
            /// </summary>
            QRCodeModel1Version,

            /// <summary>
            /// QR Code model2, version.
            /// </summary>
            QRCodeModel2Version,

            /// <summary>
            /// QR Code connection.
            /// </summary>
            QRCodeConnectionNo,

            /// <summary>
            /// RSS Expanded Stacked.
            /// </summary>
            RSSExpandedStackedCount,

            /// <summary>
            /// Data matrix, structure no.
            /// </summary>
            DataMatrixStructureNumber,

            /// <summary>
            /// Data matrix, file Id.
            /// </summary>
            DataMatrixFileIdentifier,

            /// <summary>
            /// Micro PDF417 segment index.
            /// </summary>
            MicroPDF417SegmentIndex,

            /// <summary>
            /// Micro PDF417 segment count.
            /// </summary>
            MicroPDF417SegmentCount,

            /// <summary>
            /// Micro PDF417 segment index count.
            /// </summary>
            MicroPDF417SegmentIndexCount,

            /// <summary>
            /// Micro PDF417 file ID.
            /// </summary>
            MicroPDF417FileID,

            /// <summary>
            /// Micro PDF417 compaction mode.
            /// </summary>
            MicroPDF417CompactionMode,

            /// <summary>
            /// Code128 selector error.
            /// </summary>
            Code128Selector,

            /// <summary>
            /// not found character encoding.
            /// </summary>
            NoEncoding,

            /// <summary>
            /// Aztec Error correction.
            /// </summary>
            AztecErrorCorrection,

            /// <summary>
            /// Aztec layers.
            /// </summary>
            AztecLayers,
        }

        /// <summary>
        /// Gets validate error code.
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes) Enum.Parse(typeof (ErrorCodes), Data["ErrorCode"].ToString());

        /// <summary>
        /// Initializes a new instance of the <see cref="BarCodeException"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BarCodeException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarCodeException"/> class.
        /// </summary>
        /// <param name="errorCode"><see cref="ErrorCodes"/></param>
        public BarCodeException(ErrorCodes errorCode)
        {
            // The code is kept in Data as its name, not as a number, and ErrorCode parses it back;
            // an exception built with the parameterless constructor has no entry, so reading
            // ErrorCode or Message on it fails.
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarCodeException"/> class.
        /// </summary>
        /// <param name="errorCode"><see cref="ErrorCodes"/></param>
        /// <param name="messageFormatArgs">Message format argment</param>
        public BarCodeException(ErrorCodes errorCode, params object[] messageFormatArgs)
        {
            // Arguments ride in Data beside the code so Message can format them lazily against the
            // localized text.
            Data["ErrorCode"] = errorCode.ToString();
            // Stored only when this constructor is used, which is what Message tests with Contains
            // before formatting.
            Data["MessageFormattingArguments"] = messageFormatArgs;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarCodeException"/> class.
        /// </summary>
        /// <param name="info">Contains the serialized object data about the exception being thrown.</param>
        /// <param name="context">Contains contextual information about the source or destination.</param>
        protected BarCodeException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            // The text comes from resources keyed by the enum member name, so renaming a member
            // silently drops its localized message.
            get
            {
                // A missing or empty resource falls back to the bare code name, and then no format
                // arguments are applied.
                string str = Resources.ResourceManager.GetString(ErrorCode.ToString());
                if (string.IsNullOrEmpty(str))
                    return ErrorCode.ToString();

                // Only formatted when arguments were given; a resource string holding braces but
                // thrown without arguments is returned as is.
                if (Data.Contains("MessageFormattingArguments"))
                {
                    // string.Format throws if the resource has more placeholders than arguments
                    // were passed.
                    str = string.Format(str, (object[]) Data["MessageFormattingArguments"]);
                }

                return str;
            }
        }
    }

    /// <summary>
    /// Abstract barcode option base
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class BarCodeOptionsBase : ICloneable
    {
        /// <summary>
        /// Default string encoding.
        /// </summary>
        public static readonly Encoding DEFAULT_ENCODING =
            GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;

        /// <summary>
        /// Optional listener; options created on their own have none, and changes then go nowhere.
        /// </summary>
        private Core.Rendering.Internal.IValueChangeable m_Notify;

        /// <summary>
        /// Engines call this right after creating their options so every setter change marks the
        /// engine dirty.
        /// </summary>
        internal void SetNotify(Core.Rendering.Internal.IValueChangeable notify)
        {
            m_Notify = notify;
        }

        /// <summary>
        /// Notify value change.
        /// </summary>
        protected void NotifyChangeValue()
        {
            // Null-conditional so option objects without an owner can still be edited.
            m_Notify?.ChangeValue(this);
        }

        #region ICloneable

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        #endregion // ICloneable

        /// <summary>
        /// Tests whether the specified object is a <see cref="BarCodeOptionsBase"/> and is equivalent to this <see cref="BarCodeOptionsBase"/>.
        /// </summary>
        /// <param name="obj">The object to test.</param>
        /// <returns>true if the object is a <see cref="BarCodeOptionsBase"/> and is equivalent to this BarCodeOptionsBase; false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Equality is by option string, so any two options, even of different classes, that
            // print the same string are equal; two default instances of different types both print
            // empty and compare equal.
            return obj != null && obj.ToString() == ToString();
        }

        /// <summary>
        /// Get hash code.
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, so it hashes the same ToString text.
            return ToString().GetHashCode();
        }
    }
}
