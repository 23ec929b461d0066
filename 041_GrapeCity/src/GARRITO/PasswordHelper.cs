/*
 * Normalises and unmasks 16-character Base32 passwords that arrive with a product prefix and
 * optional hyphens.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace GARRITO
{
    internal static class PasswordHelper
    {
        public const int PasswordLength = 16;

        /// <summary>
        /// Drops every hyphen, then requires the prefix (in any case) followed by exactly 16
        /// characters. Returns those 16 characters upper-cased, or an empty string on any mismatch.
        /// </summary>
        public static string ParsePassword(string prefix, string passwordWithPrefix)
        {
            var hyphen = HYPHEN.ToString();
            passwordWithPrefix = passwordWithPrefix.Replace(hyphen, string.Empty);
            if (passwordWithPrefix.Length != PasswordLength + prefix.Length)
                return string.Empty;
            if (!passwordWithPrefix.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return string.Empty;
            return passwordWithPrefix.Substring(prefix.Length).ToUpperInvariant();
        }

        /// <summary>
        /// Decodes 16 Base32 characters to 10 bytes (80 bits) and combines each bit with bit i % 20
        /// of offlineIndicator. Even positions take the XNOR and odd positions the XOR, so only the
        /// low 20 bits of the indicator matter. The 10 resulting bytes are re-encoded as Base32.
        /// </summary>
        public static string UnmixPassword(string password, int offlineIndicator)
        {
            if (password.Length != PasswordLength)
                return string.Empty;
            var bytes = Base32.FromBase32(password);
            if (bytes.Length != 10)
                return string.Empty;
            var bits = new BitArray(bytes);
            var xor = new BitArray(new[] { offlineIndicator });
            for (var i = 0; i < 80; i++)
            {
                bits[i] = (i % 2 == 0) ?
                   (bits[i] ? xor[i % 20] : (xor[i % 20] == false)) :
                   (bits[i] ? (xor[i % 20] == false) : xor[i % 20]);
            }
            var buffer = new byte[10];
            bits.CopyTo(buffer, 0);
            return Base32.ToBase32(buffer);
        }
        public static readonly char HYPHEN = '-';
    }
}
