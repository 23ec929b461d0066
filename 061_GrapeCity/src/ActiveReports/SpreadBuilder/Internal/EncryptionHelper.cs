/*
 * Encrypts a BIFF8 workbook stream in place with RC4, rekeying every 1024 bytes from a password
 * and a 16-byte salt. GetRC4Key hashes the password and salt with the nested MD5 implementation
 * and mixes in a block number to make each 16-byte key, and Rc4Cipher turns a key into a
 * keystream. Biff8Encryptor walks the stream record by record and runs every byte through the
 * cipher, so the keystream stays aligned with stream offsets. It writes back only the record
 * bodies that ShouldEncryptRecord allows. GenerateVerifier uses the same cipher to produce an
 * encrypted verifier and verifier hash from a key.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security.Cryptography;
using GrapeCity.SpreadBuilder;
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal {
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class EncryptionHelper {
        /// <summary>
        /// Returns false only for FilePass, InterfaceHdr and BofBiff8, so those record bodies are
        /// left as they were; every other record id returns true. Biff8Encryptor still advances the
        /// cipher over the skipped bodies, so this choice affects what is written back, not the
        /// keystream position.
        /// </summary>
        internal static bool ShouldEncryptRecord ( BiffRecordID recordId ) {
            if ( recordId == BiffRecordID.FilePass || recordId == BiffRecordID.InterfaceHdr || recordId == BiffRecordID.BofBiff8 )
                return false;
            return true;
        }

        /// <summary>
        /// Fills the verifier with key.Length bytes from PasswordEncryptor.GenerateRandomBytes,
        /// then hashes and encrypts it with a single Rc4Cipher keyed by key.
        /// </summary>
        public static void GenerateVerifier ( byte[] key, out byte[] verifier, out byte[] verifierHash ) {
            verifier = PasswordEncryptor.GenerateRandomBytes ( key.Length );

            // The hash is taken before encryption, so verifierHash is the MD5 of the unencrypted
            // verifier; moving this after the cipher step would hash ciphertext instead.
            verifierHash = ComputeMd5Hash ( verifier );

            Rc4Cipher rc4crypto = new Rc4Cipher ();
            rc4crypto.InitializeKey ( key );
            verifier = rc4crypto.ProcessBytes ( verifier );
            // Continues the same keystream, so the hash is XORed with the bytes that follow the
            // verifier's; anything decrypting the pair must reuse this key and this order, and
            // reinitialising between the two calls would change the encrypted hash.
            verifierHash = rc4crypto.ProcessBytes ( verifierHash );

        }

        /// <summary>
        /// Thin wrapper over the nested MD5; the result is always 16 bytes, the four registers
        /// written out.
        /// </summary>
        internal static byte[] ComputeMd5Hash ( byte[] data ) {
            return Md5Hasher.ComputeMD5 ( data );
        }

        /// <summary>
        /// Derives the 16-byte RC4 key for one block. The password is encoded as UTF-16
        /// little-endian and hashed, and the first 5 hash bytes are joined with the salt. That
        /// 21-byte unit is repeated 16 times and hashed, and the first 5 bytes of that hash plus
        /// the 4-byte block number are hashed again to give the key. Only the last step depends on
        /// blockNo, so consecutive blocks share the first two hashes.
        /// </summary>
        public static byte[] GetRC4Key ( byte[] salt, string password, uint blockNo ) {
            byte[] pwHash = ComputeMd5Hash ( Encoding.Unicode.GetBytes ( password ) );

            // The size assumes a 16-byte salt: a longer salt makes the salt copy below throw
            // ArgumentException, and a shorter one leaves zero bytes at the end of the unit.
            byte[] first5PwBytes = new byte[21];  //21 = first5PwBytes (5 bytes) + salt(16 bytes)  

            Array.Copy ( pwHash, 0, first5PwBytes, 0, 5 );
            Array.Copy ( salt, 0, first5PwBytes, 5, salt.Length );

            // 336 = 16 × 21: the loop writes the 21-byte unit at offsets 0, 21, 42 … 315, which
            // fills the buffer exactly.
            byte[] firstHash = new byte[336];
            for ( int i = 0; i < 16; i++ )
                first5PwBytes.CopyTo ( firstHash, first5PwBytes.Length * i );

            firstHash = ComputeMd5Hash ( firstHash );

            byte[] dataBytes = new byte[9];//9 = firstHash(5) + BlockId(4)
            Array.Copy ( firstHash, dataBytes, 5 );
            // BitConverter uses the platform's byte order, so on a little-endian machine block 1
            // is appended as 01 00 00 00.
            Array.Copy ( BitConverter.GetBytes ( blockNo ), 0, dataBytes, 5, 4 );

            return ComputeMd5Hash ( dataBytes );
        }
          
        /// <summary>
        /// Self-contained MD5. DigestData splits the input into 64-byte blocks and ProcessBuffer
        /// updates four 32-bit registers for each block. FinalizeDigest then adds the padding and
        /// bit length and emits the registers as 16 little-endian bytes.
        /// </summary>
        private static class Md5Hasher {
            /// <summary>
            /// Starting values of the four registers; every digest begins from these.
            /// </summary>
            const uint InitState0 = 0x67452301;
            const uint InitState1 = 0xefcdab89;
            const uint InitState2 = 0x98badcfe;
            const uint InitState3 = 0x10325476;
            /// <summary>
            /// Rotation amounts: the first digit is the round (1 to 4) and the second is the
            /// position within each group of four steps, as ProcessBuffer uses them.
            /// </summary>
            const int S11 = 7;
            const int S12 = 12;
            const int S13 = 17;
            const int S14 = 22;
            const int S21 = 5;
            const int S22 = 9;
            const int S23 = 14;
            const int S24 = 20;
            const int S31 = 4;
            const int S32 = 11;
            const int S33 = 16;
            const int S34 = 23;
            const int S41 = 6;
            const int S42 = 10;
            const int S43 = 15;
            const int S44 = 21;
            /// <summary>
            /// Additive constants for the 64 steps, consumed in order from T01 through T64 by
            /// ProcessBuffer.
            /// </summary>
            const uint T01 = 0xd76aa478;
            const uint T02 = 0xe8c7b756;
            const uint T03 = 0x242070db;
            const uint T04 = 0xc1bdceee;
            const uint T05 = 0xf57c0faf;
            const uint T06 = 0x4787c62a;
            const uint T07 = 0xa8304613;
            const uint T08 = 0xfd469501;
            const uint T09 = 0x698098d8;
            const uint T10 = 0x8b44f7af;
            const uint T11 = 0xffff5bb1;
            const uint T12 = 0x895cd7be;
            const uint T13 = 0x6b901122;
            const uint T14 = 0xfd987193;
            const uint T15 = 0xa679438e;
            const uint T16 = 0x49b40821;
            const uint T17 = 0xf61e2562;
            const uint T18 = 0xc040b340;
            const uint T19 = 0x265e5a51;
            const uint T20 = 0xe9b6c7aa;
            const uint T21 = 0xd62f105d;
            const uint T22 = 0x02441453;
            const uint T23 = 0xd8a1e681;
            const uint T24 = 0xe7d3fbc8;
            const uint T25 = 0x21e1cde6;
            const uint T26 = 0xc33707d6;
            const uint T27 = 0xf4d50d87;
            const uint T28 = 0x455a14ed;
            const uint T29 = 0xa9e3e905;
            const uint T30 = 0xfcefa3f8;
            const uint T31 = 0x676f02d9;
            const uint T32 = 0x8d2a4c8a;
            const uint T33 = 0xfffa3942;
            const uint T34 = 0x8771f681;
            const uint T35 = 0x6d9d6122;
            const uint T36 = 0xfde5380c;
            const uint T37 = 0xa4beea44;
            const uint T38 = 0x4bdecfa9;
            const uint T39 = 0xf6bb4b60;
            const uint T40 = 0xbebfbc70;
            const uint T41 = 0x289b7ec6;
            const uint T42 = 0xeaa127fa;
            const uint T43 = 0xd4ef3085;
            const uint T44 = 0x04881d05;
            const uint T45 = 0xd9d4d039;
            const uint T46 = 0xe6db99e5;
            const uint T47 = 0x1fa27cf8;
            const uint T48 = 0xc4ac5665;
            const uint T49 = 0xf4292244;
            const uint T50 = 0x432aff97;
            const uint T51 = 0xab9423a7;
            const uint T52 = 0xfc93a039;
            const uint T53 = 0x655b59c3;
            const uint T54 = 0x8f0ccc92;
            const uint T55 = 0xffeff47d;
            const uint T56 = 0x85845dd1;
            const uint T57 = 0x6fa87e4f;
            const uint T58 = 0xfe2ce6e0;
            const uint T59 = 0xa3014314;
            const uint T60 = 0x4e0811a1;
            const uint T61 = 0xf7537e82;
            const uint T62 = 0xbd3af235;
            const uint T63 = 0x2ad7d2bb;
            const uint T64 = 0xeb86d391;
            const int BlockSize = 64;

            public static byte[] ComputeMD5 ( byte[] stream ) {
                return DigestData ( stream, ProcessBuffer );
            }

            /// <summary>
            /// Feeds whole 64-byte blocks to func as they are copied and leaves a final partial
            /// block of 0 to 63 bytes in block for FinalizeDigest. With 100 bytes, the first pass
            /// processes 64 bytes and adds 512 to bitLen. The second pass copies 36 bytes without
            /// processing them, raises bitLen to 800, and ends the loop because 36 is not 64. Empty
            /// input breaks at once with buffLen 0.
            /// </summary>
            private static byte[] DigestData ( byte[] data, Func<Md5State, byte[], Md5State> func ) {
                if ( data == null ) {
                    throw new ArgumentNullException ( "data" );
                }
                Md5State state = new Md5State ( InitState0, InitState1, InitState2, InitState3 );
                ulong bitLen = 0;
                int buffLen;
                byte[] block = new byte[BlockSize];

                int offset = 0;

                do {
                    buffLen = Math.Min ( data.Length - offset, BlockSize );
                    // Reached when the length is an exact multiple of 64, including zero. block
                    // still holds the previous block's bytes, but with bufLen 0 FinalizeDigest
                    // overwrites all 64 of them.
                    if ( buffLen == 0 )
                        break;
                    Array.Copy ( data, offset, block, 0, buffLen );
                    offset += buffLen;
                    if ( buffLen == BlockSize ) {
                        state = func ( state, block );
                    }
                    // At most 512 is added per pass, so the shift cannot overflow.
                    bitLen += ( uint ) ( buffLen << 3 );
                } while ( buffLen == BlockSize );

                return FinalizeDigest ( state, buffLen, block, bitLen, func );

            }

            /// <summary>
            /// Pads the tail as MD5 requires: a 0x80 byte right after the data, zeros to the end of
            /// the block, and the message length in bits as a little-endian 64-bit value in bytes
            /// 56 to 63. When 56 or more data bytes remain (say 60), the length does not fit. The
            /// padded block is then processed first, followed by a second, all-zero block that
            /// carries only the length.
            /// </summary>
            private static byte[] FinalizeDigest ( Md5State state, int bufLen, byte[] block, ulong bitLen, Func<Md5State, byte[], Md5State> func ) {

                for ( int i = bufLen; i < BlockSize; i++ ) {
                    block[i] = i == bufLen ? ( byte ) 128 : ( byte ) 0;
                }

                byte[] bitLen_le = ConvertToBytes ( new uint[2] { ( uint ) ( bitLen & 0xffffffff ),
                                                ( uint ) ( bitLen >> 32 & 0xffffffff)});

                if ( bufLen < 56 ) {
                    bitLen_le.CopyTo ( block, 56 );
                    state = func ( state, block );
                } else {
                    state = func ( state, block );
                    Array.Clear ( block, 0, BlockSize );
                    bitLen_le.CopyTo ( block, 56 );
                    state = func ( state, block );
                }
                // Registers are emitted A, B, C, D, each least significant byte first, which gives
                // the 16-byte digest.
                return ConvertToBytes ( new uint[4] { state.RegisterA, state.RegisterB, state.RegisterC, state.RegisterD } );
            }

            /// <summary>
            /// Every rotation count passed in lies between 4 and 23, so neither shift amount is 0
            /// or 32.
            /// </summary>
            private static uint LeftRotate ( uint x, int n ) {
                return ( x << n ) | ( x >> ( 32 - n ) );
            }

            /// <summary>
            /// Round-one step: takes bits of c where b is set and of d elsewhere, adds the message
            /// word and constant, rotates, then adds b. The additions wrap modulo 2^32 in the
            /// default unchecked context.
            /// </summary>
            private static void FF ( ref uint a, uint b, uint c, uint d, uint x, int s, uint ac ) {
                uint fFunc = ( b & c ) | ( ~b & d );
                a = a + ( fFunc + x + ac );
                a = LeftRotate ( a, s );
                a = a + b;
            }

            /// <summary>
            /// Round-two step, shaped like FF, with a selector that takes b where d is set and c
            /// elsewhere.
            /// </summary>
            private static void GG ( ref uint a, uint b, uint c, uint d, uint x, int s, uint ac ) {
                uint gFunc = ( b & d ) | ( c & ~d );
                a = a + ( gFunc + x + ac );
                a = LeftRotate ( a, s );
                a = a + b;
            }

            /// <summary>
            /// Round-three step using the XOR of b, c and d.
            /// </summary>
            private static void HH ( ref uint a, uint b, uint c, uint d, uint x, int s, uint ac ) {
                uint hFunc = b ^ c ^ d;
                a = a + ( hFunc + x + ac );
                a = LeftRotate ( a, s );
                a = a + b;
            }

            /// <summary>
            /// Round-four step using c ^ (b | ~d).
            /// </summary>
            private static void II ( ref uint a, uint b, uint c, uint d, uint x, int s, uint ac ) {
                uint iFunc = c ^ ( b | ~d );
                a = a + ( iFunc + x + ac );
                a = LeftRotate ( a, s );
                a = a + b;
            }

            /// <summary>
            /// Reads 4 bytes at a time as little-endian words, so bytes 01 02 03 04 become
            /// 0x04030201. A length not divisible by 4 throws; ProcessBuffer always passes 64
            /// bytes, which gives 16 words.
            /// </summary>
            private static uint[] ConvertToUints ( byte[] buffer ) {
                int len = buffer.Length;
                if ( len % 4 != 0 ) {
                    throw new ArgumentException ( "Incorrect buffers" );
                }
                uint[] result = new uint[len / 4];
                int i2 = 0;
                for ( int i1 = 0; i1 < len; i1 += 4 ) {
                    result[i2] = ( uint ) ( buffer[i1] | ( buffer[i1 + 1] << 8 ) |
                               ( buffer[i1 + 2] << 16 ) | ( buffer[i1 + 3] << 24 ) );
                    i2++;
                }
                return result;
            }

            /// <summary>
            /// Inverse of ConvertToUints: each word is written least significant byte first into
            /// four consecutive bytes.
            /// </summary>
            private static byte[] ConvertToBytes ( uint[] buffer ) {
                int len = buffer.Length;
                byte[] result = new byte[len * 4];
                int i2 = 0;
                for ( int i1 = 0; i1 < len; ) {
                    result[i2] = ( byte ) ( buffer[i1] & 0xff );
                    result[i2 + 1] = ( byte ) ( ( buffer[i1] >> 8 ) & 0xff );
                    result[i2 + 2] = ( byte ) ( ( buffer[i1] >> 16 ) & 0xff );
                    result[i2 + 3] = ( byte ) ( ( buffer[i1] >> 24 ) & 0xff );
                    i1++;
                    i2 += 4;
                }
                return result;
            }

            /// <summary>
            /// Runs the 64 steps on one block using local copies of the registers, rotating which
            /// of a, b, c and d is updated at each step. The results are then added to the incoming
            /// state, which is left untouched, and returned as a new Md5State.
            /// </summary>
            private static Md5State ProcessBuffer ( Md5State state, byte[] block ) {
                if ( block.Length != BlockSize ) {
                    throw new ArgumentException ( "Incorrect block size", "block" );
                }

                uint a = state.RegisterA, b = state.RegisterB, c = state.RegisterC, d = state.RegisterD;
                uint[] words = ConvertToUints ( block );

                // Round one reads the words in order 0 to 15; the literal 7 is the same rotation
                // as S11.
                FF ( ref a, b, c, d, words[0], 7, T01 );
                FF ( ref d, a, b, c, words[1], S12, T02 );
                FF ( ref c, d, a, b, words[2], S13, T03 );
                FF ( ref b, c, d, a, words[3], S14, T04 );
                FF ( ref a, b, c, d, words[4], 7, T05 );
                FF ( ref d, a, b, c, words[5], S12, T06 );
                FF ( ref c, d, a, b, words[6], S13, T07 );
                FF ( ref b, c, d, a, words[7], S14, T08 );
                FF ( ref a, b, c, d, words[8], 7, T09 );
                FF ( ref d, a, b, c, words[9], S12, T10 );
                FF ( ref c, d, a, b, words[10], S13, T11 );
                FF ( ref b, c, d, a, words[11], S14, T12 );
                FF ( ref a, b, c, d, words[12], 7, T13 );
                FF ( ref d, a, b, c, words[13], S12, T14 );
                FF ( ref c, d, a, b, words[14], S13, T15 );
                FF ( ref b, c, d, a, words[15], S14, T16 );

                // Round two starts at word 1 and steps by 5 modulo 16: 1, 6, 11, 0, 5 and so on.
                GG ( ref a, b, c, d, words[1], S21, T17 );
                GG ( ref d, a, b, c, words[6], S22, T18 );
                GG ( ref c, d, a, b, words[11], S23, T19 );
                GG ( ref b, c, d, a, words[0], S24, T20 );
                GG ( ref a, b, c, d, words[5], S21, T21 );
                GG ( ref d, a, b, c, words[10], S22, T22 );
                GG ( ref c, d, a, b, words[15], S23, T23 );
                GG ( ref b, c, d, a, words[4], S24, T24 );
                GG ( ref a, b, c, d, words[9], S21, T25 );
                GG ( ref d, a, b, c, words[14], S22, T26 );
                GG ( ref c, d, a, b, words[3], S23, T27 );
                GG ( ref b, c, d, a, words[8], S24, T28 );
                GG ( ref a, b, c, d, words[13], S21, T29 );
                GG ( ref d, a, b, c, words[2], S22, T30 );
                GG ( ref c, d, a, b, words[7], S23, T31 );
                GG ( ref b, c, d, a, words[12], S24, T32 );

                // Round three starts at word 5 and steps by 3 modulo 16: 5, 8, 11, 14, 1 and so
                // on.
                HH ( ref a, b, c, d, words[5], S31, T33 );
                HH ( ref d, a, b, c, words[8], S32, T34 );
                HH ( ref c, d, a, b, words[11], S33, T35 );
                HH ( ref b, c, d, a, words[14], S34, T36 );
                HH ( ref a, b, c, d, words[1], S31, T37 );
                HH ( ref d, a, b, c, words[4], S32, T38 );
                HH ( ref c, d, a, b, words[7], S33, T39 );
                HH ( ref b, c, d, a, words[10], S34, T40 );
                HH ( ref a, b, c, d, words[13], S31, T41 );
                HH ( ref d, a, b, c, words[0], S32, T42 );
                HH ( ref c, d, a, b, words[3], S33, T43 );
                HH ( ref b, c, d, a, words[6], S34, T44 );
                HH ( ref a, b, c, d, words[9], S31, T45 );
                HH ( ref d, a, b, c, words[12], S32, T46 );
                HH ( ref c, d, a, b, words[15], S33, T47 );
                HH ( ref b, c, d, a, words[2], S34, T48 );

                // Round four starts at word 0 and steps by 7 modulo 16: 0, 7, 14, 5 and so on.
                II ( ref a, b, c, d, words[0], S41, T49 );
                II ( ref d, a, b, c, words[7], S42, T50 );
                II ( ref c, d, a, b, words[14], S43, T51 );
                II ( ref b, c, d, a, words[5], S44, T52 );
                II ( ref a, b, c, d, words[12], S41, T53 );
                II ( ref d, a, b, c, words[3], S42, T54 );
                II ( ref c, d, a, b, words[10], S43, T55 );
                II ( ref b, c, d, a, words[1], S44, T56 );
                II ( ref a, b, c, d, words[8], S41, T57 );
                II ( ref d, a, b, c, words[15], S42, T58 );
                II ( ref c, d, a, b, words[6], S43, T59 );
                II ( ref b, c, d, a, words[13], S44, T60 );
                II ( ref a, b, c, d, words[4], S41, T61 );
                II ( ref d, a, b, c, words[11], S42, T62 );
                II ( ref c, d, a, b, words[2], S43, T63 );
                II ( ref b, c, d, a, words[9], S44, T64 );

                // Feed-forward: adding the block result to the previous registers, with
                // wrap-around, gives the state passed to the next block.
                return new Md5State ( state.RegisterA + a, state.RegisterB + b, state.RegisterC + c, state.RegisterD + d );
            }

            /// <summary>
            /// Immutable snapshot of the four registers; ProcessBuffer returns a new value instead
            /// of changing one.
            /// </summary>
            internal struct Md5State {
                public readonly uint RegisterA;
                public readonly uint RegisterB;
                public readonly uint RegisterC;
                public readonly uint RegisterD;

                public Md5State ( uint a, uint b, uint c, uint d ) {
                    RegisterA = a;
                    RegisterB = b;
                    RegisterC = c;
                    RegisterD = d;
                }
            }
        }
    }

    /// <summary>
    /// RC4 stream cipher. The S-box and the two indices persist between calls, so each ProcessByte
    /// or ProcessBytes call continues the keystream where the last one stopped, and only
    /// InitializeKey resets them.
    /// </summary>
    internal sealed class Rc4Cipher {
        private int indexI = 0;
        private int indexJ = 0;
        private const int S_BOX_LENGTH = 256;
        private byte[] sBox = new byte[S_BOX_LENGTH];

        /// <summary>
        /// Key scheduling: the S-box starts as 0 to 255, and the key is repeated cyclically to 256
        /// bytes, so a 16-byte key is used 16 times. Each position is then swapped with one chosen
        /// by a running sum. An empty key makes i % keyLength throw DivideByZeroException.
        /// </summary>
        internal void InitializeKey ( byte[] key ) {
            indexI = 0;
            indexJ = 0;

            byte[] keyBytes = new byte[S_BOX_LENGTH];
            int keyLength = key.Length;

            for ( int i = 0; i < S_BOX_LENGTH; ++i ) {
                sBox[i] = ( byte ) i;
                keyBytes[i] = key[i % keyLength];
            }

            int x = 0;
            for ( int i = 0; i < S_BOX_LENGTH; ++i ) {
                // The byte cast already wraps the sum into 0 to 255; the mask keeps it there.
                x = ( byte ) ( x + sBox[i] + keyBytes[i] ) & 0xff;

                byte tmpSwap2 = sBox[i];

                sBox[i] = sBox[x];
                sBox[x] = tmpSwap2;
            }
        }

        /// <summary>
        /// Produces one keystream byte and XORs it with input, so encrypting and decrypting are the
        /// same call. i is incremented before use, so the first output swaps S-box position 1.
        /// </summary>
        internal byte ProcessByte ( byte input ) {
            this.indexI = ( this.indexI + 1 ) & 0xff;
            this.indexJ = ( this.indexJ + sBox[this.indexI] ) & 0xff;

            byte tmpSwap = sBox[this.indexI];
            sBox[this.indexI] = sBox[this.indexJ];
            sBox[this.indexJ] = tmpSwap;

            int saltIndex = ( sBox[this.indexI] + sBox[this.indexJ] ) & 0xff;

            return ( byte ) ( input ^ sBox[saltIndex] );
        }

        /// <summary>
        /// Same per-byte step as ProcessByte, written inline. Null or empty input returns null, not
        /// an empty array, and leaves the cipher state unchanged.
        /// </summary>
        internal byte[] ProcessBytes ( byte[] input ) {
            if ( input == null || input.Length == 0 )
                return null;
            byte[] output = new byte[input.Length];
            for ( int i = 0; i < input.Length; i++ ) {
                this.indexI = ( this.indexI + 1 ) & 0xff;
                this.indexJ = ( this.indexJ + sBox[this.indexI] ) & 0xff;

                byte tmpSwap = sBox[this.indexI];
                sBox[this.indexI] = sBox[this.indexJ];
                sBox[this.indexJ] = tmpSwap;

                int saltIndex = ( sBox[this.indexI] + sBox[this.indexJ] ) & 0xff;

                output[i] = ( byte ) ( input[i] ^ sBox[saltIndex] );
            }
            return output;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class Biff8Encryptor
    {
        Rc4Cipher cipher;
        /// <summary>
        /// The writer and the reader built from it share one stream, so each read moves the
        /// position that EncryptRecord later seeks from.
        /// </summary>
        System.IO.BinaryWriter writer;
        System.IO.BinaryReader reader;
        /// <summary>
        /// Bytes read since the start of the stream; compared with blockBoundary to decide when to
        /// rekey.
        /// </summary>
        int bytesProcessed;
        /// <summary>
        /// Offset of the next rekey, kept at (blockNumber + 1) × 1024.
        /// </summary>
        int blockBoundary = 1024;
        ushort blockNumber;
        string password;
        byte[] salt;
        /// <summary>
        /// Rewinds the writer's stream, builds a reader over the same stream, and keys the cipher
        /// for block 0, since blockNumber starts at zero. Nothing is changed until
        /// EncryptionBiff8Stream runs.
        /// </summary>
        public Biff8Encryptor(System.IO.BinaryWriter bw, string password, byte[] salt)
        {
            this.salt = salt;
            this.password = password;
            writer = bw;
            writer.Seek(0, System.IO.SeekOrigin.Begin);
            reader = new System.IO.BinaryReader(bw.BaseStream);
            cipher = new Rc4Cipher();
            byte[] key = EncryptionHelper.GetRC4Key(this.salt, this.password, blockNumber);
            cipher.InitializeKey(key);
        }

        /// <summary>
        /// Handles one record from the current position. The header and every body byte pass
        /// through the cipher whether or not the record is written, so the keystream offset always
        /// equals the stream offset. startPos is the body start, taken after the header is read.
        /// Written bodies overwrite the same bytes, so the stream length is unchanged and the
        /// position ends at the next header.
        /// </summary>
        void EncryptRecord()
        {
            ushort opCode;
            ushort len;
            ReadRecordHeader(out opCode, out len);
            int startPos = (int)writer.BaseStream.Position;
            bool toEncrypt = EncryptionHelper.ShouldEncryptRecord((BiffRecordID)(short)opCode);
            byte clearByte, encByte;
            byte[] processedBytes = new byte[len];
            for (ushort i = 0; i < len; i++)
            {
                ReadNextByte(out clearByte, out encByte);
                processedBytes[i] = encByte;
            }
            // BoundSheet bodies keep their first 4 bytes as read and only the rest is replaced;
            // for a 20-byte body, bytes 4 to 19 are overwritten. This branch is taken without
            // consulting ShouldEncryptRecord.
            if ((short)opCode == (short)BiffRecordID.BoundSheet) // Boundsheet
            {
                writer.Seek(startPos + 4, System.IO.SeekOrigin.Begin);
                int boundsheetLen = processedBytes.Length - 4;
                byte[] boundSheetData = new byte[boundsheetLen];
                Array.Copy(processedBytes, 4, boundSheetData, 0, boundsheetLen);
                writer.Write(boundSheetData);
            }
            else
                if (toEncrypt)
                {
                    writer.Seek(startPos, System.IO.SeekOrigin.Begin);
                    writer.Write(processedBytes);
                }
        }

        /// <summary>
        /// Reads the 4-byte header as two little-endian 16-bit values, opcode then body length, so
        /// bytes 0x34, 0x12 give 0x1234. Header bytes are never written back, but they still
        /// consume keystream.
        /// </summary>
        void ReadRecordHeader(out ushort opCode, out ushort length)
        {
            byte opL, opH, lenL, lenH, encByte;
            ReadNextByte(out opL, out encByte);
            ReadNextByte(out opH, out encByte);
            ReadNextByte(out lenL, out encByte);
            ReadNextByte(out lenH, out encByte);
            opCode = ((ushort)(opH << 8));
            opCode = (ushort)(opCode + opL);
            length = (ushort)(lenH << 8);
            length = (ushort)(length + lenL);
        }

        void ReadNextByte(out byte clearByte, out byte encryptedByte)
        {
            // Rekeys at each 1024-byte boundary of the stream. Before byte index 1024 is read,
            // blockNumber becomes 1, the boundary moves to 2048, and the cipher is reset with the
            // key for block 1. The check runs per byte, so a boundary can fall inside a header or
            // a body.
            if (bytesProcessed >= blockBoundary)
            {
                blockNumber++;
                blockBoundary = ((blockNumber + 1) * 1024);
                byte[] key = EncryptionHelper.GetRC4Key(salt, password, blockNumber);
                cipher.InitializeKey(key);
            }
            clearByte = reader.ReadByte();
            encryptedByte = cipher.ProcessByte(clearByte);
            bytesProcessed++;
        }

        /// <summary>
        /// Returns without touching the stream when the salt is not exactly 16 bytes or the
        /// password is null or empty. Otherwise it processes records from offset 0 until the
        /// position reaches the stream length. A record whose declared length runs past the end
        /// makes ReadByte throw EndOfStreamException.
        /// </summary>
        public void EncryptionBiff8Stream()
        {
            if (salt == null || salt.Length != 16 || string.IsNullOrEmpty(password))
                return;
            reader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                EncryptRecord();
            }
        }
    }
}
