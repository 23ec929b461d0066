/*
 * Encrypts and decrypts text and byte arrays with DES, using one fixed key constant and one fixed
 * initialization vector shared by all four methods, so data only decodes with the matching Decode
 * overload under the same constants. The string pair adds UTF-8 encoding and Base64 around the
 * cipher bytes, while the byte pair works on raw bytes. Each call builds a fresh provider and a
 * CryptoStream writing into a MemoryStream, and reports any failure as an empty string or null
 * rather than throwing.
 */
using System;
using System.Text;

namespace Teltavik.Slp.Utils
{
    /// <summary>
    /// 加密解密一段文字
    /// </summary>
    public class SlpEncode
    {
        /// <summary>
        /// Converted with UTF-8 in every method; DES needs exactly 8 key bytes, so a value whose
        /// UTF-8 form has any other length makes CreateEncryptor or CreateDecryptor throw, and
        /// every call then returns its failure value.
        /// </summary>
        private const string KEY = "CHANGEME"; //密钥8位
        /// <summary>
        /// Eight bytes, matching the DES block size; changing it or the key leaves previously
        /// encoded data undecodable.
        /// </summary>
        private static byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// 加密字符串
        /// </summary>
        /// <param name="encode_source">需要加密的字符串</param>
        /// <returns></returns>
        public static string Encode(string encode_source)
        {
            System.IO.MemoryStream Memory_Stream = null;
            System.Security.Cryptography.CryptoStream Crypto_Stream = null;
            System.Security.Cryptography.DESCryptoServiceProvider DES_Service = null;
            try
            {
                DES_Service = new System.Security.Cryptography.DESCryptoServiceProvider();
                Memory_Stream = new System.IO.MemoryStream();
                byte[] Keys = System.Text.Encoding.UTF8.GetBytes(KEY);
                // The provider's defaults apply here: CBC mode with PKCS7 padding.
                Crypto_Stream = new System.Security.Cryptography.CryptoStream(Memory_Stream, DES_Service.CreateEncryptor(Keys, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                byte[] Buffer = System.Text.Encoding.UTF8.GetBytes(encode_source);
                Crypto_Stream.Write(Buffer, 0, Buffer.Length);
                // FlushFinalBlock writes the padded last block, so the ciphertext is the input
                // rounded up to a multiple of 8, plus a full block when already aligned: 5 UTF-8
                // bytes give 8 cipher bytes (12 Base64 characters), and 16 give 24 (32
                // characters).
                Crypto_Stream.FlushFinalBlock();
                // This value is computed before the finally block closes the streams.
                return Convert.ToBase64String(Memory_Stream.ToArray());
            }
            catch
            {
                // A null input or any cryptographic error ends here; an empty input still yields
                // one padding block, so an empty result from this method always means failure.
                return "";
            }
            finally
            {
                if (DES_Service != null) DES_Service.Clear();
                if (Crypto_Stream != null) Crypto_Stream.Close();
                if (Memory_Stream != null) Memory_Stream.Close();
            }
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="decode_source">需要解密的字符串</param>
        /// <returns></returns>
        public static string Decode(string decode_source)
        {
            System.Security.Cryptography.DESCryptoServiceProvider DES_Service = null;
            System.IO.MemoryStream Memory_Stream = null;
            System.Security.Cryptography.CryptoStream Crypto_Stream = null;
            try
            {
                DES_Service = new System.Security.Cryptography.DESCryptoServiceProvider();
                Memory_Stream = new System.IO.MemoryStream();
                byte[] Keys = System.Text.Encoding.UTF8.GetBytes(KEY);
                Crypto_Stream = new System.Security.Cryptography.CryptoStream(Memory_Stream, DES_Service.CreateDecryptor(Keys, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                // Input that is not valid Base64 throws here, and ciphertext made under another
                // key or IV typically fails the padding check in FlushFinalBlock; both return an
                // empty string.
                byte[] Buffer = System.Convert.FromBase64String(decode_source);
                Crypto_Stream.Write(Buffer, 0, Buffer.Length);
                Crypto_Stream.FlushFinalBlock();
                byte[] bc = Memory_Stream.ToArray();
                return new UTF8Encoding().GetString(bc);
            }
            catch
            {
                // Decoding the ciphertext of an empty string also returns an empty string, so this
                // value does not by itself mean failure.
                return "";
            }
            finally
            {
                if (DES_Service != null) DES_Service.Clear();
                if (Crypto_Stream != null) Crypto_Stream.Close();
                if (Memory_Stream != null) Memory_Stream.Close();
            }
        }

        /// <summary>
        /// 加密字节数组
        /// </summary>
        /// <param name="encode_source">需要加密的字节数组</param>
        /// <returns></returns>
        public static byte[] Encode(byte[] encode_source)
        {
            System.IO.MemoryStream Memory_Stream = null;
            System.Security.Cryptography.CryptoStream Crypto_Stream = null;
            System.Security.Cryptography.DESCryptoServiceProvider DES_Service = null;
            try
            {
                DES_Service = new System.Security.Cryptography.DESCryptoServiceProvider();
                Memory_Stream = new System.IO.MemoryStream();
                byte[] Keys = System.Text.Encoding.UTF8.GetBytes(KEY);
                Crypto_Stream = new System.Security.Cryptography.CryptoStream(Memory_Stream, DES_Service.CreateEncryptor(Keys, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                // A null array throws on Length and yields null, while an empty array still
                // produces one 8-byte padding block.
                Crypto_Stream.Write(encode_source, 0, encode_source.Length);
                Crypto_Stream.FlushFinalBlock();
                return Memory_Stream.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                if (DES_Service != null) DES_Service.Clear();
                if (Crypto_Stream != null) Crypto_Stream.Close();
                if (Memory_Stream != null) Memory_Stream.Close();
            }
        }

        /// <summary>
        /// 解密字节数组
        /// </summary>
        /// <param name="decode_source">需要解密的字节数组</param>
        /// <returns></returns>
        public static byte[] Decode(byte[] decode_source)
        {
            System.Security.Cryptography.DESCryptoServiceProvider DES_Service = null;
            System.IO.MemoryStream Memory_Stream = null;
            System.Security.Cryptography.CryptoStream Crypto_Stream = null;
            try
            {
                DES_Service = new System.Security.Cryptography.DESCryptoServiceProvider();
                Memory_Stream = new System.IO.MemoryStream();
                byte[] Keys = System.Text.Encoding.UTF8.GetBytes(KEY);
                Crypto_Stream = new System.Security.Cryptography.CryptoStream(Memory_Stream, DES_Service.CreateDecryptor(Keys, IV), System.Security.Cryptography.CryptoStreamMode.Write);
                // A length that is not a multiple of 8, or padding that does not verify, makes
                // FlushFinalBlock throw, and null is returned.
                Crypto_Stream.Write(decode_source, 0, decode_source.Length);
                Crypto_Stream.FlushFinalBlock();
                return Memory_Stream.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                if (DES_Service != null) DES_Service.Clear();
                if (Crypto_Stream != null) Crypto_Stream.Close();
                if (Memory_Stream != null) Memory_Stream.Close();
            }
        }
    }
}
