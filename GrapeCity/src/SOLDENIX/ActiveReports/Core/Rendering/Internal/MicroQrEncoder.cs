/*
 * Turns a string into a Micro QR symbol matrix. encode rejects null or empty text and picks the
 * error-correction level and version from the optional hints. It then runs
 * MicroQrEncoderCore.encode on a fresh EncoderState and returns that state's Matrix. Without hints
 * the level is Low and the version stays -1. ChooseVersion finds a version by probing 1 to 4 with
 * MicroQrEncoderCore.amlb.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using com.google.zxing;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.BarCodes;
    
    internal sealed class MicroQrEncoder {
        
        private sealed class CharRangeFilter {
            
            public int min;
            
            public int max;
            
            internal bool IsInRange(char value) {
                return ((value >= this.min) 
                            && (value <= this.max));
            }
        }
        
        public ByteMatrix encode(string contents) {
            return this.encode(contents, ((Hashtable)(null)));
        }
        
        public ByteMatrix encode(string contents, Hashtable hints) {
            if (string.IsNullOrEmpty(contents)) {
                throw new ArgumentException("Found empty contents");
            }
            ErrorCorrectionLevel level = ErrorCorrectionLevel.Low;
            int version = -1;
            if ((hints != null)) {
                // When hints are given, both the error-correction and the version entries must be
                // present, since unboxing a missing entry throws; any level other than M or Q
                // leaves Low.
                MicroQRCodeErrorLevel requestedLevel = ((MicroQRCodeErrorLevel)(hints[EncodeHintType.ERROR_CORRECTION]));
                if ((requestedLevel == MicroQRCodeErrorLevel.M)) {
                    level = ErrorCorrectionLevel.Medium;
                }
                if ((requestedLevel == MicroQRCodeErrorLevel.Q)) {
                    level = ErrorCorrectionLevel.Quartile;
                }
                int requestedVersion = ((int)(hints[EncodeHintType.MICROQRCODE_VERSION]));
                // A requested version of -1 triggers the automatic choice; any other value is
                // passed through unchecked.
                version = ((requestedVersion != -1) ? requestedVersion : ChooseVersion(contents, level, hints));
            }
            EncoderState state = new EncoderState();
            MicroQrEncoderCore.encode(contents, level, hints, state, version);
            return state.Matrix;
        }
        
        /// <summary>
        /// Lazily yields the characters of text that lie between min and max inclusive.
        /// </summary>
        private static IEnumerable<char> SelectInRange(string text, int min, int max) {
            MicroQrEncoder.CharRangeFilter filter = new MicroQrEncoder.CharRangeFilter();
            filter.min = min;
            filter.max = max;
            return text.Where(filter.IsInRange);
        }
        
        internal static int ChooseVersion(string contents, ErrorCorrectionLevel level, Hashtable hints) {
            EncoderState state = new EncoderState();
            for (int version = 1; (version < 5); version++) {
                try {
                    // Any exception counts as the content not fitting this version, so the next
                    // one is tried; the first version that succeeds is returned, and 0 if none of
                    // 1 to 4 does.
                    MicroQrEncoderCore.amlb(contents, level, state, version, hints);
                }
                catch (Exception ) {
                    continue;
                }
                return version;
            }
            return 0;
        }
    }
}
