/*
 * Holds an RSA modulus and exponent as byte arrays.
 */
namespace GARRITO
{
    internal struct RSAParameters
    {
        public byte[] Exponent;
        public byte[] Modulus;
    }
}
