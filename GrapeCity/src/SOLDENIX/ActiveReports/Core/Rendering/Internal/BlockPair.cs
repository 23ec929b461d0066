/*
 * Holds one block's data bytes together with its error-correction bytes as a read-only pair; the
 * constructor stores both references unchecked, so either property returns null if null was
 * passed.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    
    internal sealed class BlockPair {
        
        private ByteBlock dataBytes;
        
        private ByteBlock errorCorrectionBytes;
        
        public ByteBlock DataBytes {
            get {
                return this.dataBytes;
            }
        }
        
        public ByteBlock ErrorCorrectionBytes {
            get {
                return this.errorCorrectionBytes;
            }
        }
        
        internal BlockPair(ByteBlock dataBytes, ByteBlock errorCorrectionBytes) {
            this.dataBytes = dataBytes;
            this.errorCorrectionBytes = errorCorrectionBytes;
        }
    }
}
