/*
 * Validates and formats serial keys: an optional product-code prefix followed by 19 digits or '*'
 * characters. It also reads the key kind and the product code out of such keys.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;

namespace GARRITO
{
    static class SerialKeyHelper
    {
        public static readonly char MASK = '*';
        public static readonly char HYPHEN = '-';

        /// <summary>
        /// After hyphens are removed, the last 19 characters must be digits or '*'. Anything before
        /// them is the product code, which must equal productCode (ignoring case) when one is
        /// given. Formatting splits the tail 4-4-4-4-3 and upper-cases the prefix, and masking
        /// replaces the third and fourth groups with ****. For example, AB1234567890123456789 with
        /// both flags becomes AB-1234-5678-****-****-789. On false, serialKey is left unchanged.
        /// </summary>
        public static bool TryFormatSerialKey(ref string serialKey, bool withHyphen = false, bool withMask = false,
            string productCode = "")
        {
            var key = serialKey.Replace(HYPHEN.ToString(), "");
            var length = key.Length;
            if (length < 19)
                return false;
            if (!string.IsNullOrEmpty(productCode))
            {
                if (key.Length != 19 + productCode.Length)
                    return false;
                if (!key.StartsWith(productCode, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            for (var i = length - 19; i < length; i++)
            {
                if (char.IsDigit(key[i]) || key[i] == MASK)
                    continue;
                return false;
            }

            if (withMask || withHyphen)
            {
                var hyphen = withHyphen ? HYPHEN.ToString() : "";
                var pid1 = key.Substring(0, length - 19).ToUpperInvariant(); //产品ID
                var id1 = key.Substring(length - 19, 4); //Key的校验部分 
                var id2 = key.Substring(length - 15, 4); //Key的序号部分
                var id3 = withMask ? new string(MASK, 4) : key.Substring(length - 11, 4); //注册用户的唯一码 四位
                var id4 = withMask ? new string(MASK, 4) : key.Substring(length - 7, 4);
                var kind = key.Substring(length - 3);

                if (string.IsNullOrEmpty(pid1))
                {
                    key = $"{id1}{hyphen}{id2}{hyphen}{id3}{hyphen}{id4}{hyphen}{kind}";
                }
                else
                {
                    key = $"{pid1}{hyphen}{id1}{hyphen}{id2}{hyphen}{id3}{hyphen}{id4}{hyphen}{kind}"; //保护但不隐藏产品代码
                }
            }

            serialKey = key;
            return true;
        }

        /// <summary>
        /// Reads the third-from-last character as a digit value and casts it to SerialKeyKind. In a
        /// formatted key this is still the first character of the final 3-character group. Keys
        /// shorter than 19 characters give Error.
        /// </summary>
        public static SerialKeyKind GetKeyKind(this string serialKey)
        {
            if (serialKey.Length < 19)
                return SerialKeyKind.Error;
            return (SerialKeyKind)(serialKey[serialKey.Length - 3] - '0');
        }

        /// <summary>
        /// For a well-formed key, removes hyphens and returns what precedes the last 19 characters,
        /// which is empty for a key with no product prefix.
        /// </summary>
        public static string GetProductCode(string serialKey)
        {
            TryFormatSerialKey(ref serialKey, false, false);
            return serialKey.Substring(0, serialKey.Length - 19);
        }
    }
}
