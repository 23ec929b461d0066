using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Holds the exponent and modulus of an RSA key. Both arrays are null in a default value.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct RsaKey
    {
        public byte[] Exponent;
        public byte[] Modulus;
    }
}
