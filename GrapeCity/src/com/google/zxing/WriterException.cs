namespace com.google.zxing {
    using System;
    
    /// <summary>
    /// Indicates that barcode contents cannot be encoded in a format.
    /// </summary>
    [Serializable()]
    internal sealed class WriterException : Exception {
        
        /// <summary>
        /// Carries no message, so the base Exception supplies its default text.
        /// </summary>
        public WriterException() {
        }
        
        public WriterException(string message) : 
                base(message) {
        }
    }
}
