/*
 * Computes a 16-bit password verifier. The password is encoded with the platform default encoding
 * and its byte count is placed before the bytes. The bytes are then folded, last to first, into a
 * 15-bit rotating value that is finally XORed with a fixed constant.
 */
using System.ComponentModel;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class PasswordVerifier
    {
        /// <summary>
        /// Create the first password verifier.
        /// </summary>
        /// <param name="pwd">The password to be verified.</param>
        /// <returns>The first password verifier.</returns>
        public static ushort CreatePasswordVerifier1(string pwd)
        {
            // Encoding.Default varies between runtimes and systems, so non-ASCII passwords can
            // give different verifiers.
            System.Text.Encoding defEncoding = System.Text.Encoding.Default;
            // Slot 0 holds the byte count, followed by room for up to 4 bytes per character; the
            // count is truncated to a byte when stored.
            byte[] bPwdChar = new byte[4 * pwd.Length + 1];
            ushort count = (ushort)defEncoding.GetEncoder().GetBytes(pwd.ToCharArray(), 0, pwd.Length, bPwdChar, 1, true );
            bPwdChar[0] = (byte)count;
            ushort passwordVerifier = 0;
            // Walks from the last byte down to the count byte, rotating the value left within 15
            // bits (bit 14 moves to bit 0) before XORing each byte. For an empty password the
            // count is 0, the only step XORs 0 into 0, and the result is 0xCE4B.
            for (int i = count; i > -1; i--)
            {
                ushort ch = bPwdChar[i];
                ushort lsb = 1;
                if ((passwordVerifier & 0x4000) == 0) lsb = 0;
                ushort shifted = (ushort)(passwordVerifier << 1);
                shifted = (ushort)(shifted & 0x7FFF);
                passwordVerifier = (ushort)((ushort)(lsb | shifted) ^ ch);
            }
            passwordVerifier = (ushort)((uint)passwordVerifier ^ (uint)0xCE4B);
            return passwordVerifier;
        }
    }
}
